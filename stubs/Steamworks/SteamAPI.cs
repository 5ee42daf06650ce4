// Stand-in for Steamworks.NET: Steam is not running on this machine.
namespace Steamworks
{
    public static class SteamAPI
    {
        public static bool Init()
        {
            return false;
        }

        public static bool IsSteamRunning()
        {
            return false;
        }

        // Without a Steam client the licence check cannot pass: the caller is told to relaunch through Steam.
        public static bool RestartAppIfNecessary(AppId_t unOwnAppID)
        {
            return true;
        }

        public static void RunCallbacks()
        {
        }
    }
}
