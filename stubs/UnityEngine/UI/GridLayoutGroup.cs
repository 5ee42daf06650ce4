// Stand-in for the engine's GridLayoutGroup: places children in cells of a fixed size, row by row or column by column.
namespace UnityEngine.UI
{
    /// <summary>
    /// constraint and constraintCount have no public properties here, unlike Unity, so the Flexible
    /// default holds unless the serialized fields are set.
    /// </summary>
    public class GridLayoutGroup : LayoutGroup
    {
        public enum Corner
        {
            UpperLeft,
            UpperRight,
            LowerLeft,
            LowerRight
        }

        public enum Axis
        {
            Horizontal,
            Vertical
        }

        public enum Constraint
        {
            Flexible,
            FixedColumnCount,
            FixedRowCount
        }

        [SerializeField] protected Corner m_StartCorner = Corner.UpperLeft;
        [SerializeField] protected Axis m_StartAxis = Axis.Horizontal;
        [SerializeField] protected Vector2 m_CellSize = new Vector2(100f, 100f);
        [SerializeField] protected Vector2 m_Spacing = Vector2.zero;
        [SerializeField] protected Constraint m_Constraint = Constraint.Flexible;
        [SerializeField] protected int m_ConstraintCount = 2;

        public Corner startCorner { get => m_StartCorner; set => m_StartCorner = value; }
        public Axis startAxis { get => m_StartAxis; set => m_StartAxis = value; }
        public Vector2 cellSize { get => m_CellSize; set => m_CellSize = value; }
        public Vector2 spacing { get => m_Spacing; set => m_Spacing = value; }

        /// <summary>
        /// Computes no minimum or preferred height, unlike Unity, so a ContentSizeFitter or parent
        /// layout gets no size from this grid.
        /// </summary>
        public override void CalculateLayoutInputVertical()
        {
        }

        public override void SetLayoutHorizontal() => SetCellsAlongAxis(0);
        public override void SetLayoutVertical() => SetCellsAlongAxis(1);

        private void SetCellsAlongAxis(int axis)
        {
            int count = rectChildren.Count;
            if (axis == 0)
            {
                foreach (var child in rectChildren)
                {
                    m_Tracker.Add(this, child, DrivenTransformProperties.Anchors | DrivenTransformProperties.AnchoredPosition | DrivenTransformProperties.SizeDelta);
                    child.anchorMin = child.anchorMax = Vector2.up;
                    child.sizeDelta = m_CellSize;
                }
                return;
            }
            if (count == 0)
            {
                return;
            }
            int columns = FitCount(0), rows = FitCount(1);
            if (m_Constraint == Constraint.FixedColumnCount)
            {
                columns = m_ConstraintCount;
                rows = Mathf.CeilToInt(count / (float)columns - 0.001f);
            }
            else if (m_Constraint == Constraint.FixedRowCount)
            {
                rows = m_ConstraintCount;
                columns = Mathf.CeilToInt(count / (float)rows - 0.001f);
            }
            bool byRow = m_StartAxis == Axis.Horizontal;
            int perLine = byRow ? columns : rows;
            int lines = Mathf.CeilToInt(count / (float)perLine);
            int usedColumns = byRow ? Mathf.Clamp(columns, 1, count) : Mathf.Clamp(columns, 1, lines);
            int usedRows = byRow ? Mathf.Clamp(rows, 1, lines) : Mathf.Clamp(rows, 1, count);
            var start = new Vector2(
                GetStartOffset(0, usedColumns * m_CellSize.x + (usedColumns - 1) * m_Spacing.x),
                GetStartOffset(1, usedRows * m_CellSize.y + (usedRows - 1) * m_Spacing.y));
            for (int i = 0; i < count; i++)
            {
                int column = byRow ? i % perLine : i / perLine;
                int row = byRow ? i / perLine : i % perLine;
                if ((int)m_StartCorner % 2 == 1)
                {
                    column = usedColumns - 1 - column;
                }
                if ((int)m_StartCorner / 2 == 1)
                {
                    row = usedRows - 1 - row;
                }
                SetChildAlongAxis(rectChildren[i], 0, start.x + (m_CellSize.x + m_Spacing.x) * column, m_CellSize.x);
                SetChildAlongAxis(rectChildren[i], 1, start.y + (m_CellSize.y + m_Spacing.y) * row, m_CellSize.y);
            }
        }

        // How many cells fit along an axis of the padded rect; unbounded when cells take no room.
        private int FitCount(int axis)
        {
            float step = m_CellSize[axis] + m_Spacing[axis];
            float room = rectTransform.rect.size[axis] - (axis == 0 ? m_Padding.horizontal : m_Padding.vertical);
            return step <= 0f ? int.MaxValue : Mathf.Max(1, Mathf.FloorToInt((room + m_Spacing[axis] + 0.001f) / step));
        }
    }
}
