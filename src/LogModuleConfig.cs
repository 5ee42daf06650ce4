/// <summary>
/// Settings of one log channel. Every level except TODO is enabled by default.
/// </summary>
public class LogModuleConfig<T> : Logs.Internal.Singleton<T> where T : LogModuleConfig<T>, new()
{
    public LogLevel LogLevels { get; set; }

    public LogModuleConfig()
    {
        this.LogLevels = LogLevel.Info | LogLevel.Warning | LogLevel.Error | LogLevel.Exception | LogLevel.Assert;
    }
}
