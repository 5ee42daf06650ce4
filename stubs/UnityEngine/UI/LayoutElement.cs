// Stand-in for the engine's LayoutElement: keeps the minimum size it asks of a layout.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class LayoutElement : UIBehaviour
    {
        [SerializeField] private float m_MinWidth = -1f;
        [SerializeField] private float m_MinHeight = -1f;

        public float minWidth { get => m_MinWidth; set => m_MinWidth = value; }
        public float minHeight { get => m_MinHeight; set => m_MinHeight = value; }
    }
}
