// Stand-in for the engine's shadow casting setting of renderers.
namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off = 0,
        On = 1
    }
}
