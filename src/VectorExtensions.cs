using UnityEngine;

public static class VectorExtensions
{
    public static Vector2 ToVector2(this Vector2Int v)
    {
        return new Vector2(v.x, v.y);
    }

    /// <summary>
    /// Point of the ellipse around center with the given radii, at angle degrees from the x axis.
    /// </summary>
    public static Vector2 GetPointOnCircle(Vector2 center, float angle, float radiusX, float radiusY)
    {
        float rad = angle * Mathf.Deg2Rad;
        return center + new Vector2(Mathf.Cos(rad) * radiusX, Mathf.Sin(rad) * radiusY);
    }
}
