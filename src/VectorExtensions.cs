using UnityEngine;

public static class VectorExtensions
{
    /// <summary>
    /// Point of the ellipse around center with the given radii, at angle degrees from the x axis.
    /// </summary>
    public static Vector2 GetPointOnCircle(Vector2 center, float angle, float radiusX, float radiusY)
    {
        float rad = angle * Mathf.Deg2Rad;
        return center + new Vector2(Mathf.Cos(rad) * radiusX, Mathf.Sin(rad) * radiusY);
    }
}
