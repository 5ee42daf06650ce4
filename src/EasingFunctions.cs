/*
 * Function turns elapsed time into a fraction t of duration and applies the chosen curve to t.
 * Linear and any unnamed easing take the straight line.
 */
using UnityEngine;

/// <summary>
/// Easing curves in the (time, start, change, duration) form: the value goes from start at time 0
/// to start + change at time = duration.
/// </summary>
public static class EasingFunctions
{
    public enum Easing
    {
        Linear,
        EaseInQuad,
        EaseOutQuad,
        EaseInOutQuad,
        EaseInCubic,
        EaseOutCubic,
        EaseInOutCubic,
        EaseInSine,
        EaseOutSine,
        EaseInOutSine,
    }

    public static float Function(Easing easing, float time, float start, float change, float duration)
    {
        // t is not clamped, so times outside 0 to duration extrapolate the curve. A duration of
        // zero makes t infinite or NaN.
        float t = time / duration;
        switch (easing)
        {
            case Easing.EaseInQuad:
                return start + change * t * t;
            case Easing.EaseOutQuad:
                // start plus change times t(2 - t). With t = 0.5 and change 10, this gives start +
                // 7.5.
                return start - change * t * (t - 2f);
            case Easing.EaseInOutQuad:
                // Both halves give start + change / 2 at t = 0.5, so the curve joins there.
                return t < 0.5f ? start + change * 2f * t * t : start + change * (1f - 2f * (1f - t) * (1f - t));
            case Easing.EaseInCubic:
                return start + change * t * t * t;
            case Easing.EaseOutCubic:
                // Shifting t by one gives 1 + (t - 1)³, which runs from 0 at t = 0 to 1 at t = 1.
                t -= 1f;
                return start + change * (t * t * t + 1f);
            case Easing.EaseInOutCubic:
                return t < 0.5f ? start + change * 4f * t * t * t : start + change * (1f - 4f * (1f - t) * (1f - t) * (1f - t));
            case Easing.EaseInSine:
                return start + change * (1f - Mathf.Cos(t * Mathf.PI / 2f));
            case Easing.EaseOutSine:
                return start + change * Mathf.Sin(t * Mathf.PI / 2f);
            case Easing.EaseInOutSine:
                return start + change * (1f - Mathf.Cos(t * Mathf.PI)) / 2f;
            default:
                return start + change * t;
        }
    }
}
