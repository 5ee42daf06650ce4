using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Cell of an inventory grid holding one item image. An item image dropped on the cell goes into
/// the inventory of the cell's image; an empty cell passes the drop on to its grid.
/// </summary>
public class InventoryPlace : MonoBehaviour, IDropHandler, IEventSystemHandler
{
    public GameObject imageInstance;

    public void OnDrop(PointerEventData eventData)
    {
        ItemImage own = this.imageInstance != null ? this.imageInstance.GetComponent<ItemImage>() : null;
        if (own == null || own.FromInventory == null)
        {
            IDropHandler grid = this.transform.parent != null ? this.transform.parent.GetComponentInParent<IDropHandler>() : null;
            if (grid != null)
            {
                grid.OnDrop(eventData);
            }
            return;
        }
        ItemImage dropped = eventData.pointerDrag != null ? eventData.pointerDrag.GetComponent<ItemImage>() : null;
        if (dropped == null || dropped == own || dropped.Removing)
        {
            return;
        }
        dropped.PutInInventory(own.FromInventory.Pool);
    }
}
