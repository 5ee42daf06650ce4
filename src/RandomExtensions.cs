/*
 * Float draws from System.Random: NextFloat in [0, 1), Range scaled into [min, max).
 */
using System;

public static class RandomExtensions
{
    public static float NextFloat(this Random random)
    {
        return (float)random.NextDouble();
    }

    public static float Range(this Random random, float min, float max)
    {
        // For example min 2, max 5 and a draw of 0.5 give 2 + 3 * 0.5 = 3.5.
        return min + (max - min) * (float)random.NextDouble();
    }
}
