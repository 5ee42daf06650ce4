// Stand-in for Steamworks.NET: Steam is not running on this machine.
namespace Steamworks
{
    public struct AppId_t
    {
        public uint m_AppId;

        public AppId_t(uint value)
        {
            m_AppId = value;
        }

        public static explicit operator uint(AppId_t that)
        {
            return that.m_AppId;
        }

        public override string ToString()
        {
            return m_AppId.ToString();
        }
    }
}
