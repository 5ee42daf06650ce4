/// <summary>
/// Kinds of logged event, and the one kind defined is an anomaly value log.
/// </summary>
public enum LogEventType
{
    AnomalyValueLog,
}
