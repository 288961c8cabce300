/*
 * Adds rotation, feedback and light effects to a puzzle piece that has a Collider and Rigidbody.
 * Call init first: until it finds the manager, the per-step easing does nothing, and the sound
 * calls read fields from the manager. smoothRotateAround only sets a target, and FixedUpdate then
 * eases the piece toward it a little each physics step. The shake, light and bounce methods start
 * iTween animations, and each light is destroyed by a completion callback on this object.
 */
using UnityEngine;
using System;

public class PuzzleShapeEffects : MonoBehaviour {

	public GameObject PuzManager;

	private PuzzleShapeMove shapeMove;
	private PuzzleManager puzzleManager;

	private float smoothRotateAngle;
	private float previousSmoothAngle;

	private float smoothRotateParam;

	private float previousTweenAngle;

	Material[] materials;
	Color color;

	/// <summary>
	/// Both references are set only when PuzManager is assigned; otherwise shapeMove stays null and
	/// FixedUpdate returns early.
	/// </summary>
	public void init () {
		if (PuzManager != null){
			puzzleManager = PuzManager.GetComponent<PuzzleManager>();
			shapeMove = GetComponent<PuzzleShapeMove>();
		}
	}

	void FixedUpdate () {
		
		// Skips easing while the piece is twisting, and the eased rotation resumes once twisting
		// ends.
		if (shapeMove == null || shapeMove.isTwisting) return;

		// The parameter is exactly zero only right after smoothRotateAround, so the ease restarts
		// from 0 degrees.
		if (smoothRotateParam == 0){
			previousSmoothAngle = 0;
			previousTweenAngle = 0;
		}
		if (smoothRotateParam < 1){
			// Each step adds 10 × deltaTime; at a 0.02 s fixed step that is 0.2, so the ease takes
			// about five steps.
			smoothRotateParam += (10 * Time.deltaTime);
			
			float val = Mathf.Lerp(previousSmoothAngle, smoothRotateAngle, smoothRotateParam);
			// Rotating by the change since the last step makes the total turn equal val; Lerp
			// clamps at 1, so the last step lands exactly on smoothRotateAngle.
			this.transform.RotateAround(GetComponent<Collider>().bounds.center, this.transform.forward, (val - previousTweenAngle));

			previousTweenAngle = val;
			
		} else {

			// This holds only on the first step after the ease ends, so velocities are cleared
			// once and the physics does not carry the turn on.
			if (previousSmoothAngle != smoothRotateAngle && !GetComponent<Rigidbody>().isKinematic)
			{
				GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
				GetComponent<Rigidbody>().velocity = Vector3.zero;
			}

			previousSmoothAngle = smoothRotateAngle;
		}
	}


	// called when rotate piece, set angle and directly update rotation
	public void rotateAround(float angle)
	{

		// first part of the rotation - angle
		transform.RotateAround(GetComponent<Collider>().bounds.center, this.transform.forward, angle);

		// second part of the rotation- to be sure that the angle of rotaion is precise
		float angleToRotate = Mathf.Round(this.transform.eulerAngles.z / 90) * 90 - this.transform.eulerAngles.z;
		transform.RotateAround(GetComponent<Collider>().bounds.center, this.transform.forward, angleToRotate);

		if (!GetComponent<Rigidbody>().isKinematic){
			GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
			GetComponent<Rigidbody>().velocity = Vector3.zero;
		}
		
	}


	// called when rotate piece, set angle and smooth rotation
	public void smoothRotateAround(float angle){

		SoundManager.PlaySoundFX(puzzleManager.rotateDone, 0.3f);

		smoothRotateParam = 0;
		// The target is a delta that lands on a multiple of 90: for z 80 and angle 90,
		// round(170/90) × 90 − 80 = 100.
		smoothRotateAngle = Mathf.Round((this.transform.eulerAngles.z + angle) / 90) * 90 - this.transform.eulerAngles.z;
		
	}


	// called when pieces do not merge
	public void shakeWorldFail()
	{

		SoundManager.PlaySoundFX(puzzleManager.fail, 1.0f);

		if (Camera.main != null){
			iTween.ShakePosition(Camera.main.gameObject, 
				iTween.Hash("x", UnityEngine.Random.Range(-0.6f, 0.6f), "y", UnityEngine.Random.Range(-0.75f, 0.75f), "time", 0.2f));
		}

	}

