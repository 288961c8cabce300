using UnityEngine;

public class MovingLight : MonoBehaviour {
	public float speed = 0.1f;
	public float initAngle = 0;
	float angle = 0;
	
	// Use this for initialization
	void Start () {
		angle = initAngle;
	}
	
	// Update is called once per frame
	void Update () {
		// Circles at radius 10 in the plane z = -10. speed is in radians per second.
		transform.position = new Vector3(Mathf.Cos(angle)*10, Mathf.Sin(angle)*10, -10);
		angle += ((Time.deltaTime * speed));
		if(angle > 2 * Mathf.PI)
			angle -= 2 * Mathf.PI;
		
	}
}
