/// <summary>
/// Receives time through UpdateTime, and is the type that IGameTimeScheduler schedules.
/// </summary>
public interface IUpdatable
{
    void UpdateTime(double time);
}
