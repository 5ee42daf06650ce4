using System;
using Balance;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Icon of one inventory stack, of a worn or held item (FromAmmunition) or of an item shown for
/// information. It can be dragged onto the places that take items; a drag nobody takes puts the
/// image back where it was.
/// </summary>
public class ItemImage : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IDropHandler, IEventSystemHandler
{
    [SerializeField]
    private Image icon;

    [SerializeField]
    private Text amountText;

    [SerializeField]
    private Slider slider;

    [SerializeField]
    private Slider durabilitySlider;

    [SerializeField]
    private GameObject newMark;

    [SerializeField]
    private Button cancelButton;

    [SerializeField]
    private CanvasGroup group;

    [SerializeField]
    private DescriptionToolTip tooltip;

    public GameObject background;

    [HideInInspector]
    public bool undragable;

    /// <summary>
    /// Set when something else handles drops onto this image (CustomOnDropAction); the image then
    /// does not pass them on to its place.
    /// </summary>
    [HideInInspector]
    public bool cancelDrop;

    public Action<PointerEventData> CustomOnDropAction;

    public Action<Item> OnBeginDragAction;

    public Action<Item> OnEndDragAction;

    public Action UpdateAction;

    private Transform startParent;

    private Vector3 startPosition;

    private int startSibling;

    private bool dragging;

    private bool dragStarted;

    public ItemInstance Item { get; private set; }

    public ItemsPoolComponent FromInventory { get; private set; }

    public Ammunition FromAmmunition { get; private set; }

    /// <summary>
    /// The item has left for another pool; the image waits for its inventory to be redrawn.
    /// </summary>
    public bool Removing { get; private set; }

    public bool IsNew
    {
        get { return this.newMark.activeSelf; }
        set { this.newMark.SetActive(value); }
    }

    /// <summary>
    /// ammo is the ammunition the item is worn or held by, if any. The amount shows for stacks of
    /// more than one, or always with showAmount (a count of 0 included).
    /// </summary>
    public void Init(ItemInstance item, ItemsPoolComponent fromInventory, Ammunition ammo = null, bool showAmount = false, bool hideDurability = false)
    {
        this.Item = item;
        this.FromInventory = fromInventory;
        this.FromAmmunition = ammo;
        this.Removing = false;
        bool broken = item.item is Equipment && item.Durability <= 0.0;
        this.icon.sprite = broken && item.item.CustomBrokenIcon ? item.item.BrokenIcon.asset : item.item.Icon;
        this.amountText.text = item.Amount.ToString();
        this.amountText.SetActive(showAmount || item.Amount > 1);
        bool durable = !hideDurability && item.item is Equipment && item.item.maxDurability > 0.0;
        this.durabilitySlider.SetActive(durable);
        if (durable)
        {
            this.durabilitySlider.value = (float)(item.Durability / item.item.maxDurability);
        }
        this.tooltip.Text = broken && item.item.CustomBrokenTooltip ? LC.T(item.item.BrokenTooltip) : item.item.FullDescription;
        this.IsNew = item.isNew;
        this.cancelButton.SetActive(false);
        this.UpdateSlider(0f);
    }

    /// <summary>
    /// Progress of the item's use task, 0 hides the bar.
    /// </summary>
    public void UpdateSlider(float value)
    {
        this.slider.value = value;
        this.slider.SetActive(value > 0f);
    }

    public void AddListenerCancelButton(Action action)
    {
        this.cancelButton.SetActive(true);
        this.cancelButton.onClick.RemoveAllListeners();
        this.cancelButton.onClick.AddListener(() => action());
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (this.undragable || this.Removing || this.Item == null)
        {
            return;
        }
        this.dragging = true;
        this.dragStarted = true;
        this.startParent = this.transform.parent;
        this.startPosition = this.transform.position;
        this.startSibling = this.transform.GetSiblingIndex();
        // Moved over the whole canvas so it is drawn above every window while dragged, and lets
        // the pointer reach the places under it.
        Canvas canvas = this.GetComponentInParent<Canvas>();
        if (canvas != null)
        {
            this.transform.SetParent(canvas.transform);
            this.transform.SetAsLastSibling();
        }
        this.group.blocksRaycasts = false;
        if (this.OnBeginDragAction != null)
        {
            this.OnBeginDragAction(this.Item.item);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (this.dragging)
        {
            this.transform.position = eventData.position;
        }
    }

    /// <summary>
    /// The drop target, if any, has already had the item (and may have ended the drag).
    /// </summary>
    public void OnEndDrag(PointerEventData eventData)
    {
        if (!this.dragStarted)
        {
            return;
        }
        this.dragStarted = false;
        this.Drop();
        if (this.OnEndDragAction != null)
        {
            this.OnEndDragAction(this.Item.item);
        }
    }

    /// <summary>
    /// Drops onto this image go to CustomOnDropAction, or else to the place holding it.
    /// </summary>
    public void OnDrop(PointerEventData eventData)
    {
        if (this.CustomOnDropAction != null)
        {
            this.CustomOnDropAction(eventData);
            return;
        }
        if (this.cancelDrop || this.transform.parent == null)
        {
            return;
        }
        IDropHandler place = this.transform.parent.GetComponentInParent<IDropHandler>();
        if (place != null)
        {
            place.OnDrop(eventData);
        }
    }

    /// <summary>
    /// Ends the drag: the image goes back to its place, whatever the target does with the item.
    /// </summary>
    public void Drop()
    {
        if (!this.dragging)
        {
            return;
        }
        this.dragging = false;
        this.transform.SetParent(this.startParent);
        this.transform.SetSiblingIndex(this.startSibling);
        this.transform.position = this.startPosition;
        this.group.blocksRaycasts = true;
    }

    /// <summary>
    /// Puts the item into pool: worn outerwear is taken off into it, a stack of another pool moves
    /// there when it has room. An item already in pool just stays.
    /// </summary>
    public void PutInInventory(ItemsPool pool)
    {
        this.Drop();
        if (this.FromAmmunition != null && this.Item.item is Outerwear && this.FromAmmunition.CurrentOuterwear == this.Item.item)
        {
            this.FromAmmunition.DetachOuterwear(pool);
            this.Removing = true;
        }
        else if (this.FromInventory != null && this.FromInventory.Pool != pool && pool.HasFreeSlots(this.Item))
        {
            ItemInstance moved = new ItemInstance(this.Item);
            this.FromInventory.Pool.RemoveItem(this.Item);
            pool.AddItems(moved);
            this.Removing = true;
        }
        if (this.UpdateAction != null)
        {
            this.UpdateAction();
        }
    }

    /// <summary>
    /// Outerwear is put on hero, swapped with its wearer when another character wears it; another
    /// item starts its use task.
    /// </summary>
    public void UseItem(Hero hero)
    {
        this.Drop();
        if (this.Item.item is Outerwear)
        {
            if (this.FromAmmunition == null)
            {
                hero.Ammo.AttachOuterwear(this.Item, this.FromInventory.Pool);
            }
            else if (this.FromAmmunition != hero.Ammo)
            {
                Ammunition.SwapOuterwear(this.FromAmmunition, hero.Ammo);
            }
        }
        else if (this.Item.item.UseTask != null)
        {
            this.FromInventory.Pool.UseItems(this.Item, hero.Entity);
        }
        if (this.UpdateAction != null)
        {
            this.UpdateAction();
        }
    }

    public void DestroySelf()
    {
        this.Drop();
        this.Removing = true;
        Destroy(this.gameObject);
    }

    /// <summary>
    /// A drag still running when its window closes is cancelled.
    /// </summary>
    public void OnClose()
    {
        this.Drop();
    }
}
