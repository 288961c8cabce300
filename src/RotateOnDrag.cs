using UnityEngine;

// Base class for sample game-specific gesture handlers.
// Defines how to manipulate actual world objects based on gestures.
public class RotateOnDrag : MonoBehaviour
{
	public enum DragPlaneType
	{
		Camera, // the object is dragged in a plane perpendicular to the screen
		UseCollider, // the drag plane is defined by DragPlaneCollider
	}
	public Collider DragPlaneCollider; // the drag plane collider. Note: the collider does not have to be attached to the same object the script is on.
	public float DragPlaneOffset; // the drag plane offset (in world units)
	public Camera RaycastCamera = null; // the camera to use for screen to scene ray casting
	public bool DragFromObjectCenter; // should dragging the object is from its center? or from the point where the gesture started?
	private bool dragging = false;
	/// <summary>
	/// Gets a value indicating whether this object is being dragged or not
	/// </summary>
	/// <value><c>true</c> if dragging; otherwise, <c>false</c>.</value>
	public bool Dragging
	{
		get { return dragging; }
		private set
		{
			if( dragging != value )
			{
				dragging = value;
			}
		}
	}
	/// <summary>
	/// Falls back to the main camera when no camera is assigned in the inspector.
	/// </summary>
	void Start()
	{
		if( !RaycastCamera )
			RaycastCamera = Camera.main;
	}



	// Projects a screen-space point on the drag plane
	public bool ProjectScreenPointOnDragPlane( Vector3 refPos, Vector2 screenPos, out Vector3 worldPos )
	{
		// Starts as refPos, so a failed projection still leaves a defined value; callers use the
		// bool result to skip it.
		worldPos = refPos;

		if( DragPlaneCollider )
		{
			Ray ray = RaycastCamera.ScreenPointToRay( screenPos );

			RaycastHit hit;
			if( !DragPlaneCollider.Raycast( ray, out hit, float.MaxValue ) )
				return false;

			// Lifts the hit point along the surface normal; an offset of 0.5 puts it half a unit
			// off the collider.
			worldPos = hit.point + DragPlaneOffset * hit.normal;
		}
        
		else	// use a plane position perpendicular to the camera's forward vector
		{
			Transform camTransform = RaycastCamera.transform;
			Plane dragPlane = new Plane( -camTransform.forward, refPos ); // camera-facing plane passing through the reference position
        
			Ray ray = RaycastCamera.ScreenPointToRay( screenPos );
        
			float t = 0;
			// Fails when the ray runs parallel to the plane or points away from it.
			if( !dragPlane.Raycast( ray, out t ) )
				return false;
        
			worldPos = ray.GetPoint( t );
		}

		return true;
	}

	// Sample gesture handler function
	void HandleDrag( DragGesture gesture )
	{
		if( !enabled )
			return;
		
		if( gesture.Phase == ContinuousGesturePhase.Started ) // did the drag just start?
		{
			Dragging = true;
			draggingFinger = gesture.Fingers[0];
		}
		else if( Dragging )	// dragging already in progress?
		{
			// Only the finger that began the drag can move the object; updates from other fingers
			// are ignored.
			if( gesture.Fingers[0] != draggingFinger )
				return;

			if( gesture.Phase == ContinuousGesturePhase.Updated ) // finger is still down and moving
			{
				// Get the object position (world-space)
				Transform t = transform;

				Vector3 objPos = t.position;

				Vector3 dragDelta = Vector3.zero;
				if( DragFromObjectCenter ) // drag starting from the object's center?
				{
					Vector3 worldPos;
					if( ProjectScreenPointOnDragPlane( objPos, draggingFinger.Position, out worldPos ) ) // current position
						dragDelta = worldPos - objPos;
				}
				else // drag starting from the touch position
				{
					Vector3 worldPos, prevWorldPos;
					if( ProjectScreenPointOnDragPlane( objPos, draggingFinger.PreviousPosition, out prevWorldPos ) && // previous position
							ProjectScreenPointOnDragPlane( objPos, draggingFinger.Position, out worldPos ) ) // current position
						// Current Position - prev Position
						dragDelta = worldPos - prevWorldPos;
				}

				// With a Rigidbody, the delta is stored and turned into torque in FixedUpdate
				// instead of moving the transform.
				if( GetComponent<Rigidbody>() )
					physxDragMove += dragDelta;
				else
					t.position = objPos + dragDelta;
			} else {
				// Any phase other than Updated, such as ended, ends the drag.
				Dragging = false;
			}
		}
	} // HandleDrag()
	private Vector3 physxDragMove = Vector3.zero;
	private Quaternion physxDragRot;
	private GestureRecognizer gestureRecognizer;
	FingerGestures.Finger draggingFinger;
	void FixedUpdate() {
		// Physx Rotations
		if( Dragging && GetComponent<Rigidbody>() != null) {
			// Horizontal drag spins around Y and vertical drag around X; a delta of (1,0,0) gives
			// a torque of (0,-10,0).
			GetComponent<Rigidbody>().AddTorque ( 10f*new Vector3(physxDragMove.y, -physxDragMove.x,0));
			// Cleared so each physics step applies only the movement since the last step.
			physxDragMove = Vector3.zero;
		}
	}
	#region Message Support
	void OnDrag( DragGesture gesture)
	{
		HandleDrag( gesture );
	}
	#endregion
	/// <summary>
	/// A re-enabled component waits for a new Started phase before it drags again.
	/// </summary>
	void OnDisable()
	{
		if( Dragging )
			Dragging = false; // disable dragging on disable
	}

}
