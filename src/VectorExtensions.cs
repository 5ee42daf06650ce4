using UnityEngine;

public static class VectorExtensions
{
    public static Vector2 ToVector2(this Vector2Int v)
    {
        return new Vector2(v.x, v.y);
    }

    /// <summary>
    /// Distance from the point to the ray's line.
    /// </summary>
    public static float Distance(this Vector3 point, Ray ray)
    {
        return Vector3.Cross(ray.direction, point - ray.origin).magnitude;
    }

    public static Vector3 GetPosition(this Matrix4x4 m)
    {
        return new Vector3(m.m03, m.m13, m.m23);
    }

    public static Quaternion GetRotation(this Matrix4x4 m)
    {
        return Quaternion.LookRotation(new Vector3(m.m02, m.m12, m.m22), new Vector3(m.m01, m.m11, m.m21));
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
