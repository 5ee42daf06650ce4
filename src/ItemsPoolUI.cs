/*
 * Show subscribes Refresh to the pool's change event and draws the grid once; Hide and OnDestroy
 * unsubscribe, so the grid follows one pool at a time. Each redraw throws away all cells under
 * content and builds them again as InventoryPlace objects, with an item image in the first ones. A
 * drop reaches OnDrop directly, or through an empty cell that forwards it to this parent.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Grid of the items of one pool in the exchange window, redrawn whenever the pool changes. An
/// item image dropped on it moves into this pool.
/// </summary>
public class ItemsPoolUI : MonoBehaviour, IDropHandler, IEventSystemHandler
{
    [SerializeField]
    private ItemImage itemImagePrefab;

    [SerializeField]
    private GameObject content;

    private int slotsCount;

    public ItemsPoolComponent Pool { get; private set; }

    /// <summary>
    /// Shows at least slotsCount cells, more when the pool holds more stacks.
    /// </summary>
    public void Show(ItemsPoolComponent pool, int slotsCount)
    {
        // Unsubscribes from the previous pool first, otherwise the old pool would keep redrawing
        // this grid.
        this.Hide();
        this.Pool = pool;
        this.slotsCount = slotsCount;
        pool.Pool.OnItemsPoolChanged += this.Refresh;
        this.Refresh(pool.Pool.ReadableItems);
    }

    public void Hide()
    {
        if (this.Pool != null)
        {
            this.Pool.Pool.OnItemsPoolChanged -= this.Refresh;
        }
        this.Pool = null;
        this.content.transform.DestroyAllChildren();
    }

    public void OnDrop(PointerEventData eventData)
    {
        if (this.Pool == null || eventData.pointerDrag == null)
        {
            return;
        }
        ItemImage dropped = eventData.pointerDrag.GetComponent<ItemImage>();
        // Ignores an image already leaving for another pool, and a stack dragged back onto its own
        // grid.
        if (dropped == null || dropped.Removing || dropped.FromInventory == this.Pool)
        {
            return;
        }
        dropped.PutInInventory(this.Pool.Pool);
    }

    private void OnDestroy()
    {
        if (this.Pool != null)
        {
            this.Pool.Pool.OnItemsPoolChanged -= this.Refresh;
        }
    }

    private void Refresh(ReadOnlyCollection<ItemInstance> items)
    {
        this.content.transform.DestroyAllChildren();
        // Stacks with a zero amount take no cell. With slotsCount 12 and 3 non-empty stacks there
        // are 12 cells, the first 3 holding images; with 15 stacks there are 15 cells.
        ItemInstance[] shown = items.Where(item => item.Amount > 0).ToArray();
        for (int i = 0; i < Math.Max(this.slotsCount, shown.Length); i++)
        {
            // A cell left without an image passes drops up to this grid.
            GameObject place = new GameObject("Place", typeof(RectTransform), typeof(InventoryPlace));
            place.SetParent(this.content);
            place.transform.localScale = Vector3.one;
            if (i >= shown.Length)
            {
                continue;
            }
            ItemImage image = Instantiate(this.itemImagePrefab);
            image.SetParent(place);
            image.transform.localPosition = Vector3.zero;
            image.transform.localScale = Vector3.one;
            image.Init(shown[i], this.Pool);
            // Links the cell to its image, so a drop on the cell goes to the image's inventory.
            place.GetComponent<InventoryPlace>().imageInstance = image.gameObject;
        }
    }
}
