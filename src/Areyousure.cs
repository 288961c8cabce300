/*
 * Fills a yes/no confirmation dialog with a message and binds each button to one caller-supplied
 * action.
 */
using UnityEngine;

public class Areyousure : MonoBehaviour {
	
	public UILabel labelSubtitle;
	
	public UIButton buttonYes;
	public UIButton buttonNo;
	
	public void SetDialog(string text, System.Action MyYesClickFunction, System.Action MyNoClickFunction) {
		labelSubtitle.text = text;
		
		// Clearing first stops a reused dialog from also firing handlers bound by an earlier call.
		buttonYes.onClick.Clear();
		EventDelegate.Add(buttonYes.onClick, () => {
			MyYesClickFunction.Invoke();
		});
				
		buttonNo.onClick.Clear();
		EventDelegate.Add(buttonNo.onClick, () => {
			MyNoClickFunction.Invoke();
		});
		
	}
	
}
