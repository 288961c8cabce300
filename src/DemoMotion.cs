using UnityEngine;

/// <summary>
/// Start-screen demo motion: the object it sits on turns slowly about a mostly vertical axis.
/// PuzzleGenerateIntro calls newPuzzle each time the demo board is cleared, and the spin eases
/// toward a new axis and speed.
/// </summary>
public class DemoMotion : MonoBehaviour {

	private Vector3 rotationVector;
	private Vector3 idealRot;
	private float smoothRotation = 0f;
	private float idealSmoothRot = 0f;

	void Start () {
		newPuzzle ();
	}

	void Update () {
		transform.Rotate (rotationVector * smoothRotation * Time.deltaTime);
		rotationVector = Vector3.Lerp (rotationVector, idealRot, Time.deltaTime);
		smoothRotation = Mathf.Lerp (smoothRotation, idealSmoothRot, Time.deltaTime);
	}

	/// <summary>
	/// Picks a new spin: the axis is mostly Y with a small X/Z tilt, at 2 to 6 degrees per second.
	/// </summary>
	public void newPuzzle () {
		idealRot = new Vector3 (Random.Range (-0.1f, 0.1f), Random.Range (0.9f, 1.1f), Random.Range (-0.1f, 0.1f)).normalized;
		idealSmoothRot = Random.Range (2f, 6f);
	}
}
