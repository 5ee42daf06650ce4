// Stand-in for Steamworks.NET: Steam is not running on this machine.
namespace Steamworks
{
    public struct CGameID
    {
        public ulong m_GameID;

        public CGameID(ulong GameID)
        {
            m_GameID = GameID;
        }

        public static explicit operator ulong(CGameID that)
        {
            return that.m_GameID;
        }

        public override string ToString()
        {
            return m_GameID.ToString();
        }
    }
}
