/*
 * Reads in-game time and the seconds since start, and lets updatable objects join or leave the
 * regular and post-update passes.
 */
using System;

public interface IGameTime
{
    TimeSpan InGameTime { get; }
    double TimeSinceStartInSec { get; }
}

public interface IGameTimeScheduler
{
    void Schedule(IUpdatable obj);
    void Unschedule(IUpdatable obj);
    void SchedulePostUpdate(IUpdatable obj);
    void UnschedulePostUpdate(IUpdatable obj);
    bool IsStopped();
}
