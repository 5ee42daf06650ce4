/// <summary>
/// The log of one base generation. Init starts a new one; Fail marks the generation as failed,
/// which the builder notices through IsFailed and answers by generating again.
/// </summary>
public static class GenLog
{
    static bool failed;

    public static void Init()
    {
        failed = false;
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
