// Stand-in for Steamworks.NET: Steam is not running on this machine.
namespace Steamworks
{
    public enum EResult
    {
        k_EResultOK = 1,
        k_EResultInvalidParam = 8
    }
}
