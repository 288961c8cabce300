/*
 * Shows short tutorial messages in an instructions panel, which slides in through a TweenPosition
 * on the manager's sprite and slides back after five seconds or when skipped. Messages come from a
 * fixed table indexed by level. Empty entries and indexes past the end show nothing, and XXX is
 * replaced by a number when one is given.
 */
using UnityEngine;
using System.Collections;

public class PuzzleTutorial : MonoBehaviour {
	
	public static string timeLimitedYouHave = "Time limited: You have XXX seconds";
	/// <summary>
	/// Index 6 is the time-limit message and 8 the end-of-game one; displayTutorialDialog(7, 3)
	/// shows the message for galaxy 3.
	/// </summary>
	private static string[] tutorialStory = {"Drag to move, tap to rotate",
		"Remember: tap to rotate","Did you try a magnet?","Try to reach the rank 17!",string.Empty,string.Empty,
		"A world destroying ship is approaching!" ,
		"You succeeded to finish the galaxy XXX. Congratulations! Now the next one!",
	"You finished the WHOLE game! Congratulations! Now do it again =)"};
	
	public static string shortExp(int index)
	{
		if (index>=tutorialStory.Length) {
			return string.Empty;
		}
		return tutorialStory[index];
	}
	
	/// <summary>
	/// Toggles the panel: the same text on a visible panel hides it, and any other text shows the
	/// panel with that text.
	/// </summary>
	public static void showExplanation(UILabel label, string txt){
		if (label.transform.parent.gameObject.activeInHierarchy && txt == label.text){
			label.transform.parent.gameObject.SetActive(false);
			
		}else{
			label.transform.parent.gameObject.SetActive(true);
			label.text = txt;
		}
	}
	
	public void displayEndGameDialog()
	{
		displayTutorialDialog(8);
	}
	
	public void displayTimeLimitDialog ()
	{
		displayTutorialDialog(6);
		SoundManager.PlaySoundFX(manager.audioTimeLimit, 1);
	}
	
	public void displayTutorialDialog (int level, int param)
	{
		displayTutorialDialog(tutorialStory[level].Replace("XXX", string.Empty+param));
	}
	
	public void displayTutorialDialog (int level)
	{
		if (level >= tutorialStory.Length) {
			return;
		}
		string touse = tutorialStory[level];
		if (touse.Length==0) {
			return;
		}
		displayTutorialDialog(tutorialStory[level]);
	}
	
	private void displayTutorialDialog(string info)
	{
		// manager is looked up on each display, so instructionsSkip and isShowingNow, which use
		// it, need a dialog to have been shown first.
		manager = gameObject.GetComponent<PuzzleManager>();
		labelInstructions_Info.text = info;
		tweenInstructions = manager.spriteRobInstructions.GetComponent<TweenPosition>();
		tweenInstructions.enabled = true;
		tweenInstructions.PlayForward();
		
		// Each call restarts the timer, so an earlier timer never hides a dialog shown later.
		StopCoroutine("AutoHide");
		StartCoroutine("AutoHide");
	}
	
	public void instructionsSkip ()
	{
		tweenInstructions = manager.spriteRobInstructions.GetComponent<TweenPosition>();
		tweenInstructions.enabled = true;
		tweenInstructions.PlayReverse();
	}
	
	public void instructionsFinished ()
	{
		instructionsSkip();
	}
	public void OKinstructionsFinished ()
	{
		SoundManager.PlaySoundFX(manager.tap, 1);
		instructionsSkip();
	}
	IEnumerator AutoHide ()
	{
		yield return new WaitForSeconds(5);
		if (isShowingNow()) {
			instructionsFinished();
		}
	}
	
	public bool isShowingNow ()
	{
		tweenInstructions = manager.spriteRobInstructions.GetComponent<TweenPosition>();
		if (tweenInstructions == null) {
			return false;
		}
		// Counts as showing once the sprite's local x has reached the tween's to.x, the end that
		// PlayForward moves toward.
		if (tweenInstructions.transform.localPosition.x < tweenInstructions.to.x) {
			return false;
		}
		return true;
	}
	
	public UILabel labelInstructions_Info;
	private Coroutine typeCoroutine;
	private string[] portions;
	private int currentPortion;
	private PuzzleManager manager;
	private TweenPosition tweenInstructions;
}
