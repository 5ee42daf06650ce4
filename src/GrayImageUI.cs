/*
 * Saves the Graphic's color when gray is turned on, shows its luma gray, and puts the saved color
 * back when gray is turned off.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the Graphic of this object in shades of gray while IsGray is set, keeping its alpha.
/// </summary>
[RequireComponent(typeof(Graphic))]
public class GrayImageUI : MonoBehaviour
{
    private Graphic graphic;
    private Color originalColor;
    private bool isGray;

    public bool IsGray
    {
        get { return this.isGray; }
        set
        {
            if (this.graphic == null)
            {
                this.graphic = GetComponent<Graphic>();
            }
            // Only a change of state acts, so setting true twice cannot save the gray itself as
            // the original color.
            if (value && !this.isGray)
            {
                this.originalColor = this.graphic.color;
                // Rec. 601 luma weights; pure red (1,0,0) gives gray 0.299.
                float gray = 0.299f * this.originalColor.r + 0.587f * this.originalColor.g + 0.114f * this.originalColor.b;
                this.graphic.color = new Color(gray, gray, gray, this.originalColor.a);
            }
            else if (!value && this.isGray)
            {
                // A color set on the graphic while gray is overwritten here.
                this.graphic.color = this.originalColor;
            }
            this.isGray = value;
        }
    }
}
