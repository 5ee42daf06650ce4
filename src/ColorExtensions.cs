using UnityEngine;

public static class ColorExtensions
{
    /// <summary>
    /// "#RRGGBB", as rich text color tags take it; alpha is dropped.
    /// </summary>
    public static string ToRGBHex(this Color color)
    {
        return string.Format("#{0:X2}{1:X2}{2:X2}", ToByte(color.r), ToByte(color.g), ToByte(color.b));
    }

    private static int ToByte(float channel)
    {
        return (int)System.Math.Round(Mathf.Clamp01(channel) * 255f);
    }
}
