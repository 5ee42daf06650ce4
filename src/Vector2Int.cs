/*
 * Integer grid cell with component-wise arithmetic and value equality, so it can key dictionaries
 * and hash sets; it widens implicitly to Unity's float vectors, while narrowing from Vector2 needs
 * an explicit cast.
 */
using System;
using UnityEngine;

/// <summary>
/// An integer cell of the base grid, usable as a dictionary key.
/// </summary>
[Serializable]
public struct Vector2Int : IEquatable<Vector2Int>
{
    public int x;
    public int y;

    public Vector2Int(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    public static Vector2Int operator +(Vector2Int a, Vector2Int b) { return new Vector2Int(a.x + b.x, a.y + b.y); }
    public static Vector2Int operator -(Vector2Int a, Vector2Int b) { return new Vector2Int(a.x - b.x, a.y - b.y); }
    public static Vector2Int operator -(Vector2Int a) { return new Vector2Int(-a.x, -a.y); }
    public static Vector2Int operator *(Vector2Int a, int d) { return new Vector2Int(a.x * d, a.y * d); }
    /// <summary>
    /// Compares both components, matching Equals and GetHashCode so dictionary lookups agree with
    /// ==.
    /// </summary>
    public static bool operator ==(Vector2Int a, Vector2Int b) { return a.x == b.x && a.y == b.y; }
    public static bool operator !=(Vector2Int a, Vector2Int b) { return !(a == b); }

    public static implicit operator Vector2(Vector2Int v) { return new Vector2(v.x, v.y); }
    /// <summary>
    /// The cell lies in the xy plane: z is always 0, so (2, 3) becomes (2, 3, 0).
    /// </summary>
    public static implicit operator Vector3(Vector2Int v) { return new Vector3(v.x, v.y, 0); }
    // Tile positions (Vector2) become cells by truncating each component, like an (int) cast.
    public static explicit operator Vector2Int(Vector2 v) { return new Vector2Int((int)v.x, (int)v.y); }

    public bool Equals(Vector2Int other) { return x == other.x && y == other.y; }
    /// <summary>
    /// Null or any other boxed type yields false instead of throwing.
    /// </summary>
    public override bool Equals(object other) { return other is Vector2Int v && Equals(v); }
    /// <summary>
    /// Reads only x and y, so equal cells always hash alike; for example (0, 0) gives 0 and (1, 0)
    /// gives 73856093.
    /// </summary>
    public override int GetHashCode() { return x * 73856093 ^ y * 19349663; }
    /// <summary>
    /// Formats as "(3, -2)".
    /// </summary>
    public override string ToString() { return string.Format("({0}, {1})", x, y); }
}
