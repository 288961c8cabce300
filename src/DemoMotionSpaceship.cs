using UnityEngine;

/// <summary>
/// Added by ManagerEffects.addSpaceship to a launched ship: the ship hovers on a small ellipse
/// (radii 0.15 and 0.1, about 4 s a lap). Only the change of the offset is added each frame, so
/// the ship's own moves (iTween) still carry it.
/// </summary>
public class DemoMotionSpaceship : MonoBehaviour {

	private float _angle = 0.0f;
	private Vector3 offset = Vector3.zero;

	void Update () {
		_angle += Time.deltaTime * 1.5f;
		if (_angle > 2.0f * Mathf.PI)
			_angle -= 2.0f * Mathf.PI;

		Vector3 newOffset = new Vector3 (0.15f * Mathf.Cos (_angle) - 0.15f, 0.1f * Mathf.Sin (_angle), 0.0f);
		transform.position += newOffset - offset;
		offset = newOffset;
	}
}
