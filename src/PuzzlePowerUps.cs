/*
 * Runs three consumable helpers on the puzzle board and keeps their counters and buy prompt in
 * step. The spaceship places up to three shapes, the torch splits one tile off a shape and sends
 * it to its cell, and the magnet sends one whole shape to the frame. Each public trigger checks
 * the shared isHelping flag, stamps timeLastHelp and refreshes the labels through helpingReset,
 * then starts a coroutine that clears isHelping when it ends. The coroutines take the first shape
 * in manager.puzzGenerator.shapes whose Rigidbody is not FreezeAll and push aside shapes covering
 * its target with raycasts and findEmptySpot. They then tween it with iTween while layer 12
 * ignores collisions with itself, and finally hand it to PuzzleShapeMove.putInPosition.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PuzzlePowerUps : MonoBehaviour
{

	/// <summary>
	/// Sibling PuzzleManager fetched in init; it supplies the labels, buy prompt, sounds, camera,
	/// prefabs and puzzle generator used by every helper here.
	/// </summary>
	PuzzleManager manager;
	
	// power ups
	private UILabel labelMagnets;
	private UILabel labelStatics;
	private UILabel labelSpaceship;
	/// <summary>
	/// Pause-menu copies of the three counters; helpingReset writes these even when a count is
	/// zero, unlike the in-game labels.
	/// </summary>
	private UILabel labelPauseMagnets;
	private UILabel labelPauseStatics;
	private UILabel labelPauseSpaceship;
	
	private GameObject ingameBuyPowerUps;
	
	// prefabs
	public GameObject thunderboltPrefab;
	public GameObject largeHitGreenBPrefab;
	public GameObject largeHitBlueBPrefab;
	public GameObject largeHitPurpleBPrefab;
	public GameObject smallHitWhiteCPrefab;
	public GameObject largeHitWhiteAPrefab;
	
	// helping variables
	public bool isHelping=false;
	/// <summary>
	/// Set together with isHelping when a helper starts, from real time so Time.timeScale does not
	/// affect it; isHelping is cleared at the end or early exit of each coroutine and blocks any
	/// second helper until then.
	/// </summary>
	public float timeLastHelp=0.0f;
	
	
	
	// Use this for initialization
	void init()
	{
		// Re-read on every call, so each public entry point that goes through init works with the
		// current PuzzleManager references.
		manager = gameObject.GetComponent<PuzzleManager>();
		
		ingameBuyPowerUps = manager.ingameBuyPowerUps;
		labelMagnets = manager.labelMagnets;
		labelStatics = manager.labelStatics;
		labelSpaceship= manager.labelSpaceship;
		labelPauseMagnets	= manager.labelPauseMagnets;
		labelPauseStatics	= manager.labelPauseStatics;
		labelPauseSpaceship	= manager.labelPauseSpaceship;
	}
	
	public void decideIfShowInGameBuyPowerUps()
	{
		init();
		// Demo mode hides the prompt whatever the counts are.
		if(!StateManager.Instance.isDemo){
			// Shown when magnets are at most 1 or statics at most 2; e.g. 3 magnets and 2 statics
			// shows it, 2 magnets and 3 statics also shows it, 2 magnets and 3 statics is hidden
			// only if magnets exceed 1, so 3 magnets and 3 statics hides it.
			if(StateManager.Instance.availableMagnets <= 1 || StateManager.Instance.availableStatics <= 2)
			{
				// make it show
				manager.Activate(ingameBuyPowerUps, true);
			}else{
				// make it hide
				manager.Activate(ingameBuyPowerUps, false);
			}
		}else{
			manager.Activate(ingameBuyPowerUps, false);
		}
	}
	
	
	
	public void showPowerUps()
	{
		init();
		// Only hides the buy prompt; the counter labels are left untouched.
		manager.Activate(ingameBuyPowerUps, false);
	}
	
	public void spaceship()
	{
		// A helper is already running: play the fail sound and ignore the request without checking
		// the count.
		if(isHelping)
		{
			SoundManager.PlaySoundFX(manager.fail, 1.0f);
			return;
		}
		
		// With no spaceships left nothing happens, not even a sound; the count itself is spent
		// only at the end of doSpaceship.
		if(StateManager.Instance.availableSpaceship > 0)
		{
			isHelping = true;
			timeLastHelp = Time.realtimeSinceStartup;
			// Runs before the coroutine, so the labels show the count before it is spent.
			helpingReset();
			
			StartCoroutine(doSpaceship());
		}
	}
	
	public void statics()
	{
		if(isHelping)
		{
			SoundManager.PlaySoundFX(manager.fail, 1.0f);
			return;
		}
		
		// Statics are spent inside doPlasmaTorch, and only once a movable shape is found.
		if(StateManager.Instance.availableStatics > 0)
		{
			isHelping = true;
			timeLastHelp = Time.realtimeSinceStartup;
			helpingReset();
			
			StartCoroutine(doPlasmaTorch());
		}
	}
	
	public void magnets()
	{
		if(isHelping)
		{
			SoundManager.PlaySoundFX(manager.fail, 1.0f);
			return;
		}
		
		// Magnets are spent inside doMagnet, and only once a movable shape is found.
		if(StateManager.Instance.availableMagnets > 0)
		{
			isHelping=true;
			timeLastHelp = Time.realtimeSinceStartup;
			helpingReset();
			
			StartCoroutine(doMagnet());
		}
	}

	
	/// <summary>
	/// Clears the one cell where the split tile will land: a single ray is cast at frame position
	/// plus initPos, and if it hits a tile, that tile's parent shape is sent to a free spot.
	/// </summary>
	private void moveShapesThatShouldDuringMagmaTorch(GameObject shape, Vector3 initPos)
	{
		// Inverted mask keeps every layer except 14 and 9: (1<<14)|(1<<9) = 16384+512 = 16896,
		// then bitwise NOT.
		int layerMask = 1 << 14; // frame		
		// bitwise OR
		layerMask |= 1 << 9; // nothing			
		// now invert so we ignore the layers we want to
		layerMask = ~layerMask;
		
		Vector3 positionFrame = manager.puzzGenerator.getPositionInFrame();
		
		GameObject shapeToMove = null;
		Vector3 position = positionFrame + initPos;
		
		// The ray starts at z = -5 and runs 6 units along +z, ending at z = 1, so it catches tiles
		// lying around z = 0.
		position.z = -5.0f;
		RaycastHit hit;
		Vector3 dir = new Vector3(0, 0, 1.0f);
		if (Physics.Raycast(position, dir, out hit, 6.0f, layerMask))
		{
			Debug.LogError("moveShapesThatShouldDuringMagmaTorch in raycast if");
			
			GameObject go = hit.collider.gameObject;
			if (go.tag == "tile")
			{			
				Debug.LogError("moveShapesThatShouldDuringMagmaTorch hit tile");
				// Tiles are children of their shape, so the parent is the object that gets moved.
				shapeToMove = go.transform.parent.gameObject;
			}
		}
		
		if(shapeToMove != null)
		{
			Rigidbody rb = shapeToMove.GetComponent<Rigidbody>();
			// The helpers skip FreezeAll shapes when choosing a target; here the constraints are
			// loosened to the plane so the blocker can be tweened away.
			if(rb.constraints == RigidbodyConstraints.FreezeAll)
			{
				rb.constraints = (RigidbodyConstraints.FreezePositionZ|RigidbodyConstraints.FreezeRotationX|RigidbodyConstraints.FreezeRotationY);
			}
			Vector3 newPos = findEmptySpot(shapeToMove);
			// Tweened over 1 s in real time, independent of Time.timeScale.
			iTween.MoveTo (shapeToMove, iTween.Hash("position", newPos, "time", 1.0f, "ignoretimescale", true));
		}
	}
	
	
	/// <summary>
	/// Same clearing as the torch version, but for every child of shape: each child's localPosition
	/// is added to the frame position and probed with the same ray, and each distinct blocking
	/// shape is then loosened and sent to its own random free spot.
	/// </summary>
	private void moveShapesThatShouldDuringMagnet(GameObject shape)
	{
		int layerMask = 1 << 14; // frame
		// bitwise OR
		layerMask |= 1 << 9; // nothing		
		// now invert so we ignore the layers we want to
		layerMask = ~layerMask;
		
		Vector3 positionFrame = manager.puzzGenerator.getPositionInFrame();
		
		int count = shape.transform.childCount;
		
		List<GameObject> shapesToMove = new List<GameObject>();
		
		for (int i = 0; i < count; i++)
		{
			GameObject shapeToMove = null;
			Vector3 position = positionFrame + shape.transform.GetChild (i).transform.localPosition;
			
			position.z = -5.0f;
			RaycastHit hit;
			Vector3 dir = new Vector3(0, 0, 1.0f);
			if (Physics.Raycast(position, dir, out hit, 6.0f, layerMask))
			{
				GameObject go = hit.collider.gameObject;
				if (go.tag == "tile")
				{			
					shapeToMove = go.transform.parent.gameObject;
					// Prevents moving one shape twice when several of its tiles block different
					// cells.
					if (!shapesToMove.Contains(shapeToMove))
					{
						shapesToMove.Add(shapeToMove);
					}				
				}
			}
		}
		
		foreach(GameObject shapeToMove in shapesToMove)
		{
			Rigidbody rb = shapeToMove.GetComponent<Rigidbody>();
			if(rb.constraints == RigidbodyConstraints.FreezeAll)
			{
				rb.constraints = (RigidbodyConstraints.FreezePositionZ|RigidbodyConstraints.FreezeRotationX|RigidbodyConstraints.FreezeRotationY);
			}
			Vector3 newPos = findEmptySpot(shapeToMove);
			iTween.MoveTo (shapeToMove, iTween.Hash("position", newPos, "time", 1.0f, "ignoretimescale", true));
		}
	}
	
	
	
	/// <summary>
	/// Picks a random on-screen point away from the central puzzle area for a displaced shape. The
	/// screen rectangle comes from viewport corners (0,0) and (1,1) at the near plane. Values
	/// inside a band around the origin are pushed outward, then clamped so the shape's bounds stay
	/// on screen.
	/// </summary>
	private Vector3 findEmptySpot(GameObject shapeToMove)
	{
		Vector3 pLeft = manager.mainCamera.ViewportToWorldPoint (new Vector3 (0, 0, manager.mainCamera.nearClipPlane));
		Vector3 pRight = manager.mainCamera.ViewportToWorldPoint (new Vector3 (1.0f, 1.0f, manager.mainCamera.nearClipPlane));
		
		float xmin = pLeft.x;
		float xmax = pRight.x;
		float ymin = pLeft.y;
		float ymax = pRight.y;
		
		RaycastHit hit;
		
		// Half the puzzle dimensions, used as the width of the band around x = 0 and y = 0 that
		// candidates are pushed out of.
		float xUnavailable=manager.puzzGenerator.size_x/2.0f;
		float yUnavailable=manager.puzzGenerator.size_y/2.0f;
		
		Collider shapeCollider = shapeToMove.GetComponent<Collider>();
		float shapeSize_x = shapeCollider.bounds.size.x;
		float shapeSize_y = shapeCollider.bounds.size.y;
		
		float randomX;
		float randomY;
		Vector3 newPos;
		int tries=0;
		do{
			randomX = Random.Range (xmin, xmax);
			randomY = Random.Range (ymin, ymax);
			
			// With size_x = 4, xUnavailable = 2: randomX = -1 lies in (-2.5, 0) and becomes -3;
			// randomX = 1 lies in [0, 1.5) and becomes 3; randomX = 1.8 is left as it is.
			if(randomX < 0 && randomX>-0.5f-xUnavailable)
			{
					randomX-=xUnavailable;
			}
			if(randomX >=0 && randomX <-0.5f+xUnavailable)
			{
					randomX+=xUnavailable;
			}
			// y uses the band without the 0.5 offset: with size_y = 4, randomY = 1.5 becomes 3.5
			// and -1 becomes -3.
			if(randomY < 0 && randomY>-yUnavailable)
			{
					randomY-=yUnavailable;
			}
			if(randomY >=0 && randomY <yUnavailable)
			{
					randomY+=yUnavailable;
			}
			
			// ensure it will be inside the screen
			if(randomX+(shapeSize_x/2.0f) > xmax)
				randomX=xmax-(shapeSize_x/2.0f);
			// If the shape is wider than the screen, this second clamp wins and its left edge sits
			// at xmin.
			if(randomX-(shapeSize_x/2.0f) < xmin)
				randomX=xmin+(shapeSize_x/2.0f);
			if(randomY+(shapeSize_y/2.0f) > ymax)
				randomY=ymax-(shapeSize_y/2.0f);
			if(randomY-(shapeSize_y/2.0f) < ymin)
				randomY=ymin+(shapeSize_y/2.0f);
			
			// Probed at z = -5 with a sphere cast 20 units along +z whose radius is the larger
			// shape dimension. The loop retries while something is hit, for at most 16 candidates,
			// and the last candidate is used even if it was blocked.
			newPos = new Vector3(randomX, randomY, -5.0f);
			tries++;
		}while (Physics.SphereCast(newPos, Mathf.Max(shapeSize_x,shapeSize_y), new Vector3 (0, 0, 1.0f), out hit, 20.0f) && tries<16);
		

		// z is set to 0 for the tween target instead of the -5 used for probing.
		return new Vector3(randomX, randomY, 0.0f);
	}
	
	
	private void destroyShape(GameObject shape)
	{
		manager.puzzGenerator.shapes.Remove(shape);
		Destroy(shape);
	}
	
	private void restoreShape(GameObject shape)
	{
		Rigidbody rb = shape.GetComponent<Rigidbody>();
		if(rb != null)
		{
			rb.isKinematic=false;
		}
	}
	
	
	
	/// <summary>
	/// Named as the iTween oncomplete callback in doSpaceship, which passes the ship as
	/// oncompleteparams; killSpaceship then destroys it 5 seconds later.
	/// </summary>
	private void destroyShip(GameObject ship)
	{
		StartCoroutine(killSpaceship(ship));
	}
	
	public IEnumerator killSpaceship(GameObject ship)
	{
		yield return new WaitForSeconds(5.0f);
				
		Destroy(ship);
	}
	
	/// <summary>
	/// Spaceship step: takes the first shape not FreezeAll, clears its target cells, and tweens it
	/// upright to the frame position. It returns the shape's PuzzleShapeMove disabled, so the
	/// caller can re-enable it after the tween.
	/// </summary>
	private PuzzleShapeMove placeShape()
	{
		GameObject shapeObj = null;
		int index = 0;
		Rigidbody shapeRigidbody = null;
		do
		{
			shapeObj = manager.puzzGenerator.shapes[index];
			shapeRigidbody = shapeObj.GetComponent<Rigidbody>();
			index++;
			if(index >= manager.puzzGenerator.shapes.Count)
				break;
		}while(shapeRigidbody != null && (shapeRigidbody.constraints == RigidbodyConstraints.FreezeAll));
		
		// The scan also stops at the end of the list, so this re-check tells a movable find from
		// running out with the last shape still frozen. A shape with no Rigidbody is accepted.
		if(shapeRigidbody != null && (shapeRigidbody.constraints == RigidbodyConstraints.FreezeAll))
		{
			return null;
		}
		
		// find all the shapes needed to be moved
		moveShapesThatShouldDuringMagnet(shapeObj);
	
		if (shapeRigidbody != null)
		{
			shapeRigidbody.isKinematic=true;
		}
		PuzzleShapeMove shapeMove = shapeObj.GetComponent<PuzzleShapeMove>();
		if(shapeMove != null)
		{
			shapeMove.enabled=false;
		}
		
		// don't bump into anything
		Physics.IgnoreLayerCollision(12, 12, true);
		
		// fx during
		foreach(Transform child in shapeObj.transform)
		{
			GameObject hitWhite = (GameObject)GameObject.Instantiate(smallHitWhiteCPrefab);
			hitWhite.transform.parent=child;
			hitWhite.transform.localPosition=Vector3.zero;
			hitWhite.transform.localScale=3.0f * Vector3.one;
		}
		
		// fix rotation
		shapeObj.transform.RotateAround(shapeObj.GetComponent<Collider>().bounds.center,transform.forward,-shapeObj.transform.eulerAngles.z);
		
		// The tween lasts 0.33 s, just under the 0.36 s doSpaceship waits before re-enabling the
		// returned component and calling putInPosition.
		iTween.MoveTo (shapeObj, iTween.Hash ("position", manager.puzzGenerator.getPositionInFrame(), "time", 0.33f, "easetype", iTween.EaseType.easeOutQuad, "ignoretimescale", true));		
		shapeRigidbody.isKinematic=false;
		
		
		Physics.IgnoreLayerCollision(12, 12,  false);
		
		return shapeMove;
	}
	
	/// <summary>
	/// Flies a ship from off-screen left to the centre over 1 s, then sends it away right. While it
	/// leaves, placeShape runs three times, 0.36 s apart. The spaceship count is spent even when
	/// every placeShape call returns null.
	/// </summary>
	public IEnumerator doSpaceship()
	{
		SoundManager.PauseMusic();
		
		// Viewport x of -0.25 and 1.25 lie a quarter screen beyond each edge, so the ship enters
		// from outside the view.
		Vector3 pLeft = manager.mainCamera.ViewportToWorldPoint (new Vector3 (-0.25f, 0, manager.mainCamera.nearClipPlane));
		Vector3 pRight = manager.mainCamera.ViewportToWorldPoint (new Vector3 (1.25f, 0, manager.mainCamera.nearClipPlane));
	
		
		float xmin = pLeft.x;
		float xmax = pRight.x;

		SoundManager.PlaySoundFX(manager.flyingAway, 1.0f);
		
		// instantiate ship
		GameObject ship = (GameObject)GameObject.Instantiate(manager.spaceshipPrefab);
		ship.transform.position=new Vector3(xmin, 1.0f, -5.0f);
		ship.transform.localEulerAngles=new Vector3(0, -90.0f, 0);
		ship.transform.localScale=new Vector3(4.0f, 4.0f, 4.0f);
		
		// give it some white smoke
		GameObject smoke = (GameObject)GameObject.Instantiate(manager.whiteSmokePrefab);
		smoke.transform.parent=ship.transform;
		smoke.transform.localPosition=new Vector3(0,0,0.4f);
		smoke.transform.localEulerAngles=new Vector3(0,0,0);
		
		iTween.MoveTo (ship, iTween.Hash ("position", new Vector3 (0, 0, -5.0f), "easetype", iTween.EaseType.easeOutQuad, "time", 1.0f, "ignoretimescale", true));
		
		yield return new WaitForSeconds(1.0f);
		
		// SEND SHIP AWAY
		SoundManager.PlaySoundFX(manager.magnetUsed, 1.0f);
		// Exit target 4 × xmax is far past the right edge; on completion iTween calls destroyShip
		// with the ship.
		iTween.MoveTo (ship, iTween.Hash ("position", new Vector3 (4.0f*xmax, 0, -5.0f), "time", 1.0f, "ignoretimescale", true, "easetype", iTween.EaseType.easeInQuad, "oncomplete", "destroyShip", "oncompletetarget", this.gameObject, "oncompleteparams", ship));
		
		// PLACE PUZZLE
		PuzzleShapeMove shapemov=null;
		shapemov = placeShape();
		
		float delayPlaceShape=0.36f;
		yield return new WaitForSeconds(delayPlaceShape);
		if(shapemov != null)
		{
			shapemov.enabled=true;
			shapemov.putInPosition();
		}
		
		shapemov = placeShape();
		yield return new WaitForSeconds(delayPlaceShape);
		if(shapemov != null)
		{
			shapemov.enabled=true;
			shapemov.putInPosition();
		}
		
		shapemov = placeShape();
		yield return new WaitForSeconds(delayPlaceShape);
		if(shapemov != null)
		{
			shapemov.enabled=true;
			shapemov.putInPosition();
		}
		StateManager.Instance.availableSpaceship--;
		
		yield return new WaitForSeconds(0.5f);
		
		manager.processIAP();
		
		SoundManager.ResumeMusic();
		
		// no more help
		isHelping = false;
		
		// 20 moves lower calculateEnergy by 2.0, since energy subtracts movesDone / 10.
		StateManager.Instance.movesDone+=20.0f;
	}
	
	//MAGMA TORCH: all will freeze on point but they begin again for a little movement time when a puzzle ends in the right position e.g. just landing right at the right spot, using magma torch puts the puzzle back in action.
	public IEnumerator doPlasmaTorch()
	{
		// Moves one tile of the first unfrozen shape into a new one-tile shape and clears the
		// tile's target cell. The new shape is rotated upright and tweened over 1 s to the frame
		// position plus the tile's old local position, then handed to putInPosition. Both shapes
		// have isTwisting set while this runs.
		SoundManager.PauseMusic();
		
		GameObject shape = null;
		int index = 0;
		Rigidbody rb = null;
		do
		{
			shape = manager.puzzGenerator.shapes[index];
			rb = shape.GetComponent<Rigidbody>();
			index++;
			if(index >= manager.puzzGenerator.shapes.Count)
				break;
		}while(rb != null && (rb.constraints == RigidbodyConstraints.FreezeAll && shape.transform.childCount >= 0));

		// No movable shape: fail sound, music resumed, isHelping cleared, and no static is spent.
		if(rb != null && rb.constraints == RigidbodyConstraints.FreezeAll && shape.transform.childCount >= 0){
			bool hasRigidbody = rb != null;
			bool isFrozen = rb.constraints == RigidbodyConstraints.FreezeAll;
			Debug.LogError("doMagmaTorch: rigidbody != null is " + hasRigidbody + " & bFreezeAll="+isFrozen);
			
			SoundManager.PlaySoundFX(manager.rotateFail, 1.0f);
			SoundManager.ResumeMusic();
			isHelping = false;
			yield break;
		}	
		
		StateManager.Instance.availableStatics--;
		
		PuzzleShapeMove pSMove = (PuzzleShapeMove)shape.GetComponent(typeof(PuzzleShapeMove));
		pSMove.isTwisting=true;
		
		GameObject child = null;
		// Scans children from the last one downward for one tagged tile; its local position is the
		// cell it must return to.
		int childIndex = shape.transform.childCount - 1;
		do
		{
			child = shape.transform.GetChild(childIndex).gameObject;
			childIndex--;
		}while(child.tag != "tile" && childIndex > 0);
		
		// remember where we were
		Vector3 initPos = child.transform.localPosition;
		
		GameObject newShape = createShape();
		// The new shape's mover is wired to this manager and the frame now, but init is called
		// only after the tile is attached and the colliders are rebuilt.
		PuzzleShapeMove shapeMove = (PuzzleShapeMove) newShape.AddComponent(typeof(PuzzleShapeMove));
		shapeMove.PuzManager=gameObject;
		shapeMove.frame = manager.puzzGenerator.frame.transform;
		
		shapeMove.isTwisting=true;
		
		// Reparenting keeps the tile's world pose; zeroing its local position and rotation below
		// puts it at the new shape's origin, which the tween later carries to the target.
		child.transform.parent = newShape.transform;
		newShape.transform.position = child.transform.parent.position;
		
		newShape.transform.rotation = child.transform.parent.rotation;
		
		child.transform.localPosition = Vector3.zero;
		child.transform.localRotation=Quaternion.Euler(0,0,0);

		// Listed so later scans see it; createShape named it from Count + 1 before this add.
		manager.puzzGenerator.shapes.Add(newShape);
		
		fixCollider(newShape);
		
		// A source shape left with no children is removed from the list and destroyed; otherwise
		// its collider is rebuilt around the tiles it keeps.
		if(shape.transform.childCount == 0 )
		{
			manager.puzzGenerator.shapes.Remove(shape);
			Destroy(shape);
		}else{
			fixCollider(shape);
		}
		
		PuzzleShapeEffects shapeEffect = newShape.AddComponent<PuzzleShapeEffects>();
		shapeEffect.PuzManager = this.gameObject;
		shapeEffect.init();
		shapeMove.init();
		
		GameObject thunderbolt = (GameObject)GameObject.Instantiate(thunderboltPrefab);
		thunderbolt.transform.parent=child.transform;
		thunderbolt.transform.localPosition=Vector3.zero;
		
		// Unity's Destroy is deferred, so waiting a physics step lets the collider swaps above
		// take effect before the raycast for blockers.
		yield return new WaitForFixedUpdate();
		
		// move shapes that shoud
		moveShapesThatShouldDuringMagmaTorch(newShape, initPos);
		
		PuzzleTile pTile = child.GetComponent<PuzzleTile>();
		if(pTile != null)
		{
			UILabel guiText = pTile.guitext;
			if(guiText != null)
			{
				guiText.color = Color.white;
			}
		}
		
		// do not bump into anything
		Physics.IgnoreLayerCollision(12, 12,  true);
		
		Collider newShapeCollider= newShape.GetComponent<Collider>();
		// Rotating by minus the shape's z angle around the collider centre turns the tile upright
		// before the tween.
		child.transform.RotateAround(newShapeCollider.bounds.center,transform.forward,-newShape.transform.eulerAngles.z);
		
		iTween.MoveTo (newShape, iTween.Hash ("position", (manager.puzzGenerator.getPositionInFrame()+initPos), "time", 1.0f, "easetype", iTween.EaseType.easeOutQuad, "ignoretimescale", true));
		Rigidbody newRigidbody = shapeMove.GetComponent<Rigidbody>();
		// Kinematic while iTween drives it; cleared after the 1 s wait, just before putInPosition.
		newRigidbody.isKinematic=true;
		
		SoundManager.PlaySoundFX(manager.staticUsed, 1.0f);
		
		yield return new WaitForSeconds(1.0f);
		
		newRigidbody.isKinematic=false;
		shapeMove.isTwisting=false;
		
		shapeMove.putInPosition();
		
		Physics.IgnoreLayerCollision(12, 12,  false);
		
		pSMove.isTwisting=false;
		
		manager.processIAP();
		
		SoundManager.ResumeMusic();
				
		// no more help
		isHelping = false;
		
		// The torch costs 3 moves, which is 0.3 energy.
		StateManager.Instance.movesDone+=3.0f;
	}	
	
	/// <summary>
	/// Bare container for a split tile: layer 9, kinematic Rigidbody without gravity, held in the
	/// XY plane with Z rotation free. It is named from the next count, e.g. "8" when 7 shapes
	/// exist.
	/// </summary>
	private GameObject createShape()
	{
		GameObject shape = new GameObject(""+(manager.puzzGenerator.shapes.Count+1));
		shape.layer=9; // noting
		
		shape.AddComponent<Rigidbody>();
		shape.GetComponent<Rigidbody>().isKinematic = true;
		shape.GetComponent<Rigidbody>().useGravity = false;
		shape.GetComponent<Rigidbody>().constraints = (RigidbodyConstraints.FreezePositionZ|RigidbodyConstraints.FreezeRotationX|RigidbodyConstraints.FreezeRotationY);
		shape.GetComponent<Rigidbody>().angularDrag = 0.2f;
		shape.GetComponent<Rigidbody>().drag = 0.3f;
		
		return shape;
	}
	
	protected void fixTextureUV(Material m)
	{
		m.mainTextureOffset = Vector2.zero;
		m.mainTextureScale = Vector2.one;
	}
	
	/// <summary>
	/// Replaces the shape's collider with a trigger BoxCollider spanning its children's renderer
	/// bounds. Rotation is zeroed while measuring so the world bounds line up with the shape's
	/// axes, then restored. The box is only 0.05 deep in z.
	/// </summary>
	private void fixCollider(GameObject shape)
	{
		// fix collider
		if(shape.GetComponent<Collider>() != null)
		{
			Destroy(shape.GetComponent<Collider>());
		}

		BoxCollider box = shape.AddComponent<BoxCollider>();
		box.isTrigger = true;
		
		// get colliders sizes so we can create shape collider
		bool hasBounds = false;
		Bounds bigBound = new Bounds (Vector3.zero, Vector3.zero);
		
		// fix rotation so bounds are nice!
		Quaternion oldRot = shape.transform.rotation;
		shape.transform.rotation=Quaternion.Euler(0f, 0f, 0f);
		
		// main goal is to get value of bigBound with a good value
		for (int i = 0; i < shape.transform.childCount; i++) {
			Renderer mr = shape.transform.GetChild(i).GetComponent<Renderer>();
			if (mr != null){
				if (hasBounds){
					bigBound.Encapsulate(mr.bounds);
				}else{
					bigBound = mr.bounds;
					hasBounds = true;
				}
			}
		}
		
		// Renderer bounds are world-space; subtracting the shape position gives a local centre
		// while rotation is identity.
		box.center = bigBound.center-shape.transform.position;
		box.size = new Vector3(bigBound.size.x, bigBound.size.y, 0.05f);
		
		// fix back rotation
		shape.transform.rotation=oldRot;
	}
	
	/// <summary>
	/// In-game labels are updated and shown only for counts above zero, so a zero count leaves them
	/// as they were. Pause labels always show the number, and the buy prompt is re-evaluated last.
	/// </summary>
	public void helpingReset()
	{
		init();
		
		if(StateManager.Instance.availableMagnets > 0)
		{
			labelMagnets.text = string.Empty + StateManager.Instance.availableMagnets;
			labelMagnets.transform.parent.gameObject.SetActive(true);
		}
		
		if(StateManager.Instance.availableStatics > 0)
		{
			labelStatics.text = string.Empty + StateManager.Instance.availableStatics;
			labelStatics.transform.parent.gameObject.SetActive(true);
		}
		
		if(StateManager.Instance.availableSpaceship > 0)
		{
			labelSpaceship.text = string.Empty + StateManager.Instance.availableSpaceship;
			labelSpaceship.transform.parent.gameObject.SetActive(true);
		}
		
		labelPauseMagnets.text = string.Empty + StateManager.Instance.availableMagnets;
		labelPauseStatics.text = string.Empty + StateManager.Instance.availableStatics;
		labelPauseSpaceship.text = string.Empty + StateManager.Instance.availableSpaceship;
		
		decideIfShowInGameBuyPowerUps();
		
	}
	
	/// <summary>
	/// Takes the first unfrozen shape, spends a magnet and waits a physics step. It then clears
	/// shapes covering its target cells, rotates it upright and tweens it over 1 s to the frame
	/// position, then re-enables its mover and calls putInPosition. It costs 10 moves, which is 1.0
	/// energy.
	/// </summary>
	public IEnumerator doMagnet()
	{
		SoundManager.PauseMusic();
		
		// find out if there is anything at all to modify
		GameObject shape = null;
		int index = 0;
		Rigidbody rb = null;
		do
		{
			shape = manager.puzzGenerator.shapes[index];
			rb = shape.GetComponent<Rigidbody>();
			index++;
			if(index >= manager.puzzGenerator.shapes.Count)
				break;
		}while(rb != null && rb.constraints == RigidbodyConstraints.FreezeAll);
		
		// No movable shape: fail sound, music resumed, isHelping cleared, and no magnet is spent.
		if(rb != null && rb.constraints == RigidbodyConstraints.FreezeAll)
		{
			SoundManager.PlaySoundFX(manager.rotateFail, 1.0f);
			SoundManager.ResumeMusic();
			isHelping = false;
			yield break;
		}

		// reduce items if we can...
		StateManager.Instance.availableMagnets--;
		
		// this is done so we can move shapes before it's scaled, etc..
		yield return new WaitForFixedUpdate();
		
		// find all the shapes needed to be moved
		moveShapesThatShouldDuringMagnet(shape);
		
		if (rb != null)
		{
			rb.isKinematic=true;
		}
		
		PuzzleShapeMove shapemov = shape.GetComponent<PuzzleShapeMove>();
		if(shapemov != null)
		{
			shapemov.enabled=false;
		}
		
		// don't bump into anything
		Physics.IgnoreLayerCollision(12, 12,  true);
		
		// fx during
		foreach(Transform child in shape.transform)
		{
			GameObject hitWhite = (GameObject)GameObject.Instantiate(smallHitWhiteCPrefab);
			hitWhite.transform.parent=child;
			hitWhite.transform.localPosition=Vector3.zero;
			hitWhite.transform.localScale=3.0f * Vector3.one;
		}
		
		// fix rotation
		Collider shapeCollider = shape.GetComponent<Collider>();
		// Undoes the shape's z rotation about its collider centre so it arrives unrotated.
		shape.transform.RotateAround(shapeCollider.bounds.center,transform.forward,-shape.transform.eulerAngles.z);
		
		iTween.MoveTo (shape, iTween.Hash ("position", manager.puzzGenerator.getPositionInFrame(), "time", 1.0f, "easetype", iTween.EaseType.easeOutQuad, "ignoretimescale", true));
		SoundManager.PlaySoundFX(manager.magnetUsed, 1.0f);
		
		// wait until shape is near enought the destination...
		yield return new WaitForSeconds (1.0f);		
		// Released after the 1 s wait that matches the tween length.
		rb.isKinematic=false;
		if(shapemov != null)
		{
			shapemov.enabled = true;
			shapemov.putInPosition();
		}
		
		Physics.IgnoreLayerCollision(12, 12, false);
		
		manager.processIAP();
		
		SoundManager.ResumeMusic();
		
		// no more help
		isHelping = false;

		StateManager.Instance.movesDone+=10.0f;
	}
	
}
