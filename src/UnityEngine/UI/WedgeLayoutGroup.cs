/*
 * Grid layout that shifts each row sideways by an amount that grows toward the middle row, giving
 * the rows a wedge or chevron outline. It keeps the grid's two passes: the horizontal pass drives
 * each child's anchors and size, and the vertical pass works out the grid dimensions and places
 * children on both axes. CellsStartOffset sets the shift per row step as a fraction of the cell
 * width. The shift is applied only on x and is based on the computed row count (cellCountY), not
 * the number of rows actually used.
 */
using UnityEngine;

namespace UnityEngine.UI
{
  public class WedgeLayoutGroup : GridLayoutGroup
  {
    [SerializeField]
    private float cellsStartOffset;

    public float CellsStartOffset
    {
      get
      {
        return this.cellsStartOffset;
      }
      set
      {
        this.cellsStartOffset = value;
      }
    }

    /// <summary>
    /// Only anchors and size are set here; positions wait for the vertical pass, when both axis
    /// sizes are known.
    /// </summary>
    public override void SetLayoutHorizontal()
    {
      this.SetCellsAlongAxis(0);
    }

    public override void SetLayoutVertical()
    {
      this.SetCellsAlongAxis(1);
    }

    /// <summary>
    /// Axis 0 sets up the children; axis 1 computes the grid and positions every child.
    /// </summary>
    private void SetCellsAlongAxis(int axis)
    {
      if (axis == 0)
      {
        for (int index = 0; index < this.rectChildren.Count; ++index)
        {
          RectTransform rectChild = this.rectChildren[index];
          // Registers the driven properties, so the layout owns them and the inspector shows them
          // as driven.
          this.m_Tracker.Add(this, rectChild, DrivenTransformProperties.Anchors | DrivenTransformProperties.AnchoredPosition | DrivenTransformProperties.SizeDelta);
          // Anchors go to the top-left corner (0, 1), so the offsets passed to SetChildAlongAxis
          // are measured from there.
          rectChild.anchorMin = Vector2.up;
          rectChild.anchorMax = Vector2.up;
          rectChild.sizeDelta = this.cellSize;
        }
      }
      else
      {
        float x = this.rectTransform.rect.size.x;
        float y = this.rectTransform.rect.size.y;
        int cellCountX;
        int cellCountY;
        // With a fixed column count, rows = ceil(children / columns). The −0.001 keeps an exact
        // multiple such as 10 / 5 at 2 rather than rounding up.
        if (this.m_Constraint == GridLayoutGroup.Constraint.FixedColumnCount)
        {
          cellCountX = this.m_ConstraintCount;
          cellCountY = Mathf.CeilToInt((float) ((double) this.rectChildren.Count / (double) cellCountX - 0.001));
        }
        else if (this.m_Constraint == GridLayoutGroup.Constraint.FixedRowCount)
        {
          cellCountY = this.m_ConstraintCount;
          cellCountX = Mathf.CeilToInt((float) ((double) this.rectChildren.Count / (double) cellCountY - 0.001));
        }
        else
        {
          // In flexible mode, as many cells fit as the padded size allows, with a 0.001 tolerance.
          // For width 300, no padding, cell 90 and spacing 10: (300 + 10) / 100 = 3.1 gives 3. A
          // non-positive cell-plus-spacing gives no limit.
          if ((double) this.cellSize.x + (double) this.spacing.x <= 0.0)
            cellCountX = int.MaxValue;
          else
            cellCountX = Mathf.Max(1, Mathf.FloorToInt((float) (((double) x - (double) this.padding.horizontal + (double) this.spacing.x + 0.001) / ((double) this.cellSize.x + (double) this.spacing.x))));
          if ((double) this.cellSize.y + (double) this.spacing.y <= 0.0)
            cellCountY = int.MaxValue;
          else
            cellCountY = Mathf.Max(1, Mathf.FloorToInt((float) (((double) y - (double) this.padding.vertical + (double) this.spacing.y + 0.001) / ((double) this.cellSize.y + (double) this.spacing.y))));
        }
        // Corner order is UpperLeft, UpperRight, LowerLeft, LowerRight, so %2 gives right-side and
        // /2 gives bottom-side.
        int cornerX = (int) this.startCorner % 2;
        int cornerY = (int) this.startCorner / 2;
        int cellsPerMainAxis;
        int actualCellCountX;
        int actualCellCountY;
        if (this.startAxis == GridLayoutGroup.Axis.Horizontal)
        {
          cellsPerMainAxis = cellCountX;
          // Actual counts are clamped to the number of children, so a sparse grid is aligned by
          // the size it really uses.
          actualCellCountX = Mathf.Clamp(cellCountX, 1, this.rectChildren.Count);
          actualCellCountY = Mathf.Clamp(cellCountY, 1, Mathf.CeilToInt((float) this.rectChildren.Count / (float) cellsPerMainAxis));
        }
        else
        {
          cellsPerMainAxis = cellCountY;
          actualCellCountY = Mathf.Clamp(cellCountY, 1, this.rectChildren.Count);
          actualCellCountX = Mathf.Clamp(cellCountX, 1, Mathf.CeilToInt((float) this.rectChildren.Count / (float) cellsPerMainAxis));
        }
        // Cells plus the gaps between them; GetStartOffset aligns this block inside the padded
        // rect according to childAlignment.
        Vector2 requiredSpace = new Vector2((float) ((double) actualCellCountX * (double) this.cellSize.x + (double) (actualCellCountX - 1) * (double) this.spacing.x), (float) ((double) actualCellCountY * (double) this.cellSize.y + (double) (actualCellCountY - 1) * (double) this.spacing.y));
        Vector2 startOffset = new Vector2(this.GetStartOffset(0, requiredSpace.x), this.GetStartOffset(1, requiredSpace.y));
        for (int index = 0; index < this.rectChildren.Count; ++index)
        {
          int positionX;
          int positionY;
          if (this.startAxis == GridLayoutGroup.Axis.Horizontal)
          {
            // A horizontal start axis fills rows first. With 3 cells per row, index 4 lands in
            // column 1, row 1.
            positionX = index % cellsPerMainAxis;
            positionY = index / cellsPerMainAxis;
          }
          else
          {
            positionX = index / cellsPerMainAxis;
            positionY = index % cellsPerMainAxis;
          }
          // Mirrors the grid position when starting from a right or bottom corner.
          if (cornerX == 1)
            positionX = actualCellCountX - 1 - positionX;
          if (cornerY == 1)
            positionY = actualCellCountY - 1 - positionY;
          int middleRow = cellCountY / 2;
          // The row shift rises toward the middle and falls back symmetrically. With 5 rows
          // (middleRow 2) the multipliers are 0, 1, 2, 1, 0; with 4 rows they are 0, 1, 1, 0.
          float wedgeOffset = this.cellSize[0] * this.CellsStartOffset * (float)(positionY >= middleRow ? cellCountY - positionY - 1 : positionY);
          this.SetChildAlongAxis(this.rectChildren[index], 0, startOffset.x + wedgeOffset + (this.cellSize[0] + this.spacing[0]) * positionX, this.cellSize[0]);
          this.SetChildAlongAxis(this.rectChildren[index], 1, startOffset.y + (this.cellSize[1] + this.spacing[1]) * positionY, this.cellSize[1]);
        }
      }
    }
  }
}
