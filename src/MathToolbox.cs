using UnityEngine;

public static class MathToolbox
{
    private const float defaultEpsilon = 0.0001f;

    public static bool Approx(float a, float b)
    {
        return Approx(a, b, defaultEpsilon);
    }

    public static bool Approx(float a, float b, float epsilon)
    {
        return Mathf.Abs(a - b) <= epsilon;
    }

    /// <summary>
    /// True when the two points are no further apart than epsilon.
    /// </summary>
    public static bool Approx(Vector3 a, Vector3 b, float epsilon)
    {
        return (a - b).sqrMagnitude <= epsilon * epsilon;
    }

    /// <summary>
    /// The unit vector at the angle, in degrees anticlockwise from the positive x axis.
    /// </summary>
    public static Vector2 AngleToVector2D(float angle)
    {
        float radians = angle * Mathf.Deg2Rad;
        return new Vector2(Mathf.Cos(radians), Mathf.Sin(radians));
    }

    /// <summary>
    /// Where a ray from origin, which lies inside the rectangle min..max, leaves the rectangle.
    /// </summary>
    public static Vector2 GetIntersectionForRayInRectangle(Vector3 origin, Vector2 direction, Vector2 min, Vector2 max)
    {
        float tx = float.PositiveInfinity;
        float ty = float.PositiveInfinity;

        if (direction.x > 0f)
        {
            tx = (max.x - origin.x) / direction.x;
        }
        else if (direction.x < 0f)
        {
            tx = (min.x - origin.x) / direction.x;
        }

        if (direction.y > 0f)
        {
            ty = (max.y - origin.y) / direction.y;
        }
        else if (direction.y < 0f)
        {
            ty = (min.y - origin.y) / direction.y;
        }

        float t = Mathf.Min(tx, ty);
        if (float.IsInfinity(t))
        {
            return new Vector2(origin.x, origin.y);
        }

        return new Vector2(origin.x + direction.x * t, origin.y + direction.y * t);
    }
}
