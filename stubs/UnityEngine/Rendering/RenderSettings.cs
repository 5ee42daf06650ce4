// Stand-in for the engine's scene render settings.
namespace UnityEngine
{
    public static class RenderSettings
    {
        public static float ambientIntensity { get; set; } = 1f;
    }
}
