/*
 * Holds a whole-number tile coordinate whose arithmetic, equality and hashing all compare x and y,
 * so it works as a dictionary key, and converts to Unity vectors implicitly but back from Vector2
 * only explicitly, with rounding.
 */
using System;
using UnityEngine;

/// <summary>
/// A tile coordinate on the town map. A value type: equal coordinates are equal keys.
/// </summary>
[Serializable]
public struct IntVector2 : IEquatable<IntVector2>
{
    public int x;
    public int y;

    public IntVector2(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    /// <summary>
    /// Float coordinates are rounded to the nearest whole tile.
    /// </summary>
    public IntVector2(float x, float y)
    {
        this.x = Mathf.RoundToInt(x);
        this.y = Mathf.RoundToInt(y);
    }

    public float magnitude
    {
        get { return Mathf.Sqrt(sqrMagnitude); }
    }

    public int sqrMagnitude
    {
        // Integer square length; for (3, 4) this is 9 + 16 = 25, and magnitude then gives 5.
        get { return x * x + y * y; }
    }

    public static IntVector2 operator +(IntVector2 a, IntVector2 b)
    {
        return new IntVector2(a.x + b.x, a.y + b.y);
    }

    public static IntVector2 operator -(IntVector2 a, IntVector2 b)
    {
        return new IntVector2(a.x - b.x, a.y - b.y);
    }

    public static bool operator ==(IntVector2 a, IntVector2 b)
    {
        return a.x == b.x && a.y == b.y;
    }

    public static bool operator !=(IntVector2 a, IntVector2 b)
    {
        return !(a == b);
    }

    public static implicit operator Vector2(IntVector2 v)
    {
        return new Vector2(v.x, v.y);
    }

    public static implicit operator Vector3(IntVector2 v)
    {
        return new Vector3(v.x, v.y, 0f);
    }

    /// <summary>
    /// Explicit because it goes through the rounding constructor and drops fractions: (1.6, -0.4)
    /// becomes (2, 0).
    /// </summary>
    public static explicit operator IntVector2(Vector2 v)
    {
        return new IntVector2(v.x, v.y);
    }

    public bool Equals(IntVector2 other)
    {
        return x == other.x && y == other.y;
    }

    public override bool Equals(object obj)
    {
        return obj is IntVector2 && Equals((IntVector2)obj);
    }

    public override int GetHashCode()
    {
        // Mixes both fields so that equal coordinates hash alike, as Equals requires; the products
        // wrap on overflow in the default unchecked context.
        return (x * 73856093) ^ (y * 19349663);
    }

    public override string ToString()
    {
        return "(" + x + ", " + y + ")";
    }
}
