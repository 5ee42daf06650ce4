/// <summary>
/// Log channel configured by T: a message is written only when T's LogLevels has its level.
/// Arguments are applied with string.Format only when given, so plain messages may hold braces.
/// </summary>
public class LogModule<T> where T : LogModuleConfig<T>, new()
{
    protected LogModule()
    {
    }

    public static void i(object message, params object[] args)
    {
        Write(LogLevel.Info, message, args);
    }

    public static void w(object message, params object[] args)
    {
        Write(LogLevel.Warning, message, args);
    }

    public static void e(object message, params object[] args)
    {
        Write(LogLevel.Error, message, args);
    }

    public static void TODO(object message, params object[] args)
    {
        Write(LogLevel.Todo, "TODO: " + message, args);
    }

    private static void Write(LogLevel level, object message, object[] args)
    {
        if ((LogModuleConfig<T>.Instance.LogLevels & level) == 0)
        {
            return;
        }
        string text = message == null ? "null" : message.ToString();
        if (args != null && args.Length > 0)
        {
            text = string.Format(text, args);
        }
        Logger.Write(level, "[" + typeof(T).Name + "] " + text);
    }
}
