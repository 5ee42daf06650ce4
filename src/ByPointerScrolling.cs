/*
 * Scrolls an inventory repeatedly, to the left or right as isOnLeft sets, while an item is dragged
 * over this element. Entering with a dragged ItemImage sets isMouseOver, and Update then scrolls
 * once per refreshPeriod. Leaving clears the flag.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ByPointerScrolling : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField]
    private CommonInventory inventory;
    [SerializeField]
    private float refreshPeriod = 1f;
    [SerializeField]
    private bool isOnLeft;
    private bool isMouseOver;
    private float timer;

    private void Update()
    {
        if (!isMouseOver)
            return;
        // The countdown uses unscaled time, so scrolling keeps going while timeScale is zero. The
        // timer keeps its leftover on exit: with refreshPeriod 1 and 0.4 left, re-entering scrolls
        // after 0.4 seconds.
        if ((this.timer -= Time.unscaledDeltaTime) <= 0.0)
        {
            this.timer = this.refreshPeriod;
            if (this.isOnLeft)
                this.inventory.ScrollLeftClick();
            else
                this.inventory.ScrollRightClick();
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Only a drag carrying an ItemImage starts scrolling; a plain hover does nothing.
        if (eventData == null || eventData.pointerDrag == null)
            return;
        ItemImage componentInChildren = eventData.pointerDrag.GetComponentInChildren<ItemImage>();
        if (componentInChildren == null)
            return;
        this.isMouseOver = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        this.isMouseOver = false;
    }
}
