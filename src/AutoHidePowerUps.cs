/*
 * Slides a panel's children out and back in through their TweenPosition components, with a sound
 * for each move. Start collects the tweens once, and showMe and hideMe do nothing until it has
 * run. Both play the same tweens, only in opposite directions.
 */
using UnityEngine;

public class AutoHidePowerUps : MonoBehaviour {
	
	float time;
	TweenPosition[] tweenPosArr;
	public AudioClip showClip;
	public AudioClip hideClip;
	bool isHidden = false;
	
	void Start() {
		// Sized from the child count at Start, so children added later are never tweened.
		tweenPosArr = new TweenPosition[gameObject.transform.childCount];
		int pos = 0;
		// Slot follows child order; a child without a TweenPosition leaves a null slot, which
		// showMe and hideMe skip.
		foreach(Transform child in gameObject.transform) {
			TweenPosition tPos = child.GetComponent<TweenPosition>();
			if(tPos != null) {
				tweenPosArr[pos] = tPos;
			}
			pos++;
		}
	}
	
	void Update() {
	}
	
	public void resetTime() {
		time = Time.time;
	}
	
	public void showMe() {
		if(tweenPosArr != null) {
			isHidden = false;
			time = Time.time;
			if(tweenPosArr != null) {
				foreach(TweenPosition tPos in tweenPosArr) {
					if(tPos != null) {
						tPos.ResetToBeginning();
						// Showing runs each tween in reverse, toward its From position, while
						// hideMe plays it forward toward To.
						tPos.PlayReverse();
					}
				}
			}
			
			SoundManager.PlaySoundFX(showClip, 1f);
		}
	}
	
	public void hideMe() {
		if(tweenPosArr != null) {
			isHidden = true;
			foreach(TweenPosition tPos in tweenPosArr) {
				if(tPos != null)
					tPos.PlayForward();
			}
			SoundManager.PlaySoundFX(hideClip, 1f);
		}
	}
}
