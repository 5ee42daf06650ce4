/*
 * Measures real time in milliseconds through one shared static timer that can be paused and
 * resumed.
 */
using UnityEngine;

public class TimeStatistics
{
    private class Timer
    {
        public float startTime = 0;
        public float elapsed = 0;
    }

    static Timer timer = new Timer();
    /// <summary>
    /// Truncates to whole milliseconds. If the result is 0, nothing is reset, so time under a
    /// millisecond carries into the next call.
    /// </summary>
    public static long GetElapsedTimeAndReset()
    {
        long result = (long)(1000*(Time.realtimeSinceStartup - timer.startTime + timer.elapsed));
        if (result != 0)
        {
            timer.startTime = Time.realtimeSinceStartup;
            timer.elapsed = 0;
        }
        return result;
    }

    public static void Start()
    {
        timer.startTime = Time.realtimeSinceStartup;
        timer.elapsed = 0f;
    }

    public static void Pause(bool paused)
    {
        if (paused)
        {
            // Saves the time so far, and resuming restarts the clock so the paused span is
            // skipped.
            timer.elapsed = GetElapsedTimeAndReset() / 1000f;
        }
        else
        {
            timer.startTime = Time.realtimeSinceStartup;
        }
    }
}
