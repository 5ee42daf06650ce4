// Stand-in for the engine's ScrollRect: keeps the scroll position, normalized to 0..1 on each axis.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        private Vector2 m_NormalizedPosition;

        public float horizontalNormalizedPosition
        {
            get => m_NormalizedPosition.x;
            set => m_NormalizedPosition.x = Mathf.Clamp01(value);
        }

        public float verticalNormalizedPosition
        {
            get => m_NormalizedPosition.y;
            set => m_NormalizedPosition.y = Mathf.Clamp01(value);
        }
    }
}
