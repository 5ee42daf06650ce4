using Balance;

/// <summary>
/// Developer cheats. softGodMode is also switched on by the game itself while the ending plays.
/// </summary>
public class CheatSettings : SingletonBalanceObject<CheatSettings>
{
    /// <summary>
    /// Characters lose all effects and nothing acts on them.
    /// </summary>
    public bool isGodMode;

    /// <summary>
    /// Effects and cold stop acting on characters.
    /// </summary>
    public bool softGodMode;

    /// <summary>
    /// Tasks finish at once.
    /// </summary>
    public bool isFastTasks;

    public bool hideDialog;

    public bool ShowAllStats;
}
