/*
 * A tool slot showing a tool's repair icons, durability slider and frames for repair, selection
 * and in-use states; Init fills it from an item and Reset empties it. Dragging makes a copy from
 * fakeDragItem that follows the pointer and is destroyed on drag end, on disable or on losing
 * focus, while this slot stops blocking raycasts. Clicks and drags are ignored while
 * RepairWindow.isRepairing is set, and callers hook in through the OnClick, SetCurrentItem,
 * ResetWindow and SelectionAction delegates.
 */
using System;
using System.Collections.Generic;
using UniLinq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ToolItemImage : MonoBehaviour, IPointerEnterHandler, IEventSystemHandler, IPointerExitHandler, IDragHandler, IBeginDragHandler, IEndDragHandler
{
  [SerializeField]
  private CanvasGroup group;
  [SerializeField]
  private Image icon;
  [SerializeField]
  private Image iconDark;
  [SerializeField]
  private Image sliderImage;
  [SerializeField]
  private Slider slider;
  [SerializeField]
  private Image frame;
  [SerializeField]
  private Image frameRepair;
  [SerializeField]
  private Image frameSelection;
  [SerializeField]
  private Image brokenIcon;
  /// <summary>
  /// Chooses the drag branch: in the repair window the copy sits under this slot's parent and
  /// ResetWindow runs; elsewhere it goes under dragParent and the item is selected.
  /// </summary>
  [SerializeField]
  private bool isInRepairWindow;
  [SerializeField]
  private Image inUseIcon;
  [SerializeField]
  private TutorialTooltipPlace tooltipPlace;
  private bool isMouseOver;
  private bool isInUse;
  [SerializeField]
  private float fadeTime = 2f;
  [SerializeField]
  private float dissapiarFadeTime = 1f;
  [SerializeField]
  private ToolItemImage fakeDragItem;
  /// <summary>
  /// Non-null while a drag copy exists; OnBeginDrag refuses to start another.
  /// </summary>
  private ToolItemImage fakeObj;
  private ItemInstance item;
  private Vector3 previousPos;
  private Transform previousParent;
  private bool isDragging;

  public Action OnClick;

  public Action<ToolItemImage> SetCurrentItem;

  public Action ResetWindow;

  public Action SelectionAction;

  [HideInInspector]
  public GameObject dragParent;

  public bool IsInUse
  {
    get => this.isInUse;
    set
    {
      // In-use slots cannot start a drag, and RepairWindow.OnDrop refuses them.
      this.inUseIcon.gameObject.SetActive(value);
      this.isInUse = value;
    }
  }

  public bool IsBlocked => RepairWindow.isRepairing;

  public ItemInstance Item => this.item;

  public Transform Parent
  {
    get => this.transform.parent;
    set => this.transform.SetParent(value);
  }

  private void Awake() => this.GetComponent<DescriptionToolTip>().Text = LC.T("empty_cell");

  public void Init(ItemInstance curItem)
  {
    this.item = curItem;
    if (this.tooltipPlace != null)
      this.tooltipPlace.placeName = "tool_" + curItem.item.name;
    if (this.frameSelection != null)
      this.frameSelection.gameObject.SetActive(false);
    if (this.item == null)
      return;
    this.icon.sprite = ((ToolWeapon) this.item.item).repairIcon;
    this.iconDark.sprite = ((ToolWeapon) this.item.item).repairIconBroken;
    this.brokenIcon.gameObject.SetActive(true);
    this.iconDark.gameObject.SetActive(true);
    this.GetComponent<DescriptionToolTip>().Text = this.item.item.FullDescription;
    bool flag = false;
    // Recipe lookup here passes a null character description, unlike RepairWindow.LoadTool, which
    // passes its character's.
    List<ItemInstance> recipes = ((ToolWeapon) this.item.item).GetRepairRecipe((Balance.CharacterDescription) null).ToList<ItemInstance>();
    if (recipes.Count == 0)
      flag = true;
    // flag ends true if the recipe is empty or any ingredient is short; once true it stays true.
    foreach (ItemInstance recipe in recipes)
    {
      int amount = R.game.world.squad.Items.ReadableItems.FindAll(itemC => itemC.item == recipe.item).Sum<ItemInstance>(itemC => itemC.Amount);
      if (!flag)
        flag = amount < recipe.Amount;
    }
    // Repair frame shows only when every ingredient is covered and durability is below maximum,
    // e.g. 40 of 100 with all ingredients in stock.
    this.RepairFrame(!flag && this.item.Durability < this.item.item.maxDurability);
    this.slider.value = (float) (this.item.Durability / this.item.item.maxDurability);
  }

  public void UpdateSlider(float value) => this.slider.value = value;

  /// <summary>
  /// Slider clamps the result to its range, so repeated increases stop at the maximum.
  /// </summary>
  public void IncreaseSlider(float value) => this.slider.value += value;

  public float SliderValue => this.slider.value;

  public void OnItemClick()
  {
    if (this.IsBlocked)
      return;
    if (this.SetCurrentItem != null)
      this.SetCurrentItem(this);
    this.Selection();
    if (this.OnClick == null)
      return;
    this.OnClick();
  }

  public void OnBeginDrag(PointerEventData eventData)
  {
    // No drag starts during a repair, on an empty or in-use slot, or while an earlier copy still
    // exists.
    if (this.IsBlocked || this.item == null || this.isInUse || this.fakeObj != null)
      return;
    // This slot stops catching raycasts until OnEndDrag or RepairWindow restores it.
    this.group.blocksRaycasts = false;
    this.fakeObj = UnityEngine.Object.Instantiate<ToolItemImage>(this.fakeDragItem);
    ToolItemImage component = this.fakeObj.gameObject.GetComponent<ToolItemImage>();
    // The copy is a ToolItemImage initialised with the same item, so it shows the same icons and
    // slider.
    component.Init(this.item);
    this.isDragging = true;
    if (this.isInRepairWindow)
    {
      this.fakeObj.SetParent(this.gameObject.transform.parent);
      this.fakeObj.transform.position = this.transform.position;
      // Dragging the tool out of the repair window clears that window through the delegate
      // RepairWindow sets to its Reset.
      if (this.ResetWindow != null)
        this.ResetWindow();
    }
    else
    {
      this.fakeObj.SetParent(this.dragParent);
      this.fakeObj.transform.position = this.transform.position;
      if (this.SetCurrentItem != null)
        this.SetCurrentItem(this);
      this.Selection();
    }
  }

  public void OnDrag(PointerEventData eventData)
  {
    if (this.IsBlocked || this.fakeObj == null || this.isInUse)
      return;
    this.fakeObj.transform.position = eventData.position;
  }

  public void OnEndDrag(PointerEventData eventData)
  {
    if (this.IsBlocked || this.isInUse)
      return;
    // eventData is not read here, so OnApplicationFocus can call this with null.
    this.group.blocksRaycasts = true;
    if (this.fakeObj != null)
      UnityEngine.Object.Destroy(this.fakeObj.gameObject);
    SingletonComponent<SoundManager>.Instance.PlaySound(B.gameSettings.soundSettings.buttonClickSound);
    this.isDragging = false;
  }

  public void BlockRaycast(bool block) => this.group.blocksRaycasts = block;

  public void Reset()
  {
    // Clearing item makes later drags and click sounds do nothing until Init runs again.
    this.item = (ItemInstance) null;
    if (this.frameSelection != null)
      this.frameSelection.gameObject.SetActive(false);
    this.frameRepair.gameObject.SetActive(false);
    this.frame.gameObject.SetActive(true);
    this.brokenIcon.gameObject.SetActive(false);
    this.iconDark.gameObject.SetActive(false);
    this.slider.value = 0.0f;
    this.GetComponent<DescriptionToolTip>().Text = LC.T("empty_cell");
  }

  /// <summary>
  /// Losing focus mid-drag ends the drag so the copy does not remain on screen.
  /// </summary>
  private void OnApplicationFocus(bool hasFocus)
  {
    if (hasFocus || !this.isDragging)
      return;
    this.OnEndDrag((PointerEventData) null);
  }

  public void RepairFrame(bool enable)
  {
    this.frameRepair.gameObject.SetActive(enable);
    this.frame.gameObject.SetActive(!enable);
  }

  private void Selection()
  {
    if (this.SelectionAction != null)
      this.SelectionAction();
    if (this.frameSelection == null)
      return;
    this.frameSelection.gameObject.SetActive(true);
  }

  public void Unselect()
  {
    if (this.frameSelection == null)
      return;
    this.frameSelection.gameObject.SetActive(false);
  }

  private void Update()
  {
    // Plays a click sound when either mouse button goes down while the pointer is over a slot that
    // holds an item.
    if (!Input.GetMouseButtonDown(0) && !Input.GetMouseButtonDown(1) || !this.isMouseOver || this.item == null)
      return;
    SingletonComponent<SoundManager>.Instance.PlaySound(B.gameSettings.soundSettings.buttonClickSound);
  }

  private void OnDisable()
  {
    if (this.fakeObj == null)
      return;
    UnityEngine.Object.Destroy(this.fakeObj.gameObject);
  }

  public void OnPointerEnter(PointerEventData eventData) => this.isMouseOver = true;

  public void OnPointerExit(PointerEventData eventData) => this.isMouseOver = false;
}
