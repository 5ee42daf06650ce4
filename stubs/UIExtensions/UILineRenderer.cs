// Stand-in for UI Extensions' UILineRenderer: a UI graphic that keeps its line points; nothing is drawn.
namespace UnityEngine.UI.Extensions
{
    public class UILineRenderer : MaskableGraphic
    {
        [SerializeField] private Vector2[] m_points;

        public Vector2[] Points
        {
            get { return m_points; }
            set
            {
                if (m_points == value)
                    return;
                m_points = value;
                SetAllDirty();
            }
        }
    }
}
