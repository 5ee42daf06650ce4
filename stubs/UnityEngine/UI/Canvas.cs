// Stand-in for the engine's Canvas: keeps sorting order and camera; ForceUpdateCanvases runs the pending UI layout.
using UnityEngine.UI;

namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public int sortingOrder { get; set; }
        public Camera worldCamera { get; set; }

        public static void ForceUpdateCanvases() => LayoutGroup.RebuildAll();
    }
}
