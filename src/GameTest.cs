/// <summary>
/// Set while the game runs under an automated test, which skips waits, saves and menus.
/// </summary>
public static class GameTest
{
    public static bool IsTest { get; set; }
}
