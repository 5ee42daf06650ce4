// Stand-in for the Origin SDK: Origin is not running on this machine.
namespace Origin.Framework
{
    public enum OriginErrorT
    {
        ORIGIN_SUCCESS = 0,
        ORIGIN_ERROR_SDK_NOT_INITIALIZED = -1,
        ORIGIN_ERROR_CORE_NOTLOADED = -2
    }
}
