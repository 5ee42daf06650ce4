// Stand-in for the engine's UI Graphic: keeps color, material and raycast target; answers pointer hit tests.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        private static readonly List<Graphic> s_Enabled = new List<Graphic>();

        [SerializeField] protected Material m_Material;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;

        public virtual Color color { get => m_Color; set => m_Color = value; }
        public bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
        public virtual Material material { get => m_Material; set => m_Material = value; }
        public RectTransform rectTransform => transform as RectTransform;

        // Nothing is drawn, so there is no mesh or material to rebuild.
        public virtual void SetAllDirty()
        {
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            s_Enabled.Add(this);
        }

        protected override void OnDisable()
        {
            s_Enabled.Remove(this);
            base.OnDisable();
        }

        // True when an active raycast target under an enabled canvas, not blocked by a canvas group, covers the screen point.
        internal static bool AnyRaycastTargetAt(Vector2 point)
        {
            foreach (var g in s_Enabled)
            {
                var rt = g.rectTransform;
                var canvas = g.GetComponentInParent<Canvas>();
                if (!g.m_RaycastTarget || !g.IsActive() || rt == null || canvas == null || !canvas.enabled)
                {
                    continue;
                }
                bool blocked = false;
                foreach (var group in g.GetComponentsInParent<CanvasGroup>())
                {
                    blocked |= group.enabled && !group.blocksRaycasts;
                }
                Vector3 min = rt.TransformPoint(rt.rect.min), max = rt.TransformPoint(rt.rect.max);
                if (!blocked && point.x >= Mathf.Min(min.x, max.x) && point.x <= Mathf.Max(min.x, max.x)
                    && point.y >= Mathf.Min(min.y, max.y) && point.y <= Mathf.Max(min.y, max.y))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
