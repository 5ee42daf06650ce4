/*
 * Scenes for which a provider is asked to show its start window.
 */
namespace StartWindows
{
    public enum StartWindowLocation
    {
        Unknown,
        MainMenu,
        Map,
        Battle,
        Crusade,
    }
}
