// Stand-in for the engine's Font asset.
namespace UnityEngine
{
    public class Font : Object
    {
    }
}
