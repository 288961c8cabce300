/*
 * Maps touch gestures to puzzle and camera actions: a drag in progress selects at the main
 * camera's position, a double tap recenters and restores the starting field of view, and a pinch
 * zooms.
 */
using UnityEngine;

public class SelectChildAfterDrag : MonoBehaviour {

	public PuzzleManagerSystem puzzleManager;

	bool pinching ;
	bool Pinching
	{
		get { return pinching; }
		set {
			if( pinching != value ) {
				pinching = value;
			}
		}
	}

	public float pinchScaleFactor = 0.2f;
	void OnDrag( DragGesture gesture ) {
		if( gesture.State == GestureRecognitionState.InProgress ) {
			puzzleManager.selectPlanetAt( Camera.main.transform.position );
		}
	}

	void OnDoubleTap() {
		puzzleManager.centerMe();
		Camera.main.fieldOfView = PuzzleManagerSystem.initFieldOfView;
	}

	void OnPinch( PinchGesture gesture )
	{
		if( gesture.Phase == ContinuousGesturePhase.Started ) {
			Pinching = true;
		} else if( gesture.Phase == ContinuousGesturePhase.Updated ) {
			if( Pinching ) {
				// Field of view moves opposite to the pinch delta in centimetres times
				// pinchScaleFactor, so a delta of 2 at 0.2 narrows it by 0.4, and the result is
				// clamped to 35 through 100.
				Camera.main.fieldOfView += -gesture.Delta.Centimeters() * pinchScaleFactor;
				if( Camera.main.fieldOfView < 35 )
					Camera.main.fieldOfView = 35;
				if( Camera.main.fieldOfView > 100  )
					Camera.main.fieldOfView = 100;
			}
		}
		else if( Pinching )
			Pinching = false;

	}
}
