/// <summary>
/// The log of one base generation. Init starts a new one; Fail marks the generation as failed,
/// which the builder notices through IsFailed and answers by generating again.
/// </summary>
public static class GenLog
{
    static bool failed;
    static bool done;

    public static void Init()
    {
        failed = false;
        done = false;
    }

    public static void Done()
    {
        done = true;
        Event("Generation finished");
    }

    public static bool IsDone()
    {
        return done;
    }

    public static void Event(string message, params object[] args)
    {
        LogModule<LogModuleConfigs.Global>.i("[Generation] " + (args.Length > 0 ? string.Format(message, args) : message));
    }

    public static void Fail(string message, params object[] args)
    {
        failed = true;
        LogModule<LogModuleConfigs.Global>.w("[Generation] FAILED: " + (args.Length > 0 ? string.Format(message, args) : message));
    }

    public static bool IsFailed()
    {
        return failed;
    }
}
