/*
 * Drives one puzzle shape, whose children are its tiles, through finger gestures and physics.
 * Drags and twists make the body kinematic, turn its child colliders into triggers and hold it in
 * front at z -1.1. On release the body becomes dynamic again, and checkIfOverGrid decides whether
 * putInPosition snaps and freezes the shape over the frame or, after a drag, the shape is thrown.
 * FixedUpdate applies pending thrust, pushes the nearest loose shape away while this one is held,
 * and pulls a shape that is partly off screen toward the frame. A placed shape is marked by the
 * FreezeAll constraint, and taps, explosions, repulsion and FixedUpdate all test for it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PuzzleShapeMove : MonoBehaviour {

	private const float delayHighlight = 0.6f;
	private const float epsilon = 1e-06f;

	/// <summary>
	/// Object that FixedUpdate pulls the shape toward when any rendered child is off screen; its
	/// position is read there without a null check, so it must be set.
	/// </summary>
	public Transform frame = null;	
	
	private Vector3 startP;
	private Vector3 endP;
	private bool dragging = false;
	/// <summary>
	/// Finger that started the drag; later drag events move the shape only through whichever of the
	/// first four fingers matches it.
	/// </summary>
	private FingerGestures.Finger draggingFinger;
	private FingerGestures.Finger draggingFinger2;
	/// <summary>
	/// Object whose PuzzleManager component init looks up; if it is left unset, puzzleManager stays
	/// null and collision sounds are skipped.
	/// </summary>
	public GameObject PuzManager;
	
	/// <summary>
	/// True between the Started and Ended phases of a drag or twist; FixedUpdate uses it to pin z,
	/// to run repulsion and to leave child colliders as triggers.
	/// </summary>
	private bool isDraggingOrTwisting = false;
	private PuzzleManager puzzleManager = null;
	private PuzzleShapeEffects shapeEffects = null;
	
	private Vector3 angleGoal = new Vector3(0,0,0);
	/// <summary>
	/// Position that moveBack bounces the shape back to.
	/// </summary>
	private Vector3 initPos;
	private bool audioPlay = true;
	/// <summary>
	/// nbCubes caches the number of children tagged tile, and prevCount the child count it was
	/// taken at, so checkIfOverGrid recounts only when the child count changes.
	/// </summary>
	private int nbCubes;
	private int prevCount; 
	public bool isTwisting;

	public void setInitPos(Vector3 v){
		initPos = v;
	}

	public bool Dragging 
	{
		get { return dragging; }
		private set
		{
			if (dragging != value)
			{
				dragging = value;
			}
		}
	}

	/// <summary>
	/// Must run before any drag or twist, since those use puzzleManager without a null check;
	/// putInPosition also calls it when shapeEffects is still missing.
	/// </summary>
	public void init(){
		
		
		if (PuzManager != null) 
		{
			puzzleManager = PuzManager.GetComponent<PuzzleManager>();
		}
		
		shapeEffects = gameObject.GetComponent<PuzzleShapeEffects>();
		angleGoal = new Vector3 (0, 0, 0);		

	}

	// Tap Gesture Callback
	void OnTap(TapGesture gesture)
	{
		if (!StateManager.Instance.isPlaying){
			return;
		}
			Rigidbody rigidbody = GetComponent<Rigidbody>();
			if (rigidbody == null) 
			{
				return;
			}
		
		
			bool snapIntoPlace = true;
		
			// Full position and rotation freeze equals FreezeAll, the state putInPosition leaves a
			// placed shape in, so tapping a placed shape frees it and turns it instead of snapping
			// it again.
			if (rigidbody.constraints == (RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotation)){
				snapIntoPlace = false;
			}
			// Leaves only x and y movement and z rotation free before the grid test below.
			rigidbody.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;
			if (!rigidbody.isKinematic) 
			{
				rigidbody.velocity = Vector3.zero;
				rigidbody.angularVelocity = Vector3.zero;
			}
			
			// checkIfOverGrid also moves the shape to z -1, and if the shape lies over another
			// tile it pushes the shape away and returns 2, which counts here as not over the grid.
			int overGrid = checkIfOverGrid();
			snapIntoPlace = snapIntoPlace && overGrid == 1;
			
			if (snapIntoPlace)
			{
				putInPosition();
			}else{
				// Not snapped: the shape is lifted in front, given a quarter turn by shapeEffects
				// and made the selection.
				transform.position = new Vector3(transform.position.x, transform.position.y, -1.2f);
				shapeEffects.smoothRotateAround(90);
				SelectionManager.changeSelection(this.gameObject);
			}
		
	}

	void OnTwist(TwistGesture gesture)
	{
		// A twist held when play stops still ends when the fingers lift.
		if (!StateManager.Instance.isPlaying && !(isDraggingOrTwisting && gesture.Phase == ContinuousGesturePhase.Ended)){
			return;
		}
		
		Rigidbody rigidbody = GetComponent<Rigidbody>();
		if (rigidbody == null) 
		{
			return;
		}

		
        if (gesture.Phase == ContinuousGesturePhase.Started)
		{
			// Kinematic body and trigger colliders (DisableChildColliders(false) sets isTrigger
			// true) keep physics from acting on the shape while it is held.
			SelectionManager.changeSelection(this.gameObject);
			puzzleManager.isDraggingOrTwisting = true;
			isDraggingOrTwisting = true;
			if (!rigidbody.isKinematic) 
			{
				rigidbody.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;
				rigidbody.velocity = Vector3.zero;
				rigidbody.angularVelocity = Vector3.zero;
			}
			rigidbody.isKinematic = true;
			DisableChildColliders(false);
			transform.position = new Vector3(transform.position.x, transform.position.y, -1.2f);
			
		
		}
		// Twisting
		else if (gesture.Phase == ContinuousGesturePhase.Updated)
		{
			// The twist is amplified five times; a finger twist of 3 degrees turns the shape 15
			// degrees about its collider centre.
			rotateDelta(5.0f*gesture.DeltaRotation);
		}
		// Ended
		else if (gesture.Phase == ContinuousGesturePhase.Ended)
		{
			// Release reverses Started and snaps the shape only when every tile is over a frame
			// cell; unlike a drag, nothing is thrown otherwise.
			puzzleManager.isDraggingOrTwisting = false;
			isDraggingOrTwisting = false;
			rigidbody.isKinematic = false;
			DisableChildColliders(true);
			SelectionManager.changeSelection(null);
			if (checkIfOverGrid() == 1) 
			{
				putInPosition();
			}
			
			checkAgainNextUpdate = true;
		}
		
	}

	void OnCollisionEnter (Collision col)
	{
		if (puzzleManager == null) 
		{
			return;
		}
		// The sound plays only for a collider in layer 12 whose parent has a rigidbody, when both
		// bodies are dynamic and not both frozen in place.
		if (col.collider.gameObject.layer == 12){
			
			Rigidbody thisRigidbody = this.GetComponent<Rigidbody>();
			Rigidbody rigidbodyOtherObject = col.collider.transform.parent.GetComponent<Rigidbody>();
			if (thisRigidbody != null && !thisRigidbody.isKinematic && rigidbodyOtherObject != null && !rigidbodyOtherObject.isKinematic
			    && !(thisRigidbody.constraints == RigidbodyConstraints.FreezeAll && rigidbodyOtherObject.constraints == RigidbodyConstraints.FreezeAll))
			{
				SoundManager.PlaySoundFX(puzzleManager.collisionSound, 1);
			}
		}
	}
	/**
	 * by drag.
	 */
	void OnDrag(DragGesture gesture)
	{	
		Rigidbody rigidbody = GetComponent<Rigidbody>();
		if (rigidbody == null) 
		{
			return;
		}
		
		// A drag held when play stops still ends when the finger lifts.
		if (!StateManager.Instance.isPlaying && !(Dragging && gesture.Phase == ContinuousGesturePhase.Ended)){
			return;
		}
		
		// Start dragging
		if (gesture.Phase == ContinuousGesturePhase.Started)
		{
			// The Started event fixes the dragging finger; a second finger is recorded in
			// draggingFinger2.
			SelectionManager.changeSelection(this.gameObject);
			Dragging = true;
			draggingFinger = gesture.Fingers[0];
			if (gesture.Fingers.Count >= 2) 
			{
				draggingFinger2 = gesture.Fingers[1];
			}
		}
		
		
		// Each event is handed to managerFinger once for each matching index, so only the finger
		// that began the drag moves the shape, whatever its place in the finger list.
		if (Dragging) 
		{
            if (gesture.Fingers[0] == draggingFinger)
            {
                managerFinger(rigidbody, 0, gesture);
            }
            
            if (gesture.Fingers.Count >= 2 && gesture.Fingers[1] == draggingFinger) 
            {
                managerFinger(rigidbody, 1, gesture);
            }
		
            if (gesture.Fingers.Count >= 3 && gesture.Fingers[2] == draggingFinger) 
            {
                managerFinger(rigidbody, 2, gesture);
            }
		
            if (gesture.Fingers.Count >= 4 && gesture.Fingers[3] == draggingFinger) 
            {
                managerFinger(rigidbody, 3, gesture);
            }
		}
	}
	
	
	/// <summary>
	/// Drag state taken at Started and reused by each Updated event: the camera, a plane through
	/// the world origin facing it, and the grab offset pivotPoint.
	/// </summary>
	Transform camTransform;
	Plane plane;
	Vector3 colliderCenter;
	Vector3 pivotPoint;
	private void managerFinger(Rigidbody rigidbody, int finger, DragGesture gesture){
		// Start dragging
		if (gesture.Phase == ContinuousGesturePhase.Started)
		{
			camTransform = Camera.main.transform;
			plane = new Plane(-camTransform.forward, Vector3.zero);
			colliderCenter = GetComponent<Collider>().bounds.center;
			puzzleManager.isDraggingOrTwisting = true;
			isDraggingOrTwisting = true;
	    		
			Ray ray = Camera.main.ScreenPointToRay(gesture.Position);
			float distance = 0.0f;
			if (plane.Raycast(ray, out distance))
			{
				Vector3 point = ray.GetPoint(distance);
				// Offset from the shape's position, raised 0.5 in y, to the touched point;
				// subtracting it later keeps the same spot of the shape under the finger. If the
				// ray misses the plane, the collider centre is used instead.
				pivotPoint = point - (transform.position + new Vector3(0,0.5f,0));
			}else{ 
				pivotPoint = colliderCenter - transform.position;
			}
	
			if (!rigidbody.isKinematic) 
			{
				rigidbody.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;
				rigidbody.velocity = Vector3.zero;
				rigidbody.angularVelocity = Vector3.zero;
			}
			rigidbody.isKinematic = true;
			DisableChildColliders(false);
		}
		// Dragging
		else if (gesture.Phase == ContinuousGesturePhase.Updated)
		{
	
			Ray ray = Camera.main.ScreenPointToRay(gesture.Position);
			float distance = 0.0f;
			if (plane.Raycast(ray, out distance))
			{
				Vector3 point = ray.GetPoint(distance);
	
				float speed = 10.0f;
				Vector3 target = point - pivotPoint;
	
				// Follows the finger by interpolation: with a fixed step of 0.02 s the shape
				// covers 20 percent of the gap per event, or 60 percent when it is more than 2
				// units behind.
				float dist = Vector3.Distance(transform.position, target);
				if (dist > 2.0f)
				{
					speed = 30.0f;
				}
	
				transform.position = Vector3.Lerp(transform.position, target, speed * Time.fixedDeltaTime);
			}
			
			// Eases rotation toward the nearest quarter turn; a z of 100 gives 100/90 = 1.11,
			// which rounds to 1, so the goal is 90.
			float angleClosestGoal = Mathf.Round(transform.eulerAngles.z / 90) * 90;
			angleGoal.x = transform.eulerAngles.x;
			angleGoal.y = transform.eulerAngles.y;
			angleGoal.z = angleClosestGoal;
			transform.eulerAngles = Vector3.Lerp(transform.eulerAngles, angleGoal, 10.0f * Time.deltaTime);

		}
		// Ended
		else if (gesture.Phase == ContinuousGesturePhase.Ended)
		{
			Dragging = false;
			puzzleManager.isDraggingOrTwisting = false;
			isDraggingOrTwisting = false;
			rigidbody.isKinematic = false;
			DisableChildColliders(true);
			
			// 0 means not over the grid, so the shape is thrown with the finger's last movement; 2
			// means checkIfOverGrid found an overlapping tile and already pushed the shape away,
			// so no thrust is added.
			int finalPositionValidate = checkIfOverGrid();
			if (finalPositionValidate == 1) 
			{
				putInPosition();
			} 
			else if (finalPositionValidate == 0) 
			{
				addThrust(gesture.DeltaMove);
			}
			SelectionManager.changeSelection(null);
			
			checkAgainNextUpdate = true;
		}
		
	}
	
	/// <summary>
	/// Velocity waiting to be applied; FixedUpdate sets it once the body is dynamic and then clears
	/// doAddThrust.
	/// </summary>
	Vector3 thrustSpeed;
	bool doAddThrust = false;
	private void addThrust(Vector2 speed)
	{
		// Speeds with a squared length up to 50 (length about 7.07) pass unchanged, and any larger
		// one becomes length 10; (6, 6), of length 8.49, becomes about (7.07, 7.07).
		if (speed.sqrMagnitude > 50){
			speed = 10 * speed.normalized;
		}
		thrustSpeed = new Vector3(speed.x, speed.y, 0);
		doAddThrust = true;
	}

	private float timeMoveCenter = 0;

	/// <summary>
	/// Finds the nearest other shape that has a rigidbody and is not frozen in place, comparing
	/// squared distances between collider centres in x and y; shapes are told apart by object name.
	/// Only a shape within squared distance 6 (about 2.45 units) is pushed, along the line from
	/// this shape to it.
	/// </summary>
	void SetRepulsionForce()
	{	
		Rigidbody minRigidbody = null;
		float minDistance = 10000f;
		float distance;
		Vector2 vectorRepulse = Vector2.zero;
		Vector2 minVectorRepulse = Vector2.zero;
		foreach (GameObject g in puzzleManager.puzzGenerator.shapes) 
		{
			if (g.name != gameObject.name)
			{
				Vector3 centerOtherShape = g.GetComponent<Collider>().bounds.center;
				Vector3 centerThisShape = gameObject.GetComponent<Collider>().bounds.center;
				vectorRepulse = new Vector2(centerOtherShape.x - centerThisShape.x, centerOtherShape.y - centerThisShape.y);
				distance = vectorRepulse.x * vectorRepulse.x + vectorRepulse.y * vectorRepulse.y;
				Rigidbody rigidbody = g.GetComponent<Rigidbody>();
				if (rigidbody != null 
				    && rigidbody.constraints != RigidbodyConstraints.FreezeAll
				    && distance < minDistance){
					minDistance=distance;
					minRigidbody = rigidbody;
					minVectorRepulse = vectorRepulse;
				}
			}
		}
		
		if (minDistance < 6f
		    && minRigidbody != null){
			repulse(minRigidbody, minVectorRepulse);
		}
	}

	bool checkAgainNextUpdate = false;
	float time = 0;
	/// <summary>
	/// Outside a drag or twist, any z beyond 0.0003 runs the grid test, which itself sets z to -1;
	/// unless that test found an overlapping tile, z is then put back to 0.
	/// </summary>
	void FixedUpdate ()
	{
		if (isDraggingOrTwisting)
		{
			if (transform.position.z != -1.1f){
				transform.position = new Vector3(transform.position.x, transform.position.y, -1.1f);
			}
		}
		else
		{
			if(Mathf.Abs(transform.position.z) > 0.0003f) 
			{
				int overGrid = checkIfOverGrid();
				if (overGrid != 2)
				{
					transform.position = new Vector3(transform.position.x, transform.position.y, 0);
				}
			}
		}
		
		Rigidbody rigidbody = GetComponent<Rigidbody>();
		if (rigidbody == null) 
		{
			return;
		}
		
		// Thrust waits while the body is still kinematic and is applied in the first step after
		// release.
		if (doAddThrust && !rigidbody.isKinematic) 
		{
			rigidbody.velocity = thrustSpeed;
			doAddThrust = false;
		}
		
		
		// Placed shapes skip repulsion and the off-screen pull.
		if (rigidbody.constraints != RigidbodyConstraints.FreezeAll) 
		{
			if (isDraggingOrTwisting)
			{
				SetRepulsionForce();
			}
			
			
			bool offScreen = false;
			// Also resets each child collider to solid unless the shape is held. The shape counts as
			// off screen as soon as any rendered child is not visible.
			foreach (Transform child in transform) 
			{
				Renderer rend = child.GetComponent<Renderer>();
				if (rend == null)
				{
					continue;
				}
				Collider coll = child.GetComponent<Collider>();
				if (coll != null && !isDraggingOrTwisting)
				{
					coll.isTrigger = false;
				}
				if (!rend.isVisible) 
				{
					offScreen = true;
					break;
				}
				
			}
			
			
			if (offScreen) 
			{
				// Trigger colliders keep the off-screen shape from colliding with others while it
				// is pulled back.
				DisableChildColliders(false);
				
				Vector3 direction = frame.transform.position - transform.position;
				float distanceToFrame = direction.magnitude;
				if (!rigidbody.isKinematic){
					// Constant 5-unit force toward the frame; distanceToFrame of zero (shape exactly on
					// the frame) would divide by zero.
					rigidbody.AddForce(5*direction/distanceToFrame, ForceMode.Force);
				}
			}
		}
		 
	}
	
	/// <summary>
	/// The flag is inverted: true makes each child collider solid, and false turns each one into a
	/// trigger.
	/// </summary>
	void DisableChildColliders (bool isDisable)
	{
		foreach (Transform child in transform) 
		{
			Collider coll = child.GetComponent<Collider>();
			if (coll != null)
			{
				coll.isTrigger = !isDisable;
			}
			
			
		}
	}

	/// <summary>
	/// Marked as an RPC so it can be called through Unity networking; it frees the shape to move in
	/// the plane, stops it if it is dynamic, and has shapeEffects bounce it back to initPos.
	/// </summary>
	[RPC]
	void moveBack ()
	{
		
		Rigidbody rigidbody = GetComponent<Rigidbody>();
		if (rigidbody == null) 
		{
			return;
		}
		
		rigidbody.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;
		if (!rigidbody.isKinematic) 
		{
			rigidbody.velocity = Vector3.zero;
			rigidbody.angularVelocity = Vector3.zero;
		}
	
		shapeEffects.bounce(initPos);
	}

	/// <summary>
	/// Casts from z 5 toward -z through each rendered child, for up to 20 units. For the first
	/// child whose ray meets a frame-tagged collider first, it returns the x and y offset from that
	/// child to the frame's centre. With no such hit both deltas stay 0 and the shape does not
	/// move.
	/// </summary>
	private float[] calculateDeltas()
	{
		float[] deltas = new float[2];
		foreach (Transform child in transform)
		{
			
			Renderer rend = child.GetComponent<Renderer>();
			if (rend == null)
			{
				continue;
			}
			
			Vector3 rayPos = child.GetComponent<Renderer>().bounds.center;
			rayPos.z = 5.0f;
			RaycastHit hit;
			if (Physics.Raycast(rayPos, new Vector3(0,0,-1), out hit, 20.0f))
			{
				if(hit.collider.gameObject.tag == "frame")
				{
					deltas[0] = hit.collider.bounds.center.x - rayPos.x;//compute move in x
					deltas[1] = hit.collider.bounds.center.y - rayPos.y;//compute move in y					
					return deltas;
				}
			}
		
		}
		return deltas;
	
	}
	

	public void putInPosition ()
	{
		// Rotation is snapped first so the deltas below are measured with the tiles in their final
		// orientation; the offset of one tile to its frame cell then moves the whole shape.
		rotateAround(0);
		float[] deltas = calculateDeltas();
		float posX = transform.position.x + deltas[0];
		float posY = transform.position.y + deltas[1];
		Rigidbody rigidbody = GetComponent<Rigidbody>();
		rigidbody.constraints = RigidbodyConstraints.FreezeAll;
		// Placed shapes rest at z = -0.11, outside the 0.0003 band FixedUpdate ignores, so
		// FixedUpdate keeps re-running the grid check while placed.
		transform.position = new Vector3(posX, posY, -0.11f);
		if (!shapeEffects) {
			init();
		}
		if (shapeEffects) {
			shapeEffects.shakeWorldSuccess();
		}
		// Each snap, whether from a tap, drag, twist or checkIfOverGridAndPutInPosition, counts as
		// one move.
		StateManager.Instance.movesDone++;
		
	}

	private bool alternativePositionFound()
	{
        return false;
	}

	private void rotateDelta(float angle)
	{
		transform.RotateAround(GetComponent<Collider>().bounds.center, transform.forward, angle);
	}
	
	
	/// <summary>
	/// Rotates by angle about the collider centre, then by the remainder to the nearest multiple of
	/// 90; a z of 100 gives a goal of 90 and a correction of -10.
	/// </summary>
	private void rotateAround(float angle)
	{
		transform.RotateAround(GetComponent<Collider>().bounds.center, transform.forward, angle);
		float angleClosestGoal = Mathf.Round(transform.eulerAngles.z / 90) * 90;
		float differenceToClosestGoal = angleClosestGoal - transform.eulerAngles.z;
		transform.RotateAround(GetComponent<Collider>().bounds.center, transform.forward, differenceToClosestGoal);
		
		Rigidbody rigidbody = GetComponent<Rigidbody>();
		if (rigidbody == null) 
		{
			return;
		}
		
		if (!rigidbody.isKinematic) 
		{
			rigidbody.angularVelocity = Vector3.zero;	
			rigidbody.velocity = Vector3.zero;
		}
	}

	/// <summary>
	/// Sets the shape to z -1, then casts 3 units toward +z from each rendered child, ignoring
	/// layer 14. Returns 2 as soon as a ray meets a tile, after pushing the shape away from it.
	/// Returns 1 when the number of frame hits (frames whose material name does not start with
	/// InvisibleWindow) equals the count of tile children, and 0 otherwise.
	/// </summary>
	private int checkIfOverGrid(){
		// Check if over the right grid
		int layerMask = 1<<14;
		layerMask = ~layerMask;
		transform.position = new Vector3(transform.position.x, transform.position.y, -1);
		
		//count cubes the first time
		if (prevCount != transform.childCount){
			nbCubes = 0;
			for (int i=0; i < transform.childCount; i++) {
				if (transform.GetChild(i).tag == "tile")
					nbCubes++;
			}
			prevCount = transform.childCount;
		}
		
		//checks all pieces
		int frames = 0;
		foreach (Transform child in transform)
		{
			Renderer rend = child.GetComponent<Renderer>();
			if(rend != null)
			{
				Vector3 rayPos = rend.bounds.center;
				RaycastHit hit;
				
				if (Physics.Raycast(rayPos, new Vector3(0,0,1), out hit, 3f, layerMask))//while we do all pieces
				{

                    GameObject gHit = hit.collider.gameObject;
                    Renderer rHitRenderer = gHit.GetComponent<Renderer>();
                    if (gHit.tag == "frame" && rHitRenderer != null && !rHitRenderer.material.name.StartsWith("InvisibleWindow")) 
                    {
						frames++;//count frames
					}else if(gHit.tag == "tile"){

                        // Points from the hit tile to this child, so explode pushes this shape
                        // away from the tile it lies over.
                        Vector2 repulseVector = new Vector2(
                            rend.bounds.center.x - rHitRenderer.bounds.center.x,
                            rend.bounds.center.y - rHitRenderer.bounds.center.y);
                        explode(repulseVector);
						return 2;
					}

				}
			}
		}
						
		if (nbCubes == frames){
			return 1;
		}
		
		return 0;
	}


	/// <summary>
	/// Snaps a loose shape that has come to rest over the grid; skipped while Dragging or
	/// isTwisting is set.
	/// </summary>
	void checkIfOverGridAndPutInPosition()
	{
		if (Dragging || isTwisting){
			return;
		}
		Rigidbody rigidbody = GetComponent<Rigidbody>();
		if (rigidbody == null) 
		{
			return;
		}
		// If not dragging but in the air, put it in the right position (due to collisions, etc...)
		if (rigidbody.constraints != RigidbodyConstraints.FreezeAll) 
		{
			int overGrid = checkIfOverGrid();
			if (overGrid == 1)
			{
				putInPosition();
			}
		}
	}
	
	
	
	/// <summary>
	/// Clears audioPlay for the clip's length so repeated pushes do not restart the sound.
	/// </summary>
	IEnumerator repulseAudio() {
		audioPlay = false;
		SoundManager.PlaySoundFX(puzzleManager.repulsionSound, 1f);
		yield return new WaitForSeconds(puzzleManager.repulsionSound.length);
		audioPlay = true;
	}
	
	
	private void repulse(Rigidbody rb, Vector2 vectorRepulse){
		vectorRepulse.Normalize();
		vectorRepulse = 0.5f * vectorRepulse;
		rb.AddForce(vectorRepulse.x,vectorRepulse.y,0, ForceMode.Impulse);
		
		if (audioPlay) {
			StartCoroutine(repulseAudio());
		}
	}
	
	/// <summary>
	/// Applies an impulse of 5 along the given direction, skipped for a placed shape.
	/// </summary>
	private void explode(Vector2 repulseVector){
		Rigidbody rb = GetComponent<Rigidbody>();
		if (rb == null) 
		{
			return;
		}
		
		if (rb.constraints != (RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotation)){
			float explosionForce = 5f;
			repulseVector.Normalize();
			repulseVector = repulseVector * explosionForce;
			rb.AddForce(repulseVector.x,repulseVector.y,0, ForceMode.Impulse);
			
			if (audioPlay) {
				StartCoroutine(repulseAudio());
			}
		}
	
	}
	
	
	
	/// <summary>
	/// Moves r1 and r2 apart along the line between their collider centres, each axis by 0.05 of
	/// the normalised direction times r2's half size. With direction (1, 0, 0) and an x extent of
	/// 1, r1 moves -0.05 and r2 +0.05 in x. Velocities are set to that step only when r1 is
	/// kinematic.
	/// </summary>
	public void separateThem(Rigidbody r1, Rigidbody r2)
	{
		Vector3 direction = r2.GetComponent<Collider>().bounds.center - r1.GetComponent<Collider>().bounds.center;
		direction = 0.05f * direction.normalized;
		Vector3 moveDistance = new Vector3 (
			(-r2.GetComponent<Collider>().bounds.extents.x * direction.x),
			(-r2.GetComponent<Collider>().bounds.extents.y * direction.y),
			(-r2.GetComponent<Collider>().bounds.extents.z * direction.z));
		r1.transform.position = r1.transform.position + moveDistance;
		r2.transform.position = r2.transform.position - moveDistance;
		if(r1.isKinematic)
		{
			r1.velocity = moveDistance;
			r2.velocity = -moveDistance;
		}

	}

	/// <summary>
	/// Returns the rigidbody of another shape whose tile is the first thing met by a ray cast
	/// toward -z from z 5 through one of this shape's rendered children. A child whose ray first
	/// meets this shape's own tile is skipped, and null means no child found one.
	/// </summary>
	private Rigidbody checkForRigidBodyCollision()
	{
		foreach (Transform child in transform)
		{
			
			Renderer rend = child.GetComponent<Renderer>();
			if (rend == null)
			{
				continue;
			}
			
			Vector3 rayPos = rend.bounds.center;
			rayPos.z = 5.0f;
			RaycastHit hit;
			if (Physics.Raycast(rayPos, new Vector3(0,0,-1), out hit, 10.0f))//while we do all pieces
			{		
				if(hit.collider.gameObject.tag == "tile")
				{
					GameObject obj = hit.collider.gameObject;
					if(obj.transform.parent != null && obj.transform.parent.name != this.transform.name)
					{
						if (obj.transform.parent.GetComponent<Rigidbody>() != null)
						{						
							return hit.collider.gameObject.transform.parent.GetComponent<Rigidbody>();
						}
					}
					else continue;
				}
			}
		}
		return null;
	
	}
	
	/// <summary>
	/// Like checkForRigidBodyCollision but ignores layer 9. It also returns true for a tile whose
	/// parent has no rigidbody, unless that parent's name is the text of
	/// PuzzleGenerate.MAX_NB_SHAPES.
	/// </summary>
	private bool checkForCollisions()
	{
		foreach (Transform child in transform)
		{
			
			Renderer rend = child.GetComponent<Renderer>();
			if (rend == null)
			{
				continue;
			}
			
			Vector3 rayPos = rend.bounds.center;
			rayPos.z = 5.0f;
			RaycastHit hit;
			int layerMask = 0;
			layerMask = ~(1<<9);
			if (Physics.Raycast(rayPos, new Vector3(0,0,-1), out hit, 20.0f, layerMask))//while we do all pieces
			{		
				string hitTag = hit.collider.gameObject.tag;
				if(hitTag == "tile")
				{
					GameObject obj = hit.collider.gameObject;
					if(obj.transform.parent != null)
					{
						if(gameObject == obj.transform.parent.gameObject)
						{
							continue;
						}
						if (obj.transform.parent.GetComponent<Rigidbody>() != null)
						{
							return true;
						}else{
							
							bool notSpecialStatic = !(obj.transform.parent.gameObject.name == string.Empty+PuzzleGenerate.MAX_NB_SHAPES);
							if (notSpecialStatic)
							{
								return notSpecialStatic;
							}
						}
					}
				}
			}
		}
		return false;
	
	}
	
	/// <summary>
	/// Clears Dragging so a shape disabled mid-drag is not treated as dragged when it is enabled
	/// again.
	/// </summary>
	void OnDisable()
	{
		if (Dragging)
		{
			Dragging = false;
		}
	}
	
}
