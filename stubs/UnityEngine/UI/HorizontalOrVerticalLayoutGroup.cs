// Stand-in for the engine's HorizontalOrVerticalLayoutGroup: places children in a row or column, keeping their sizes.
using System.Linq;

namespace UnityEngine.UI
{
    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] protected float m_Spacing;

        public float spacing { get => m_Spacing; set => m_Spacing = value; }

        /// <summary>
        /// Computes no minimum or preferred height, unlike Unity, so fitters and parent layouts get
        /// none from this group.
        /// </summary>
        public override void CalculateLayoutInputVertical()
        {
        }

        protected void SetChildrenAlongAxis(int axis, bool isVertical)
        {
            var sizes = rectChildren.Select(c => c.rect.size[axis]).ToList();
            if ((axis == 1) != isVertical)
            {
                for (int i = 0; i < rectChildren.Count; i++)
                {
                    SetChildAlongAxis(rectChildren[i], axis, GetStartOffset(axis, sizes[i]), sizes[i]);
                }
                return;
            }
            float pos = GetStartOffset(axis, sizes.Sum() + m_Spacing * Mathf.Max(0, sizes.Count - 1));
            for (int i = 0; i < rectChildren.Count; i++)
            {
                SetChildAlongAxis(rectChildren[i], axis, pos, sizes[i]);
                pos += sizes[i] + m_Spacing;
            }
        }
    }
}
