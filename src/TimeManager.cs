using System;

/// <summary>
/// Source of the in-game time, set by the running TimeController.
/// </summary>
public static class TimeManager
{
    public static Func<double> GameTime { get; set; }
}
