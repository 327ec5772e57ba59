// Stand-in for LeanTween (LTBezierPath): a path of cubic Bezier segments that move tweens follow. The
// points come in fours: start, start control, end control, end; a longer array chains more segments.
using UnityEngine;

public class LTBezierPath
{
    private Vector3[] pts = new Vector3[0];

    public void setPoints(Vector3[] pts)
    {
        // The caller refills and reuses its array for the next path, so the points are copied.
        this.pts = (Vector3[])pts.Clone();
    }

    /// <summary>
    /// The point at ratio (0 = start, 1 = end) along the path; each segment takes an equal share.
    /// </summary>
    internal Vector3 point(float ratio)
    {
        int segments = pts.Length / 4;
        if (segments == 0)
        {
            return pts.Length > 0 ? pts[0] : Vector3.zero;
        }
        float scaled = Mathf.Clamp01(ratio) * segments;
        int segment = Mathf.Min((int)scaled, segments - 1);
        float t = scaled - segment;
        float u = 1f - t;
        Vector3 p0 = pts[segment * 4];
        Vector3 c0 = pts[segment * 4 + 1];
        Vector3 c1 = pts[segment * 4 + 2];
        Vector3 p1 = pts[segment * 4 + 3];
        return p0 * (u * u * u) + c0 * (3f * u * u * t) + c1 * (3f * u * t * t) + p1 * (t * t * t);
    }
}