	// called when pieces merge
	public void shakeWorldSuccess () {
		
		// Only skin values 1, 2 and 3 pick a punch effect, and any other value skips it.
		if (StateManager.Instance.skin == 2){
			iTween.PunchScale(this.gameObject, 
			                  iTween.Hash("x", UnityEngine.Random.Range(-0.4f, 0.4f), "y", UnityEngine.Random.Range(-0.4f, 0.4f), "time", 1.0f));
		}
		
		if (StateManager.Instance.skin == 1){
			iTween.PunchRotation(this.gameObject, 
			                     iTween.Hash("amount", new Vector3(0, 0, UnityEngine.Random.Range(-20f, 20f)), "time", 0.6f));
		}
		
		if (StateManager.Instance.skin == 3){
			iTween.PunchPosition(this.gameObject, 
			                     iTween.Hash("x", UnityEngine.Random.Range(-5f, 5f), "y", UnityEngine.Random.Range(-5f, 5f), "time", 0.6f));
		}

		int index = 0;

		// Each child gets a hit effect, but a light only if it has a collider; a childless piece
		// gets one light and no hit effect.
		if (this.gameObject.transform.childCount > 0){

			foreach (Transform child in this.gameObject.transform){

				Collider shapeCollider = child.GetComponent<Collider>();
				if (shapeCollider != null){
					Bounds bounds = shapeCollider.bounds;
					createLight(bounds.center + new Vector3(0, 0, -1f));
				}


				GameObject hitPrefab;
				// Cycles the three prefabs by child order: purple, green, blue, purple, and so on.
				if (index % 3 == 0)
					hitPrefab = puzzleManager.powerups.largeHitPurpleBPrefab;
				else if (index % 3 == 1)
					hitPrefab = puzzleManager.powerups.largeHitGreenBPrefab;
				else
					hitPrefab = puzzleManager.powerups.largeHitBlueBPrefab;

				index++;
				GameObject go = (GameObject) Instantiate(hitPrefab);
				go.transform.parent = child;
				go.transform.localPosition = Vector3.zero;
				go.transform.localScale = 3*Vector3.one;

			}

		} else {

			Collider shapeCollider = this.gameObject.GetComponent<Collider>();
			if (shapeCollider != null) {
				createLight(shapeCollider.bounds.center + new Vector3(0, 0, -1f));
			}

		}

		SoundManager.PlaySoundFX(puzzleManager.done, 0.7f);
		SoundManager.PlaySoundFX(puzzleManager.crackSparks, 0.7f);

	}

	public void createLight(GameObject parent, Vector3 position, float intensity, Color initColor, Color endColor)
	{
		GameObject lightGameObject = createLight(position, intensity, initColor, endColor);
		// Parenting makes the light go with the parent if the parent is destroyed first, which is
		// why destroyLight checks for null.
		lightGameObject.transform.parent = parent.transform;
	}

	public GameObject createLight(Vector3 position)
	{
		// Defaults: intensity 6, fading from black to white and back to black.
		return createLight(position, 6f, Color.black, Color.white);
	}

	public GameObject createLight(Vector3 position, float intensity, Color initColor, Color endColor)
	{
		GameObject lightGameObject = new GameObject("The Light");
		lightGameObject.AddComponent<Light>(); 
		
		lightGameObject.GetComponent<Light>().type = LightType.Point;
		lightGameObject.GetComponent<Light>().color = Color.black;
		lightGameObject.GetComponent<Light>().range = 1.3f;
		lightGameObject.GetComponent<Light>().intensity = intensity;
		lightGameObject.transform.position = position;
		lightGameObject.layer = 13;

		// The light tweens to endColor over 0.4 s, then after a 0.4 s delay back to initColor, so
		// it lasts 0.8 s before destroyLight runs on this object.
		iTween.ColorTo(lightGameObject, iTween.Hash("color", endColor, "time",0.4f, "easetype", iTween.EaseType.easeOutCubic));
		iTween.ColorTo(lightGameObject, iTween.Hash("color", initColor, "delay", 0.4f, "time", 0.4f, "easetype", iTween.EaseType.easeInCubic, 
		                                   							 "oncomplete", "destroyLight", "oncompletetarget", this.gameObject, "oncompleteparams", lightGameObject));

		return lightGameObject;
	}

	public void destroyLight(GameObject lightGameObject)
	{
		if (lightGameObject != null)
			Destroy(lightGameObject);
	}


	public void bounce (Vector3 initPos) {
		// Returns the piece to initPos over 0.4 s with ease-out.
		iTween.MoveTo(this.gameObject, iTween.Hash("x", initPos.x, "y", initPos.y, "z", initPos.z, "easeType", "easeOutCubic", "time", 0.4f));
	}
}
