// Stand-in for FingerGestures Toolbox TBPan: pans its object (the camera) in the x/y plane on drag, kept inside moveArea, and flies it to a point.
using UnityEngine;

public class TBPan : MonoBehaviour
{
    public Collider moveArea;       // x and y are kept inside its bounds
    public float sensitivity = 1f;  // 1: the scene follows the finger
    public float smoothSpeed = 10f; // how fast the position closes on its goal (per second)

    Vector3 goal;

    void Awake() { goal = transform.position; }

    void OnEnable() { goal = transform.position; }

    /// <summary>Moves there smoothly over the next frames (x/y clamped to moveArea).</summary>
    public void FlyTo(Vector3 targetPosition) { goal = Clamp(targetPosition); }

    void OnDrag(DragGesture gesture)
    {
        if (!enabled || gesture.Phase != ContinuousGesturePhase.Updated) return;
        Vector2 d = gesture.DeltaMove * (sensitivity * WorldPerPixel());
        goal = Clamp(new Vector3(goal.x - d.x, goal.y - d.y, goal.z));
    }

    void Update()
    {
        goal = Clamp(goal);
        float t = smoothSpeed * Time.deltaTime;
        transform.position = Vector3.Lerp(transform.position, goal, t > 1f ? 1f : t);
    }

    // World units one screen pixel covers on the z = 0 plane.
    float WorldPerPixel()
    {
        Camera cam = GetComponent<Camera>();
        if (cam == null) return 0.05f;
        if (cam.orthographic) return 2f * cam.orthographicSize / Screen.height;
        return 2f * Mathf.Abs(transform.position.z) * Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad) / Screen.height;
    }

    Vector3 Clamp(Vector3 p)
    {
        if (moveArea == null) return p;
        Bounds b = moveArea.bounds;
        Vector3 c = b.center, e = b.extents;
        p.x = System.Math.Min(System.Math.Max(p.x, c.x - e.x), c.x + e.x);
        p.y = System.Math.Min(System.Math.Max(p.y, c.y - e.y), c.y + e.y);
        return p;
    }
}
