// Stand-in for Steamworks.NET: Steam is not running on this machine.
namespace Steamworks
{
    public static class SteamUser
    {
        public static CSteamID GetSteamID()
        {
            return CSteamID.k_steamIDNil;
        }
    }
}
