using UnityEngine;

public class Splash : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// Loads the scene at build index 1 on the splash scene's first Start.
		Application.LoadLevel ( 1 );
	}
}
