using UnityEngine;

/// <summary>
/// Slowly spins the sky camera each frame by a small random rotation picked at start; moveAngle
/// adds extra yaw from an absolute angle.
/// </summary>
public class MoveSkyboxOnDrag : MonoBehaviour {
	
	Vector3 currPos;
	public Camera skyCamera;
	float prevAngle = 0;
	Vector3 delta;
	
	// Use this for initialization
	void Start () {
		
		delta = new Vector3(Random.Range(-0.025f, 0.025f), Random.Range(-0.025f, 0.025f), Random.Range(-0.025f, 0.025f));
		
	}
	
	void LateUpdate(){
		skyCamera.transform.Rotate(Vector3.right, delta.x);
		skyCamera.transform.Rotate(Vector3.forward, delta.y);
		skyCamera.transform.Rotate(Vector3.up, delta.z);
	}

	public void moveAngle(float angle){
		// Only the change since the last call is applied, so passing the same angle twice rotates
		// nothing.
		skyCamera.transform.Rotate(Vector3.up, angle - prevAngle);
		prevAngle = angle;
	}
}
