using UnityEngine;

/// <summary>
/// Mathf helpers for double values and 2D angles.
/// </summary>
public static class MathfExt
{
    public static double Clamp(double value, double min, double max)
    {
        return value < min ? min : (value > max ? max : value);
    }

    public static double ClampToZero(double value)
    {
        return value < 0.0 ? 0.0 : value;
    }

    public static int ClampToZero(this int value)
    {
        return value < 0 ? 0 : value;
    }

    public static double MoveTowards(double current, double target, double maxDelta)
    {
        if (System.Math.Abs(target - current) <= maxDelta)
        {
            return target;
        }
        return current + System.Math.Sign(target - current) * maxDelta;
    }

    /// <summary>
    /// Angle in degrees, counterclockwise from the x axis, of the direction from 'to' towards 'from'.
    /// </summary>
    public static float AngleLineToHorizontal(Vector2 from, Vector2 to)
    {
        return Mathf.Atan2(from.y - to.y, from.x - to.x) * Mathf.Rad2Deg;
    }
}
