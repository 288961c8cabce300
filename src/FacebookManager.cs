using UnityEngine;

/// <summary>
/// Facebook glue. StateManager.loadState calls activateFacebookApp on the first run only (no saved
/// last time), so the install is reported once.
/// </summary>
public class FacebookManager : MonoBehaviour {

	public static void activateFacebookApp () {
		if (FB.IsInitialized) {
			FB.ActivateApp ();
		} else {
			FB.Init (FB.ActivateApp);
		}
	}
}
