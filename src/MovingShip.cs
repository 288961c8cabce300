/*
 * Flies a randomly chosen ship prefab, as a child of this object, around a random ellipse, and
 * swaps in a new ship and ellipse after each lap.
 */
using UnityEngine;

public class MovingShip : MonoBehaviour {
	public GameObject[] spaceshipPrefabs; 
	GameObject ship;
	int currentSpaceship;
	public float speed = 1;
	public float initAngle = 0;
	float angle = 0;

	Vector3 position;
	float amplitudeX;
	float amplitudeZ;
	
	// Use this for initialization
	void Start () {
		angle = initAngle;

		init ();
	}

	void init(){
		if (ship != null) Destroy (ship);

		amplitudeX = Random.Range (25f, 50f);
		amplitudeZ = Random.Range (5f, 10f);

		currentSpaceship = Random.Range (0, spaceshipPrefabs.Length);
		ship = GameObject.Instantiate(spaceshipPrefabs[currentSpaceship]) as GameObject;
		ship.transform.parent = transform;
		ship.layer = 10; //mark as the same the camera is in

		position = new Vector3(Mathf.Cos(angle)*amplitudeX, 0, Mathf.Sin(angle)*amplitudeZ);
		// y is set once here, in the range -5 to 5; Update changes only x and z, so the ship keeps
		// this height for the lap.
		position.y = Random.value*10-5;
	}
	
	// Update is called once per frame
	void Update () {
		if (ship == null) {
			init();
			return;
		}

		position.x = Mathf.Cos (angle) * amplitudeX;
		position.z = Mathf.Sin (angle) * amplitudeZ;
		ship.transform.position = position;

		// Aims at the ellipse point one radian ahead in increasing angle.
		position.x = Mathf.Cos (angle + 1) * amplitudeX;
		position.z = Mathf.Sin (angle + 1) * amplitudeZ;
		ship.transform.LookAt (position);

		angle -= ((Time.deltaTime * speed));
		// Once angle drops below zero, adding 360 restarts the lap and init replaces the ship.
		if(angle < 0){
			angle += 360;
			init ();
		}

	}
}
