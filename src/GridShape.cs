using System;
using System.Collections.Generic;
using UnityEngine;
using Random = System.Random;

/// <summary>
/// A rectilinear polygon on the grid. points are its corners in clockwise order (x right, y up), so
/// the inside lies to the right of every edge. Collinear and repeated corners are dropped.
/// </summary>
[Serializable]
public class GridShape
{
    const int RandomPointAttempts = 100;

    public List<Vector2Int> points;

    [NonSerialized]
    List<Rect> rectangles;

    public GridShape()
    {
        this.points = new List<Vector2Int>();
    }

    public GridShape(IEnumerable<Vector2Int> points)
    {
        this.points = new List<Vector2Int>(points);
        this.Normalize();
    }

    public GridShape(GridShape shape) : this(shape.points)
    {
    }

    public Vector2 CenterFloat
    {
        get { return this.GetBounds().center; }
    }

    public Vector2Int CenterInt
    {
        get
        {
            var center = this.CenterFloat;
            return new Vector2Int(Mathf.FloorToInt(center.x), Mathf.FloorToInt(center.y));
        }
    }

    /// <summary>
    /// The bounding box, grown by border cells on every side.
    /// </summary>
    public Rect GetBounds(int border = 0)
    {
        if (this.points.Count == 0)
        {
            return new Rect();
        }

        int minX = int.MaxValue, minY = int.MaxValue, maxX = int.MinValue, maxY = int.MinValue;
        foreach (var p in this.points)
        {
            minX = Mathf.Min(minX, p.x);
            minY = Mathf.Min(minY, p.y);
            maxX = Mathf.Max(maxX, p.x);
            maxY = Mathf.Max(maxY, p.y);
        }
        return new Rect(minX - border, minY - border, maxX - minX + 2 * border, maxY - minY + 2 * border);
    }

    /// <summary>
    /// Disjoint rectangles with integer corners that together cover the shape: the vertical slabs
    /// between corner x coordinates, with neighbouring slabs of the same span merged.
    /// </summary>
    public List<Rect> GetRectangles()
    {
        if (this.rectangles == null)
        {
            this.rectangles = this.BuildRectangles();
        }
        return new List<Rect>(this.rectangles);
    }

    /// <summary>
    /// Inside test with half-open cells: a point on a shared border belongs to the shape on its
    /// right or top side only.
    /// </summary>
    public bool ContainsPoint(Vector2 point)
    {
        if (this.rectangles == null)
        {
            this.rectangles = this.BuildRectangles();
        }
        foreach (var rect in this.rectangles)
        {
            if (rect.Contains(point))
            {
                return true;
            }
        }
        return false;
    }

    public List<GridLine> GetGridLines()
    {
        var lines = new List<GridLine>(this.points.Count);
        for (int i = 0; i < this.points.Count; i++)
        {
            var a = this.points[i];
            var b = this.points[(i + 1) % this.points.Count];
            lines.Add(new GridLine(a, b, DirectionToGridAnchor(OutsideNormal(a, b))));
        }
        return lines;
    }

    /// <summary>
    /// The border edges as pairs of end points.
    /// </summary>
    public List<KeyValuePair<Vector2, Vector2>> GetLines()
    {
        var lines = new List<KeyValuePair<Vector2, Vector2>>(this.points.Count);
        for (int i = 0; i < this.points.Count; i++)
        {
            lines.Add(new KeyValuePair<Vector2, Vector2>(this.points[i], this.points[(i + 1) % this.points.Count]));
        }
        return lines;
    }

    public GridLine? FindLineByPoint(Vector2 point)
    {
        foreach (var line in this.GetGridLines())
        {
            if (line.ContainsPoint(point))
            {
                return line;
            }
        }
        return null;
    }

    /// <summary>
    /// Moves every edge inwards by value cells; a negative value grows the shape.
    /// </summary>
    public void Extrude(int value)
    {
        int count = this.points.Count;
        var moved = new List<Vector2Int>(count);
        for (int i = 0; i < count; i++)
        {
            var prev = this.points[(i - 1 + count) % count];
            var point = this.points[i];
            var next = this.points[(i + 1) % count];
            var outside = OutsideNormal(prev, point) + OutsideNormal(point, next);
            moved.Add(point - outside * value);
        }
        this.points = moved;
        this.Normalize();
    }

    public void ApplyOffset(Vector2Int offset)
    {
        for (int i = 0; i < this.points.Count; i++)
        {
            this.points[i] += offset;
        }
        this.rectangles = null;
    }

    /// <summary>
    /// A uniform random point inside the shape whose box of half size offset stays inside too.
    /// When no such point turns up, the last point tried is returned.
    /// </summary>
    public Vector2 GetRandomPointIn(Random rand, Vector2 offset)
    {
        var rects = this.GetRectangles();
        float area = 0;
        foreach (var rect in rects)
        {
            area += rect.width * rect.height;
        }

        var point = Vector2.zero;
        for (int attempt = 0; attempt < RandomPointAttempts; attempt++)
        {
            float pick = (float)rand.NextDouble() * area;
            var chosen = rects[rects.Count - 1];
            foreach (var rect in rects)
            {
                pick -= rect.width * rect.height;
                if (pick < 0)
                {
                    chosen = rect;
                    break;
                }
            }

            point = new Vector2(chosen.x + (float)rand.NextDouble() * chosen.width, chosen.y + (float)rand.NextDouble() * chosen.height);
            if (this.IsClear(point, offset))
            {
                return point;
            }
        }
        return point;
    }

