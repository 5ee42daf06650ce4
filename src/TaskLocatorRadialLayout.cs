using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Places the active children (task icons) evenly on a circle, neighbours distance apart, the
/// first at startAngle degrees and the rest clockwise. A single child sits at the centre.
/// </summary>
public class TaskLocatorRadialLayout : LayoutGroup
{
    public float distance = 40f;

    [SerializeField]
    private float startAngle = 90f;

    /// <summary>
    /// Radius of the circle for the active children: the circumradius of the regular polygon with
    /// side distance.
    /// </summary>
    public float Radius
    {
        get
        {
            int count = rectChildren.Count;
            return count > 1 ? this.distance / (2f * Mathf.Sin(Mathf.PI / count)) : 0f;
        }
    }

    public override void CalculateLayoutInputHorizontal()
    {
        base.CalculateLayoutInputHorizontal();
        Arrange();
    }

    public override void CalculateLayoutInputVertical()
    {
        Arrange();
    }

    public override void SetLayoutHorizontal()
    {
    }

    public override void SetLayoutVertical()
    {
    }

    private void Arrange()
    {
        m_Tracker.Clear();
        int count = rectChildren.Count;
        if (count == 0)
        {
            return;
        }
        float radius = Radius;
        float step = 360f / count;
        for (int i = 0; i < count; i++)
        {
            RectTransform child = rectChildren[i];
            m_Tracker.Add(this, child, DrivenTransformProperties.Anchors | DrivenTransformProperties.AnchoredPosition | DrivenTransformProperties.Pivot);
            float angle = (this.startAngle - i * step) * Mathf.Deg2Rad;
            child.pivot = child.anchorMin = child.anchorMax = new Vector2(0.5f, 0.5f);
            child.localPosition = new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0f) * radius;
        }
    }
}
