// Stand-in for the SplineBend asset-store spline deformer: the spline's markers are the child objects of its GameObject; no mesh is bent.
using System.Collections.Generic;
using UnityEngine;

/// <summary>A point of the spline (a child object of the SplineBend).</summary>
public class SplineBendMarker : MonoBehaviour { }

public class SplineBend : MonoBehaviour
{
    public SplineBendMarker[] markers = new SplineBendMarker[0];

    /// <summary>The curve through the markers as last computed by UpdateNow (Catmull-Rom, a few points a span).</summary>
    Vector3[] path = new Vector3[0];

    void Awake() { RefreshMarkers(); }

    /// <summary>Adds a marker at pos (a new child), placed after marker prewNum in the markers array.</summary>
    public SplineBendMarker AddMarker(int prewNum, Vector3 pos)
    {
        GameObject go = new GameObject("Marker");
        go.transform.parent = transform;
        go.transform.position = pos;
        SplineBendMarker marker = go.AddComponent<SplineBendMarker>();
        List<SplineBendMarker> list = new List<SplineBendMarker>(markers);
        int at = prewNum + 1;
        list.Insert(at < 0 ? 0 : (at > list.Count ? list.Count : at), marker);
        markers = list.ToArray();
        return marker;
    }

    /// <summary>Re-reads the markers from the children, in child order (a child without a marker gets one).</summary>
    public void RefreshMarkers()
    {
        List<SplineBendMarker> list = new List<SplineBendMarker>();
        for (int i = 0; i < transform.childCount; i++)
        {
            GameObject child = transform.GetChild(i).gameObject;
            SplineBendMarker m = child.GetComponent<SplineBendMarker>();
            list.Add(m != null ? m : child.AddComponent<SplineBendMarker>());
        }
        markers = list.ToArray();
    }

    /// <summary>Recomputes the curve through the live markers.</summary>
    public void UpdateNow()
    {
        List<Vector3> pts = new List<Vector3>();
        foreach (SplineBendMarker m in markers)
            if (m != null) pts.Add(m.transform.position);
        List<Vector3> curve = new List<Vector3>();
        for (int i = 0; i + 1 < pts.Count; i++)
        {
            Vector3 p0 = pts[i > 0 ? i - 1 : i], p1 = pts[i], p2 = pts[i + 1], p3 = pts[i + 2 < pts.Count ? i + 2 : i + 1];
            for (int s = 0; s < 8; s++)
            {
                float t = s / 8f, t2 = t * t, t3 = t2 * t;
                curve.Add(0.5f * (2f * p1 + (-1f * p0 + p2) * t + (2f * p0 - 5f * p1 + 4f * p2 - 1f * p3) * t2 + (-1f * p0 + 3f * p1 - 3f * p2 + p3) * t3));
            }
        }
        if (pts.Count > 0) curve.Add(pts[pts.Count - 1]);
        path = curve.ToArray();
    }
}
