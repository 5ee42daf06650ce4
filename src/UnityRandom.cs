/// <summary>
/// The engine's random generator, counting draws and logging each one when logging is on (see
/// LogSettings.EnableUnityRandomLog).
/// </summary>
public static class UnityRandom
{
    private static int numberOfInvokes;
    private static bool logEnabled;

    public static float value
    {
        get { return Draw(UnityEngine.Random.value); }
    }

    public static int Range(int min, int max)
    {
        return Draw(UnityEngine.Random.Range(min, max));
    }

    public static float Range(float min, float max)
    {
        return Draw(UnityEngine.Random.Range(min, max));
    }

    /// <summary>
    /// Starts counting draws from zero and turns the log of draws on or off.
    /// </summary>
    public static void Reset(bool logEnabled)
    {
        numberOfInvokes = 0;
        UnityRandom.logEnabled = logEnabled;
    }

    private static T Draw<T>(T result)
    {
        numberOfInvokes++;
        if (logEnabled)
        {
            LogModule<LogModuleConfigs.Global>.i("UnityRandom debug: numberOfInvokes: {0}, value: {1}", numberOfInvokes, result);
        }
        return result;
    }
}
