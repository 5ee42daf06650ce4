using UnityEngine;

namespace UnityEngine.UI
{
  /// <summary>
  /// GridLayoutGroup that shifts each row horizontally by cellSize.x * CellsStartOffset * k, where
  /// k grows from both outer rows toward the middle.
  /// </summary>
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

    public override void SetLayoutHorizontal()
    {
      this.SetCellsAlongAxis(0);
    }

    public override void SetLayoutVertical()
    {
      this.SetCellsAlongAxis(1);
    }

    private void SetCellsAlongAxis(int axis)
    {
      // The horizontal pass only drives anchors and size. All positions are set in the vertical
      // pass, once both rect sizes are known.
      if (axis == 0)
      {
        for (int index = 0; index < this.rectChildren.Count; ++index)
        {
          RectTransform rectChild = this.rectChildren[index];
          this.m_Tracker.Add(this, rectChild, DrivenTransformProperties.Anchors | DrivenTransformProperties.AnchoredPosition | DrivenTransformProperties.SizeDelta);
          rectChild.anchorMin = Vector2.up;
          rectChild.anchorMax = Vector2.up;
          rectChild.sizeDelta = this.cellSize;
        }
      }
      else
      {
        float x = this.rectTransform.rect.size.x;
        float y = this.rectTransform.rect.size.y;
        int num1;
        int num2;
        if (this.m_Constraint == GridLayoutGroup.Constraint.FixedColumnCount)
        {
          num1 = this.m_ConstraintCount;
          // The -0.001 keeps an exact multiple from rounding up to an extra row.
          num2 = Mathf.CeilToInt((float) ((double) this.rectChildren.Count / (double) num1 - 0.001));
        }
        else if (this.m_Constraint == GridLayoutGroup.Constraint.FixedRowCount)
        {
          num2 = this.m_ConstraintCount;
          num1 = Mathf.CeilToInt((float) ((double) this.rectChildren.Count / (double) num2 - 0.001));
        }
        else
        {
          if ((double) this.cellSize.x + (double) this.spacing.x <= 0.0)
            num1 = int.MaxValue;
          else
            num1 = Mathf.Max(1, Mathf.FloorToInt((float) (((double) x - (double) this.padding.horizontal + (double) this.spacing.x + 0.001) / ((double) this.cellSize.x + (double) this.spacing.x))));
          if ((double) this.cellSize.y + (double) this.spacing.y <= 0.0)
            num2 = int.MaxValue;
          else
            num2 = Mathf.Max(1, Mathf.FloorToInt((float) (((double) y - (double) this.padding.vertical + (double) this.spacing.y + 0.001) / ((double) this.cellSize.y + (double) this.spacing.y))));
        }
        // Bit 0 of startCorner flips the columns, bit 1 flips the rows.
        int num3 = (int) this.startCorner % 2;
        int num4 = (int) this.startCorner / 2;
        int num5;
        int num6;
        int num7;
        if (this.startAxis == GridLayoutGroup.Axis.Horizontal)
        {
          num5 = num1;
          num6 = Mathf.Clamp(num1, 1, this.rectChildren.Count);
          num7 = Mathf.Clamp(num2, 1, Mathf.CeilToInt((float) this.rectChildren.Count / (float) num5));
        }
        else
        {
          num5 = num2;
          num7 = Mathf.Clamp(num2, 1, this.rectChildren.Count);
          num6 = Mathf.Clamp(num1, 1, Mathf.CeilToInt((float) this.rectChildren.Count / (float) num5));
        }
        Vector2 vector2_1 = new Vector2((float) ((double) num6 * (double) this.cellSize.x + (double) (num6 - 1) * (double) this.spacing.x), (float) ((double) num7 * (double) this.cellSize.y + (double) (num7 - 1) * (double) this.spacing.y));
        Vector2 vector2_2 = new Vector2(this.GetStartOffset(0, vector2_1.x), this.GetStartOffset(1, vector2_1.y));
        for (int index = 0; index < this.rectChildren.Count; ++index)
        {
          int num8;
          int num9;
          if (this.startAxis == GridLayoutGroup.Axis.Horizontal)
          {
            num8 = index % num5;
            num9 = index / num5;
          }
          else
          {
            num8 = index / num5;
            num9 = index % num5;
          }
          if (num3 == 1)
            num8 = num6 - 1 - num8;
          if (num4 == 1)
            num9 = num7 - 1 - num9;
          int num10 = num2 / 2;
          // Example: with 5 rows, rows 0 to 4 get k = 0, 1, 2, 1, 0.
          float num11 = this.cellSize[0] * this.CellsStartOffset * (float)(num9 >= num10 ? num2 - num9 - 1 : num9);
          this.SetChildAlongAxis(this.rectChildren[index], 0, vector2_2.x + num11 + (this.cellSize[0] + this.spacing[0]) * num8, this.cellSize[0]);
          this.SetChildAlongAxis(this.rectChildren[index], 1, vector2_2.y + (this.cellSize[1] + this.spacing[1]) * num9, this.cellSize[1]);
        }
      }
    }
  }
}
