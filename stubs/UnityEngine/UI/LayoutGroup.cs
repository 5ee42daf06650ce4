// Stand-in for the engine's LayoutGroup: collects active child rects and places them; all enabled groups are laid out each frame.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
        private static readonly List<LayoutGroup> s_Enabled = new List<LayoutGroup>();
        private static int s_LastFrame = -1;

        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        [SerializeField] protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;
        protected DrivenRectTransformTracker m_Tracker;
        private readonly List<RectTransform> m_RectChildren = new List<RectTransform>();

        public RectOffset padding { get => m_Padding; set => m_Padding = value; }
        protected RectTransform rectTransform => transform as RectTransform;
        protected List<RectTransform> rectChildren => m_RectChildren;

        public virtual void CalculateLayoutInputHorizontal()
        {
            m_RectChildren.Clear();
            // Every active child takes part here, unlike Unity, which also leaves out children
            // whose layout element asks to be ignored.
            for (int i = 0; i < transform.childCount; i++)
            {
                var child = transform.GetChild(i) as RectTransform;
                if (child != null && child.gameObject.activeInHierarchy)
                {
                    m_RectChildren.Add(child);
                }
            }
            m_Tracker.Clear();
        }

        public abstract void CalculateLayoutInputVertical();
        public abstract void SetLayoutHorizontal();
        public abstract void SetLayoutVertical();

        // Offset from the start edge that aligns content of the given size inside the padded rect.
        protected float GetStartOffset(int axis, float requiredSpaceWithoutPadding)
        {
            float required = requiredSpaceWithoutPadding + (axis == 0 ? m_Padding.horizontal : m_Padding.vertical);
            float surplus = rectTransform.rect.size[axis] - required;
            float alignment = (axis == 0 ? (int)m_ChildAlignment % 3 : (int)m_ChildAlignment / 3) * 0.5f;
            return (axis == 0 ? m_Padding.left : m_Padding.top) + surplus * alignment;
        }

        // Anchors the child to the left (axis 0) or top (axis 1) edge, pos away from it, with the given size.
        protected void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size)
        {
            if (rect == null)
            {
                return;
            }
            m_Tracker.Add(this, rect, DrivenTransformProperties.Anchors | DrivenTransformProperties.AnchoredPosition | DrivenTransformProperties.SizeDelta);
            Vector2 anchorMin = rect.anchorMin, anchorMax = rect.anchorMax, sizeDelta = rect.sizeDelta, position = rect.anchoredPosition;
            anchorMin[axis] = anchorMax[axis] = axis == 0 ? 0f : 1f;
            sizeDelta[axis] = size;
            position[axis] = axis == 0 ? pos + size * rect.pivot.x : -pos - size * (1f - rect.pivot.y);
            rect.anchorMin = anchorMin;
            rect.anchorMax = anchorMax;
            rect.sizeDelta = sizeDelta;
            rect.anchoredPosition = position;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            s_Enabled.Add(this);
        }

        protected override void OnDisable()
        {
            s_Enabled.Remove(this);
            m_Tracker.Clear();
            base.OnDisable();
        }

        /// <summary>
        /// Unity lays out a group only after it is marked dirty for rebuild; this stub instead lays
        /// out every enabled, active group once per frame, in the first LateUpdate any group gets
        /// that frame.
        /// </summary>
        private void LateUpdate()
        {
            if (s_LastFrame != Time.frameCount)
            {
                s_LastFrame = Time.frameCount;
                RebuildAll();
            }
        }

        // Inputs are gathered from the deepest groups up, positions are set from the outermost groups down.
        internal static void RebuildAll()
        {
            var groups = s_Enabled.Where(g => g != null && g.IsActive()).OrderBy(g => Depth(g.transform)).ToList();
            for (int i = groups.Count - 1; i >= 0; i--)
            {
                groups[i].CalculateLayoutInputHorizontal();
            }
            groups.ForEach(g => g.SetLayoutHorizontal());
            for (int i = groups.Count - 1; i >= 0; i--)
            {
                groups[i].CalculateLayoutInputVertical();
            }
            groups.ForEach(g => g.SetLayoutVertical());
        }

        private static int Depth(Transform t)
        {
            int depth = 0;
            for (; t.parent != null; t = t.parent)
            {
                depth++;
            }
            return depth;
        }
    }
}
