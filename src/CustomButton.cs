using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Button that clicks on any of the mouse buttons in clickButtonsType (the left one by default).
/// </summary>
public class CustomButton : Button
{
    public List<PointerEventData.InputButton> clickButtonsType = new List<PointerEventData.InputButton> { PointerEventData.InputButton.Left };

    public override void OnPointerClick(PointerEventData eventData)
    {
        if (this.clickButtonsType.Contains(eventData.button) && IsActive() && IsInteractable())
        {
            onClick.Invoke();
        }
    }
}
