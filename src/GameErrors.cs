/// <summary>
/// Named warnings and errors that several places may report.
/// </summary>
public static class GameErrors
{
    public static void WARN_LOADINGSCREEN_BACKGROUND_IS_NOT_WARNED()
    {
        LogModule<LogModuleConfigs.UISystem>.w("Loading screen background did not become active in time");
    }
}
