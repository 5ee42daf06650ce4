// Stand-in for Steamworks.NET: Steam is not running on this machine.
namespace Steamworks
{
    public struct CSteamID
    {
        public static readonly CSteamID k_steamIDNil = new CSteamID(0);

        public ulong m_SteamID;

        public CSteamID(ulong ulSteamID)
        {
            m_SteamID = ulSteamID;
        }

        public override string ToString()
        {
            return m_SteamID.ToString();
        }
    }
}
