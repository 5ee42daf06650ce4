// Stand-in for the engine's DrivenRectTransformTracker: marks rect transforms as driven by a layout, which only locks editor fields.
namespace UnityEngine
{
    [System.Flags]
    public enum DrivenTransformProperties
    {
        AnchoredPosition = 6,
        Anchors = 3840,
        SizeDelta = 12288,
        Pivot = 49152
    }

    public struct DrivenRectTransformTracker
    {
        public void Add(Object driver, RectTransform rectTransform, DrivenTransformProperties drivenProperties)
        {
        }

        public void Clear()
        {
        }
    }
}
