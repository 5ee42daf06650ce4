using UnityEngine;

/// <summary>
/// Waits the given seconds of real time, so it runs on while the game is paused (time scale 0).
/// </summary>
public class WaitForSecondsUnscaled : CustomYieldInstruction
{
    private readonly float endTime;

    public WaitForSecondsUnscaled(float time)
    {
        this.endTime = Time.unscaledTime + time;
    }

    public override bool keepWaiting
    {
        get { return Time.unscaledTime < endTime; }
    }
}
