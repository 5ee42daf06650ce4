using System;
using UnityEngine;
using Random = System.Random;

/// <summary>
/// An axis-aligned segment of a grid shape's border, from start to end in the shape's clockwise
/// order. anchor is the side of the shape the segment lies on, so it points out of the shape.
/// </summary>
[Serializable]
public struct GridLine
{
    public Vector2Int start;
    public Vector2Int end;
    public GridAnchor anchor;

    public GridLine(Vector2Int start, Vector2Int end, GridAnchor anchor)
    {
        this.start = start;
        this.end = end;
        this.anchor = anchor;
    }

    public Vector2Int Min
    {
        get { return new Vector2Int(Mathf.Min(this.start.x, this.end.x), Mathf.Min(this.start.y, this.end.y)); }
    }

    public Vector2Int Max
    {
        get { return new Vector2Int(Mathf.Max(this.start.x, this.end.x), Mathf.Max(this.start.y, this.end.y)); }
    }

    /// <summary>
    /// True for a line at a constant grid x, which runs along y.
    /// </summary>
    public bool IsGridLineX
    {
        get { return this.start.x == this.end.x; }
    }

    /// <summary>
    /// Number of unit cell edges on the line.
    /// </summary>
    public int Length
    {
        get { return Mathf.Abs(this.end.x - this.start.x) + Mathf.Abs(this.end.y - this.start.y); }
    }

    public bool IsZero
    {
        get { return this.Length == 0; }
    }

    public bool ContainsPoint(Vector2 point)
    {
        const float eps = 0.001f;
        Vector2Int min = this.Min;
        Vector2Int max = this.Max;
        return point.x >= min.x - eps && point.x <= max.x + eps && point.y >= min.y - eps && point.y <= max.y + eps;
    }

    public Vector2 GetRandomPointOnLine(Random rand)
    {
        Vector2 from = this.start;
        Vector2 to = this.end;
        return from + (to - from) * (float)rand.NextDouble();
    }

    /// <summary>
    /// The part two lines have in common, with the anchor of a. Lines that don't overlap over a
    /// length give a zero line.
    /// </summary>
    public static GridLine GetGridSharedSegment(GridLine a, GridLine b)
    {
        if (a.IsZero || b.IsZero || a.IsGridLineX != b.IsGridLineX)
        {
            return default(GridLine);
        }

        Vector2Int aMin = a.Min, aMax = a.Max, bMin = b.Min, bMax = b.Max;
        if (a.IsGridLineX)
        {
            int from = Mathf.Max(aMin.y, bMin.y);
            int to = Mathf.Min(aMax.y, bMax.y);
            if (aMin.x != bMin.x || from >= to)
            {
                return default(GridLine);
            }
            return new GridLine(new Vector2Int(aMin.x, from), new Vector2Int(aMin.x, to), a.anchor);
        }
        else
        {
            int from = Mathf.Max(aMin.x, bMin.x);
            int to = Mathf.Min(aMax.x, bMax.x);
            if (aMin.y != bMin.y || from >= to)
            {
                return default(GridLine);
            }
            return new GridLine(new Vector2Int(from, aMin.y), new Vector2Int(to, aMin.y), a.anchor);
        }
    }
}
