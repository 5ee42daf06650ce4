// Stand-in for Steamworks.NET: Steam is not running on this machine.
namespace Steamworks
{
    public struct GameRichPresenceJoinRequested_t
    {
        public CSteamID m_steamIDFriend;
        public string m_rgchConnect;
    }
}
