// Stand-in for Steamworks.NET: Steam is not running on this machine.
namespace Steamworks
{
    /// <summary>
    /// Every call gives zero or false here, unlike Steamworks.NET, which asks the Steam client.
    /// </summary>
    public static class SteamUtils
    {
        public static AppId_t GetAppID()
        {
            return new AppId_t(0);
        }

        public static bool GetImageSize(int iImage, out uint pnWidth, out uint pnHeight)
        {
            pnWidth = 0;
            pnHeight = 0;
            return false;
        }

        public static bool GetImageRGBA(int iImage, byte[] pubDest, int nDestBufferSize)
        {
            return false;
        }
    }
}
