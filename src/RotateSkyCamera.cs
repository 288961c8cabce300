/*
 * Swings this object's yaw back and forth between 180 and 0 degrees at speed degrees per second,
 * keeping pitch and roll zero.
 */
using UnityEngine;

public class RotateSkyCamera : MonoBehaviour {
	
	float target = 180;
	public float speed = 1;
	
	// Update is called once per frame
	void LateUpdate () {
		float rot = Mathf.MoveTowardsAngle( transform.eulerAngles.y, target , speed * Time.deltaTime );
		transform.eulerAngles = new Vector3( 0 , rot , 0 );
		if( Mathf.Abs(rot - target) < 1 && target == 180 )
			target = 0;
		if( Mathf.Abs(rot - target) < 1 && target == 0 )
			target = 180;
	}
}
