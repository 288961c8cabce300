/*
 * Spins this pivot about a slowly drifting, mostly vertical axis and moves it, together with its
 * first child (the ship), to positions given by flyTo. flyTo detaches the ship and aims it. Update
 * then eases the pivot and the ship toward the target, and once the pivot is within 3 units it
 * reattaches the ship and eases it back to a local offset of (10,0,0) with zero local rotation.
 */
using UnityEngine;

public class SimpleOrbit : MonoBehaviour
{
	private Transform cachedTransform; 
	private float smoothSpeed = 1.0f;
	private float idealSmoothRot = 1.0f;
	private float smoothRotation = 1.0f;
	private Vector3 idealPos;
	private Vector3 rotationVector;
	private Vector3 idealRot;
	private GameObject spaceship;
	private Quaternion newRot;
	void Awake () 
	{
		cachedTransform = transform; 
		spaceship = cachedTransform.GetChild(0).gameObject;
	}

	void Start(){
		idealPos = cachedTransform.position;
		changeRotation ();
	}
		
	void Update()
	{
		// rotationVector and smoothRotation are eased toward idealRot and idealSmoothRot at the
		// end of each frame, so the spin axis and rate change gradually.
		cachedTransform.Rotate(rotationVector*smoothRotation*Time.deltaTime);
		// Beyond 3 units the ship travels on its own at a third of the pivot's rate.
		if (Vector3.Distance (cachedTransform.position, idealPos) > 3f) {
		cachedTransform.position = Vector3.Lerp(cachedTransform.position,idealPos,Time.deltaTime*smoothSpeed);
		spaceship.transform.rotation = Quaternion.Lerp(spaceship.transform.rotation,newRot,Time.deltaTime*smoothSpeed);
		spaceship.transform.position = Vector3.Lerp(spaceship.transform.position,idealPos,0.33f*Time.deltaTime);
		} else {
			spaceship.transform.parent = transform;
			spaceship.transform.localPosition = Vector3.Lerp (spaceship.transform.localPosition, new Vector3 (10, 0, 0), Time.deltaTime * smoothSpeed);

			float restaurationRotationX, restaurationRotationY, restaurationRotationZ;
			float rotationX, rotationY, rotationZ;


			rotationX = spaceship.transform.localEulerAngles.x;
			rotationY = spaceship.transform.localEulerAngles.y;
			rotationZ = spaceship.transform.localEulerAngles.z;

			// Euler angles come back in 0–360; values above 180 ease toward 360, not 0, so 350
			// does not sweep back through 180.
			if (rotationX > 180f) {
				restaurationRotationX = Mathf.Lerp (rotationX, 360, Time.deltaTime * smoothSpeed);
			} else {
				restaurationRotationX = Mathf.Lerp (rotationX, 0, Time.deltaTime * smoothSpeed);
			}
			if (rotationY > 180f) {
				restaurationRotationY = Mathf.Lerp (spaceship.transform.localEulerAngles.y, 360, Time.deltaTime * smoothSpeed);
			} else {
				restaurationRotationY = Mathf.Lerp (rotationY, 0, Time.deltaTime * smoothSpeed);
			}
			if (rotationZ > 180f) {
				restaurationRotationZ = Mathf.Lerp (spaceship.transform.localEulerAngles.z, 360, Time.deltaTime * smoothSpeed);
			} else {
				restaurationRotationZ = Mathf.Lerp (rotationZ, 0, Time.deltaTime * smoothSpeed);
			}

			spaceship.transform.localEulerAngles = new Vector3 (restaurationRotationX, restaurationRotationY, restaurationRotationZ);

		}
		rotationVector = Vector3.Lerp(rotationVector , idealRot , Time.deltaTime*smoothRotation );
		smoothRotation = Mathf.Lerp(smoothRotation , idealSmoothRot , Time.deltaTime );
	}
	
	private void changeRotation(){
		// The axis stays mostly up: x and z fall within ±0.1 and y within 0.9 to 1.1 before
		// normalizing, and the rate target is 20 to 40.
		idealRot = new Vector3(Random.Range(-0.1f,0.1f),Random.Range(0.9f,1.1f),Random.Range(-0.1f,0.1f));
		idealRot = idealRot.normalized;
		idealSmoothRot = Random.Range(20f,40f);
	}
	
	public void flyTo(Vector3 idealPosition){
		// Only a changed destination picks a new spin, but the ship is detached either way.
		if (idealPos != idealPosition)
		changeRotation ();
		spaceship.transform.parent = null;
		// pos - target: the ship faces along the vector from the target to itself. At the
		// origin with the target at (10,0,0), it looks down (-10,0,0).
		newRot = Quaternion.LookRotation (spaceship.transform.position - idealPosition);
		idealPos = idealPosition;


	}
}
