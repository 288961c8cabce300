using UnityEngine;

public class KillApp : MonoBehaviour {

	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Escape is the Android back key; GetKeyUp quits once, on release.
		if(Input.GetKeyUp(KeyCode.Escape)) {
			Application.Quit();
		}
	}
}
