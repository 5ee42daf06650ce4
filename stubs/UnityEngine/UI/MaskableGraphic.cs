// Stand-in for the engine's MaskableGraphic: the base of Image, RawImage and Text.
namespace UnityEngine.UI
{
    public abstract class MaskableGraphic : Graphic
    {
    }
}
