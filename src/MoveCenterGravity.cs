/*
 * Every half second, moves this object one step along an ellipse centred at (-0.5, 0) with radii
 * 0.33 and 0.25, in steps of 0.1 radians.
 */
using UnityEngine;
using System.Collections;

public class MoveCenterGravity : MonoBehaviour
{
	private float _angle=0.0f;

	void Start ()
	{
		StartCoroutine(moveCenter());
	}

	IEnumerator moveCenter() 
	{
		while (true) 
		{
			yield return new WaitForSeconds(0.5f);

			_angle+=0.1f;
			if(_angle>2.0f*Mathf.PI)
				_angle=0.0f;
			
			float newX=-0.5f+0.33f*Mathf.Cos(_angle);
			float newY=0.25f*Mathf.Sin(_angle);
			
			transform.position=new Vector3(newX,newY,0.0f);
		}
	}
}
