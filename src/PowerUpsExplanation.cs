/*
 * Shows a short text for each of three power-ups and slides one texture sideways to point at it,
 * in steps of delta from its starting anchors. Start records those anchors, and each time the
 * object is enabled the texture is hidden at the end of that frame.
 */
using UnityEngine;
using System.Collections;

public class PowerUpsExplanation : MonoBehaviour {
	
	public UILabel labelExplanation;
	public UITexture textureExplanation;
	public AudioClip tap;
	private int initPosL, initPosR;
	private int delta;

	// Use this for initialization
	void Start () {
		initPosL = textureExplanation.leftAnchor.absolute;
		initPosR = textureExplanation.rightAnchor.absolute;
		delta = 75;
	}
	
	void OnEnable () {
		StartCoroutine(waitAndHideTexture());
	}

	IEnumerator waitAndHideTexture(){
		yield return new WaitForEndOfFrame();
		textureExplanation.gameObject.SetActive(false);
	}
	public void showExplanationMagnet(){
		// Offsets are magnet +75, plasma torch 0 and spaceship +150, applied equally to both
		// anchors so the texture keeps its width.
		textureExplanation.leftAnchor.absolute = initPosL + delta;
		textureExplanation.rightAnchor.absolute = initPosR + delta;
		SoundManager.PlaySoundFX(tap,1f);
		PuzzleTutorial.showExplanation(labelExplanation,"Magnet:  put a whole shape in place");
	}

	public void showExplanationMagmaTorch(){
		textureExplanation.leftAnchor.absolute = initPosL;
		textureExplanation.rightAnchor.absolute = initPosR;
		SoundManager.PlaySoundFX(tap,1f);
		PuzzleTutorial.showExplanation(labelExplanation,"Plasma torch: cut one tile and put it in place");
	}

	public void showExplanationSpaceship(){
		textureExplanation.leftAnchor.absolute = initPosL + 2*delta;
		textureExplanation.rightAnchor.absolute = initPosR + delta *2;
		SoundManager.PlaySoundFX(tap,1f);
		PuzzleTutorial.showExplanation(labelExplanation,"Call for a rescue team and put 3 shapes in place.");
	}
}
