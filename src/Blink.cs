using UnityEngine;

public class Blink : MonoBehaviour {
	
	float interval = 0.66f;

	// Use this for initialization
	void Start () {
		// Toggles at once, then every 0.66 s, so one on-off cycle takes 1.32 s.
		InvokeRepeating("FlashLabel",0.0f, interval);
	}
	
	void FlashLabel(){

		//if it is active then set to disable, else set to enable
		if(gameObject.activeSelf){
			gameObject.SetActive(false);
		}else{
			gameObject.SetActive(true);
		}
	}
}
