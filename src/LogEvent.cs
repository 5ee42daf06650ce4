/// <summary>
/// One message passed to Logger.OnLogEvent subscribers.
/// </summary>
public struct LogEvent
{
    public LogLevel logLevel;
    public string message;
    public string stackTrace;
}
