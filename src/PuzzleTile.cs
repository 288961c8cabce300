/*
 * A tile of a puzzle shape: gestures recognised on its collider are passed up to the parent with
 * SendMessage, where PuzzleShapeMove handles them, and its local z rotation is held at multiples
 * of 90.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class PuzzleTile : MonoBehaviour {

	public UILabel guitext;
	private Dictionary<string, int> hmCol = new Dictionary<string, int>();

	void OnTap(TapGesture gesture)
	{
		if (transform.parent != null) 
		{
			transform.parent.SendMessage("OnTap", gesture);
		}
	}
	
	void OnDoubleTap(TapGesture gesture)
	{
		if (transform.parent != null) 
		{
			transform.parent.SendMessage("OnDoubleTap", gesture);
		}
	}

	void OnTwist(TwistGesture gesture)
	{
		if (transform.parent != null) 
		{
			transform.parent.SendMessage("OnTwist", gesture);
		}
	}

	void OnDrag(DragGesture gesture)
	{
		try{
		if (transform.parent != null) 
		{	
			transform.parent.SendMessage("OnDrag", gesture);
		}
		}catch (Exception ex){
			Debug.Log(ex.Message+" - "+transform.parent.name);
		}
	}
	
	void FixedUpdate()
	{
		// The explosion animation makes the cube's rotation change, so just making sure this particular shape is not changing its rotation
		if (transform.localEulerAngles.z % 90 != 0)
		{
			// A local z of 37.5 leaves a remainder and is reset to 0, while exactly 180 is kept.
			transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, 0);
		}
	}

	void LateUpdate()
	{
		
	}
}
