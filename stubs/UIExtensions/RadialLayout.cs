// Stand-in for UI Extensions' RadialLayout: places the active children on a circle of radius fDistance.
namespace UnityEngine.UI.Extensions
{
    public class RadialLayout : LayoutGroup
    {
        public float fDistance;
        [Range(0f, 360f)] public float MinAngle;
        [Range(0f, 360f)] public float MaxAngle;
        [Range(0f, 360f)] public float StartAngle;

        public override void SetLayoutHorizontal()
        {
        }

        public override void SetLayoutVertical()
        {
        }

        public override void CalculateLayoutInputHorizontal()
        {
            base.CalculateLayoutInputHorizontal();
            CalculateRadial();
        }

        public override void CalculateLayoutInputVertical()
        {
            CalculateRadial();
        }

        void CalculateRadial()
        {
            m_Tracker.Clear();
            var children = rectChildren;
            if (children.Count == 0)
                return;
            float step = (MaxAngle - MinAngle) / children.Count, angle = StartAngle;
            foreach (var child in children)
            {
                m_Tracker.Add(this, child, DrivenTransformProperties.Anchors | DrivenTransformProperties.AnchoredPosition | DrivenTransformProperties.Pivot);
                child.localPosition = new Vector3(Mathf.Cos(angle * Mathf.Deg2Rad), Mathf.Sin(angle * Mathf.Deg2Rad), 0f) * fDistance;
                child.pivot = child.anchorMin = child.anchorMax = new Vector2(0.5f, 0.5f);
                angle += step;
            }
        }
    }
}