    /// <summary>
    /// A uniform random point on the border.
    /// </summary>
    public Vector2 GetRandomPointOn(Random rand)
    {
        var lines = this.GetGridLines();
        int perimeter = 0;
        foreach (var line in lines)
        {
            perimeter += line.Length;
        }

        float pick = (float)rand.NextDouble() * perimeter;
        foreach (var line in lines)
        {
            if (pick <= line.Length)
            {
                Vector2 start = line.start;
                Vector2 end = line.end;
                return start + (end - start) * (pick / line.Length);
            }
            pick -= line.Length;
        }
        return this.points[0];
    }

    public static Vector2Int GridAnchorToDirection(GridAnchor anchor)
    {
        switch (anchor)
        {
            case GridAnchor.Right: return new Vector2Int(1, 0);
            case GridAnchor.Down: return new Vector2Int(0, -1);
            case GridAnchor.Left: return new Vector2Int(-1, 0);
            case GridAnchor.Up: return new Vector2Int(0, 1);
            default: return new Vector2Int(0, 0);
        }
    }

    public static GridAnchor DirectionToGridAnchor(Vector2Int direction)
    {
        if (direction.x > 0)
            return GridAnchor.Right;
        if (direction.x < 0)
            return GridAnchor.Left;
        if (direction.y > 0)
            return GridAnchor.Up;
        if (direction.y < 0)
            return GridAnchor.Down;
        return GridAnchor.None;
    }

    /// <summary>
    /// Angle about the world up axis that turns forward (grid +y) to the anchor's direction: Up 0,
    /// Right 90, Down 180, Left 270.
    /// </summary>
    public static float GridAnchorToAngle(GridAnchor anchor)
    {
        switch (anchor)
        {
            case GridAnchor.Right: return 90f;
            case GridAnchor.Down: return 180f;
            case GridAnchor.Left: return 270f;
            default: return 0f;
        }
    }

    public static GridAnchor ReversedAnchor(GridAnchor anchor)
    {
        switch (anchor)
        {
            case GridAnchor.Right: return GridAnchor.Left;
            case GridAnchor.Down: return GridAnchor.Up;
            case GridAnchor.Left: return GridAnchor.Right;
            case GridAnchor.Up: return GridAnchor.Down;
            default: return GridAnchor.None;
        }
    }

    /// <summary>
    /// Anchors on the same axis are the same wall seen from either side, as a wall shared by two
    /// rooms is Right for one and Left for the other.
    /// </summary>
    public static bool IsSameAnchor(GridAnchor a, GridAnchor b)
    {
        return a == b || a == ReversedAnchor(b);
    }

    /// <summary>
    /// Unit normal of the edge a→b pointing out of the shape, the left side of a clockwise edge.
    /// </summary>
    static Vector2Int OutsideNormal(Vector2Int a, Vector2Int b)
    {
        var d = b - a;
        return new Vector2Int(-Math.Sign(d.y), Math.Sign(d.x));
    }

    /// <summary>
    /// True when the open box of half size offset around point crosses no border edge and point
    /// is inside, so the whole box is inside.
    /// </summary>
    bool IsClear(Vector2 point, Vector2 offset)
    {
        if (!this.ContainsPoint(point))
        {
            return false;
        }

        foreach (var line in this.GetGridLines())
        {
            Vector2Int min = line.Min;
            Vector2Int max = line.Max;
            if (line.IsGridLineX)
            {
                if (Mathf.Abs(min.x - point.x) < offset.x && max.y > point.y - offset.y && min.y < point.y + offset.y)
                    return false;
            }
            else
            {
                if (Mathf.Abs(min.y - point.y) < offset.y && max.x > point.x - offset.x && min.x < point.x + offset.x)
                    return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Drops repeated and collinear corners and turns the order clockwise.
    /// </summary>
    void Normalize()
    {
        this.rectangles = null;
        bool changed = true;
        while (changed && this.points.Count > 2)
        {
            changed = false;
            for (int i = 0; i < this.points.Count && this.points.Count > 2; i++)
            {
                int count = this.points.Count;
                var prev = this.points[(i - 1 + count) % count];
                var point = this.points[i];
                var next = this.points[(i + 1) % count];
                var a = point - prev;
                var b = next - point;
                if (point == next || a.x * b.y - a.y * b.x == 0)
                {
                    this.points.RemoveAt(i);
                    changed = true;
                    i--;
                }
            }
        }

        long area = 0;
        for (int i = 0; i < this.points.Count; i++)
        {
            var a = this.points[i];
            var b = this.points[(i + 1) % this.points.Count];
            area += (long)a.x * b.y - (long)b.x * a.y;
        }
        if (area > 0)
        {
            this.points.Reverse();
        }
    }

    List<Rect> BuildRectangles()
    {
        var xs = new List<int>();
        foreach (var p in this.points)
        {
            if (!xs.Contains(p.x))
            {
                xs.Add(p.x);
            }
        }
        xs.Sort();

        var result = new List<Rect>();
        var ys = new List<int>();
        for (int s = 0; s + 1 < xs.Count; s++)
        {
            int x0 = xs[s];
            int x1 = xs[s + 1];
            ys.Clear();
            for (int i = 0; i < this.points.Count; i++)
            {
                var a = this.points[i];
                var b = this.points[(i + 1) % this.points.Count];
                if (a.y == b.y && Mathf.Min(a.x, b.x) <= x0 && Mathf.Max(a.x, b.x) >= x1)
                {
                    ys.Add(a.y);
                }
            }
            ys.Sort();

            for (int k = 0; k + 1 < ys.Count; k += 2)
            {
                int index = result.FindIndex(r => r.xMax == x0 && r.yMin == ys[k] && r.yMax == ys[k + 1]);
                if (index >= 0)
                {
                    var rect = result[index];
                    rect.width += x1 - x0;
                    result[index] = rect;
                }
                else
                {
                    result.Add(new Rect(x0, ys[k], x1 - x0, ys[k + 1] - ys[k]));
                }
            }
        }
        return result;
    }
}
