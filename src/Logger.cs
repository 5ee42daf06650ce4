/*
 * Every module's message ends in Write. Write sends it to the Unity console at a severity matched
 * to its level, then hands it by reference to OnLogEvent subscribers, together with a stack trace.
 */
using System.Diagnostics;

/// <summary>
/// Game log: writes to the engine console and passes every message to OnLogEvent. i, w and e log
/// on the Global channel.
/// </summary>
public static class Logger
{
    public delegate void OnLogEventDelegate(ref LogEvent logEvent);

    public static event OnLogEventDelegate OnLogEvent;

    public static void i(object message, params object[] args)
    {
        LogModule<LogModuleConfigs.Global>.i(message, args);
    }

    public static void w(object message, params object[] args)
    {
        LogModule<LogModuleConfigs.Global>.w(message, args);
    }

    public static void e(object message, params object[] args)
    {
        LogModule<LogModuleConfigs.Global>.e(message, args);
    }

    public static void Write(LogLevel level, string message)
    {
        switch (level)
        {
            case LogLevel.Error:
            case LogLevel.Exception:
                UnityEngine.Debug.LogError(message);
                break;
            case LogLevel.Warning:
            case LogLevel.Assert:
            case LogLevel.Todo:
                UnityEngine.Debug.LogWarning(message);
                break;
            // Info, and any value made of several flags, goes out as an ordinary log.
            default:
                UnityEngine.Debug.Log(message);
                break;
        }

        // The handler is copied to a local, so a subscriber leaving between the check and the call
        // cannot null it.
        OnLogEventDelegate handler = OnLogEvent;
        if (handler != null)
        {
            // StackTrace(1, true) skips Write's own frame and keeps file and line details where
            // available.
            LogEvent logEvent = new LogEvent
            {
                logLevel = level,
                message = message,
                stackTrace = new StackTrace(1, true).ToString(),
            };
            handler(ref logEvent);
        }
    }
}
