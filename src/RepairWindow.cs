/*
 * Drives a repair panel: Start builds itemImagePlaceCount paired slots for required and in-stock
 * ingredients, and LoadTool, called directly or from OnDrop, fills them from a tool's repair
 * recipe and the squad's stock. The craft button is enabled only when the tool needs repair and
 * every ingredient is covered. RepairClick starts the Repairing coroutine, which passes the repair
 * to RepairItem, plays the button and sound, raises the tool sliders and then restores input,
 * pause and sound state. The static isRepairing flag is set for that sequence and makes LoadTool
 * and ToolItemImage ignore clicks and drags. Assigning TaskHolder greys the panel when it is null
 * and restores normal materials otherwise.
 */
using Balance;
using System;
using System.Collections;
using System.Collections.Generic;
using UniLinq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class RepairWindow : MonoBehaviour, IDropHandler, IEventSystemHandler
{
  /// <summary>
  /// Slots created per row in Start; Parenting indexes places up to 2, so this must be at least 3.
  /// </summary>
  [SerializeField]
  private int itemImagePlaceCount = 3;
  /// <summary>
  /// Seconds UpdateSlider takes to raise a slider by a full 1.0, measured in unscaled time.
  /// </summary>
  [SerializeField]
  private float updateTime = 2f;
  [SerializeField]
  private float repairedSliderValue = 0.4f;
  [SerializeField]
  private ToolItemImage toolImage;
  [SerializeField]
  private ItemImage resipeItemImage;
  [SerializeField]
  private GameObject requiredContent;
  [SerializeField]
  private GameObject inStockContent;
  [SerializeField]
  private GameObject itemImagePlace;
  [SerializeField]
  private CraftButtonUI craftButton;
  [SerializeField]
  private Image playCircleButton;
  [SerializeField]
  private Text craftButtonText;
  [SerializeField]
  private Text underButtonText;
  [SerializeField]
  private Text repairWindowCaption;
  [SerializeField]
  private string repairWindowCaptionText;
  [SerializeField]
  private Text requiredItemCaption;
  [SerializeField]
  private string requiredItemCaptionText;
  [SerializeField]
  private Text inStockItemCaption;
  [SerializeField]
  private string inStockItemCaptionText;
  [SerializeField]
  private string canNotBeRepaired;
  [SerializeField]
  private string chooseTool;
  [SerializeField]
  private string findWorkbench;
  [SerializeField]
  private string repairInProgress;
  [SerializeField]
  private Animator repairedAnimator;
  [SerializeField]
  private Material greyScale;
  [SerializeField]
  private Image headerImage;
  [SerializeField]
  private Image frameImage;
  [SerializeField]
  private Image bottomImage;
  [SerializeField]
  private Image dotsImage;
  [SerializeField]
  private Image upperLine;
  [SerializeField]
  private Image bottomLine;
  [SerializeField]
  private Image connectionLine;
  private List<GameObject> requiredPlaces = new List<GameObject>();
  private List<ItemImage> requiredItems = new List<ItemImage>();
  private List<GameObject> inStockPlaces = new List<GameObject>();
  private List<ItemImage> inStockItems = new List<ItemImage>();
  [SerializeField]
  private Color greyTextColor = new Color(0.55f, 0.55f, 0.55f, 1f);
  [SerializeField]
  private Color normalTextColor = new Color(0.0f, 0.92f, 1f, 1f);
  private float itemPlaceScale = 0.9f;
  /// <summary>
  /// Starts from the tool's NeedRepair in LoadTool and only turns false afterwards, when the recipe
  /// is empty or any ingredient is short.
  /// </summary>
  private bool canBeRepaired = true;

  public System.Action UpdateAction;

  /// <summary>
  /// Repairing and UpdateSlider update this image's frame and slider as well as toolImage's, so it
  /// must be assigned before RepairClick.
  /// </summary>
  [HideInInspector]
  public ToolItemImage currentToolItemImage;

  private ItemInstance currentItem;

  private ITaskHolder taskHolder;

  /// <summary>
  /// Its Description selects the repair recipe; a null character passes a null description.
  /// </summary>
  public CharacterEntity character;

  /// <summary>
  /// True while Repairing runs; read by LoadTool and ToolItemImage.IsBlocked, and cleared again in
  /// OnEnable.
  /// </summary>
  public static bool isRepairing;

  private AudioSource source;

  public ITaskHolder TaskHolder
  {
    get => this.taskHolder;
    set
    {
      this.taskHolder = value;
      this.EnableRapairWindow(this.taskHolder != null);
    }
  }

  private void Start()
  {
    for (int index = 0; index < this.itemImagePlaceCount; ++index)
    {
      this.requiredPlaces.Add(this.CreateItemPlace(this.requiredContent));
      this.inStockPlaces.Add(this.CreateItemPlace(this.inStockContent));
    }
    this.Reset();
    this.repairWindowCaption.text = LC.T(this.repairWindowCaptionText);
    this.requiredItemCaption.text = LC.T(this.requiredItemCaptionText);
    this.inStockItemCaption.text = LC.T(this.inStockItemCaptionText);
  }

  private GameObject CreateItemPlace(GameObject parent)
  {
    GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.itemImagePlace);
    gameObject.transform.SetParent(parent);
    gameObject.transform.position = Vector3.zero;
    gameObject.transform.localScale = new Vector3(this.itemPlaceScale, this.itemPlaceScale, this.itemPlaceScale);
    return gameObject;
  }

  private void CheckDurability(ItemInstance itemToCheck)
  {
    if (itemToCheck.NeedRepair && this.canBeRepaired)
    {
      this.toolImage.RepairFrame(true);
    }
    else
    {
      this.toolImage.RepairFrame(false);
      this.canBeRepaired = false;
    }
  }

  /// <summary>
  /// Deactivating the object stops the Repairing coroutine without clearing the flag, so it is
  /// cleared here to unblock LoadTool and the tool slots.
  /// </summary>
  private void OnEnable() => RepairWindow.isRepairing = false;

  private void EnableRapairWindow(bool enable)
  {
    // Disabled shows grey captions and the greyScale material; a null material returns each image
    // to its default UI material.
    this.requiredItemCaption.color = !enable ? this.greyTextColor : this.normalTextColor;
    this.inStockItemCaption.color = !enable ? this.greyTextColor : this.normalTextColor;
    this.headerImage.material = !enable ? this.greyScale : (Material) null;
    this.frameImage.material = !enable ? this.greyScale : (Material) null;
    this.bottomImage.material = !enable ? this.greyScale : (Material) null;
    this.dotsImage.material = !enable ? this.greyScale : (Material) null;
    this.upperLine.material = !enable ? this.greyScale : (Material) null;
    this.bottomLine.material = !enable ? this.greyScale : (Material) null;
    this.connectionLine.material = !enable ? this.greyScale : (Material) null;
    this.EnablePlaces(this.inStockPlaces, enable);
    this.EnablePlaces(this.requiredPlaces, enable);
    this.EnableGameObject(this.toolImage.gameObject, enable);
  }

  private void EnablePlaces(List<GameObject> places, bool enable)
  {
    List<GameObject>.Enumerator enumerator = places.GetEnumerator();
    try
    {
      while (enumerator.MoveNext())
      {
        GameObject current = enumerator.Current;
        Image component = current.gameObject.GetComponent<Image>();
        if (component != null)
          component.material = !enable ? this.greyScale : (Material) null;
      }
    }
    finally
    {
      enumerator.Dispose();
    }
  }

  private void EnableGameObject(GameObject go, bool enable)
  {
    foreach (Image componentsInChild in go.GetComponentsInChildren<Image>())
      componentsInChild.material = !enable ? this.greyScale : (Material) null;
  }

  /// <summary>
  /// This unmutes game sounds whenever the window is disabled, which covers a repair cut off before
  /// its own unmute.
  /// </summary>
  private void OnDisable() => SceneObj<GamePanel>.SceneInstance.MuteGameSounds(false, 0.0f);

  /// <summary>
  /// Slot is chosen by recipe item name: Tape to 0, Grindstone to 1, Boards to 2, anything else to
  /// 0, so the same index is used in the required and in-stock rows.
  /// </summary>
  private GameObject Parenting(
    ItemImage itemImage,
    ItemInstance item,
    List<GameObject> places)
  {
    if (item.item.name == "Tape")
    {
      itemImage.SetParent(places[0]);
      return places[0];
    }
    if (item.item.name == "Grindstone")
    {
      itemImage.SetParent(places[1]);
      return places[1];
    }
    if (item.item.name == "Boards")
    {
      itemImage.SetParent(places[2]);
      return places[2];
    }
    itemImage.SetParent(places[0]);
    return places[0];
  }

  public void LoadTool(ItemInstance tool)
  {
    // Nothing loads during a repair or when the tool is the equipped ToolItem of any squad
    // character.
    if (RepairWindow.isRepairing || R.game.world.squad.Characters.Select<CharacterEntity, ItemInstance>(x => x.Ammo.ToolItem).ToList<ItemInstance>().Contains<ItemInstance>(tool))
      return;
    // Reset runs before the null check, so passing null simply empties the window.
    this.Reset();
    if (tool == null)
      return;
    this.craftButton.gameObject.SetActive(this.taskHolder != null);
    this.underButtonText.gameObject.SetActive(this.taskHolder == null);
    this.currentItem = tool;
    this.toolImage.Init(this.currentItem);
    // A drag started from toolImage calls this to clear the window.
    this.toolImage.ResetWindow = new System.Action(this.Reset);
    this.canBeRepaired = tool.NeedRepair;
    // The item must be a ToolWeapon or the cast throws.
    List<ItemInstance> resipes = ((ToolWeapon) this.currentItem.item).GetRepairRecipe(this.character?.Description).ToList<ItemInstance>();
    // An empty recipe shows the canNotBeRepaired text, and the loop below then creates no images.
    if (resipes.Count == 0)
    {
      this.canBeRepaired = false;
      this.ShowCraftButton(false);
      this.underButtonText.text = LC.T(this.canNotBeRepaired);
    }
    // Slots and tool image get normal materials here even when Reset greyed them for a missing
    // task holder.
    this.EnablePlaces(this.inStockPlaces, true);
    this.EnablePlaces(this.requiredPlaces, true);
    this.EnableGameObject(this.toolImage.gameObject, true);
    for (int index = 0; index < resipes.Count; ++index)
    {
      ItemInstance curItem = resipes[index];
      // Each recipe entry gets two images: the required amount in the required row and the squad's
      // total in the matching in-stock slot.
      ItemImage itemImage = UnityEngine.Object.Instantiate<ItemImage>(this.resipeItemImage);
      this.Parenting(itemImage, curItem, this.requiredPlaces);
      itemImage.transform.localPosition = Vector3.zero;
      itemImage.Init(curItem, (ItemsPoolComponent) null, (Ammunition) null, true, true);
      itemImage.undragable = true;
      itemImage.background.SetActive(false);
      this.requiredItems.Add(itemImage);
      // Sums every squad stack of the same item, e.g. stacks of 2 and 3 give 5.
      int amount = R.game.world.squad.Items.ReadableItems.FindAll(item => item.item == curItem.item).Sum<ItemInstance>(item => item.Amount);
      // Once false, later ingredients cannot turn it back; with 5 owned and 6 required the tool
      // cannot be repaired.
      if (this.canBeRepaired)
        this.canBeRepaired = curItem.Amount <= amount;
      ItemInstance itemInstance = new ItemInstance(curItem.item, amount);
      itemImage = UnityEngine.Object.Instantiate<ItemImage>(this.resipeItemImage);
      GameObject go = this.Parenting(itemImage, curItem, this.inStockPlaces);
      ItemImagePlaceRepairWindow component = go.GetComponent<ItemImagePlaceRepairWindow>();
      component.RedBack(amount < curItem.Amount);
      itemImage.transform.localPosition = Vector3.zero;
      itemImage.Init(itemInstance, (ItemsPoolComponent) null, (Ammunition) null, true, true);
      itemImage.undragable = true;
      itemImage.background.SetActive(false);
      this.inStockItems.Add(itemImage);
    }
    // Craft button is enabled only if the tool needed repair and every ingredient is covered.
    this.EnableCraftButton(this.canBeRepaired);
  }

  public void OnDrop(PointerEventData eventData)
  {
    ToolItemImage component = eventData.pointerDrag.GetComponent<ToolItemImage>();
    if (!(component != null) || component.IsInUse)
      return;
    this.LoadTool(component.Item);
  }

  public void Reset()
  {
    // Places and tool image are greyed unless a task holder is set, and the hint text is
    // chooseTool with a holder and findWorkbench without.
    this.EnablePlaces(this.inStockPlaces, this.taskHolder != null);
    this.EnablePlaces(this.requiredPlaces, this.taskHolder != null);
    this.EnableGameObject(this.toolImage.gameObject, this.taskHolder != null);
    if (this.taskHolder != null)
      this.underButtonText.text = LC.T(this.chooseTool);
    else
      this.underButtonText.text = LC.T(this.findWorkbench);
    this.ShowCraftButton(false);
    foreach (ItemImage inStockItem in this.inStockItems)
      UnityEngine.Object.Destroy(inStockItem.gameObject);
    this.inStockItems.Clear();
    foreach (ItemImage requiredItem in this.requiredItems)
      UnityEngine.Object.Destroy(requiredItem.gameObject);
    this.requiredItems.Clear();
    this.toolImage.Reset();
    foreach (GameObject inStockPlace in this.inStockPlaces)
      inStockPlace.GetComponent<ItemImagePlaceRepairWindow>().RedBack(false);
  }

  private void EnableCraftButton(bool enable)
  {
    this.craftButton.Enable(enable);
  }

  public void ShowCraftButton(bool show)
  {
    this.craftButton.Show(show);
    this.underButtonText.gameObject.SetActive(!show);
  }

  public void RepairClick() => this.StartCoroutine(this.Repairing());

  private IEnumerator Repairing()
  {
    RepairWindow.isRepairing = true;
    Task repairTask = ((ToolWeapon) this.currentItem.item).RepairTask;
    Hero hero = SceneObj<CharacterMoveController>.SceneInstance.CurrentCharacter;
    if (repairTask == null)
      yield break;
    ItemData repairData = new ItemData();
    repairData.itemName = this.currentItem.item.name;
    List<ItemInstance> items = new List<ItemInstance>();
    items = ToolsWindow.AllTools(SceneObj<CharacterMoveController>.SceneInstance.CurrentCharacter.Entity).FindAll(i => i.item.name == repairData.itemName);
    // The name is suffixed with '#' and this item's index among the current character's tools of
    // that name, e.g. the second of two matching tools gives name#1; an item not in that list
    // gives #-1.
    repairData.itemName = repairData.itemName + "#" + items.FindIndex(i => i == this.currentItem);
    R.game.regime.RepairItem(hero, repairData);
    TaskInstance task = new TaskInstance(repairTask, this.taskHolder);
    // Game sounds are muted and Pause(false, false) called for the sequence; the end of the
    // coroutine unmutes and calls Pause(true, false) unless a tutorial is selected.
    SceneObj<GamePanel>.SceneInstance.MuteGameSounds(true, 0.0f);
    SceneObj<GamePanel>.SceneInstance.Pause(false, false);
    // The tool image stops taking raycasts until the sequence ends, so it receives no pointer
    // events meanwhile.
    this.toolImage.BlockRaycast(false);
    this.craftButton.Play();
    // Waits for the craft button animation on layer 0 to reach normalizedTime 1, the end of its
    // first loop.
    yield return new WaitUntil(() => this.craftButton.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0);
    // Then waits until the hero has no active task or it has completed.
    yield return new WaitUntil(() => hero.Entity.ActiveTask == null || hero.Entity.ActiveTask.IsCompleted);
    this.source = AudioSourceCreator.Create3DAudioSource();
    this.source.spatialBlend = 0.0f;
    SingletonComponent<SoundManager>.Instance.PlaySound(this.source, B.gameSettings.soundSettings.repairSound, false);
    yield return this.UpdateSlider();
    this.repairedAnimator.SetBool("isDone", true);
    yield return new WaitForSeconds(this.repairedAnimator.GetCurrentAnimatorClipInfo(0)[0].clip.length);
    this.craftButton.gameObject.SetActive(false);
    this.craftButton.Enable(false);
    this.craftButton.gameObject.SetActive(true);
    this.toolImage.RepairFrame(false);
    this.currentToolItemImage.RepairFrame(false);
    this.underButtonText.text = LC.T(this.chooseTool);
    this.repairedAnimator.SetBool("isDone", false);
    // Waits until the repair sound has finished before destroying its source.
    yield return new WaitWhile(() => this.source.isPlaying);
    UnityEngine.Object.Destroy(this.source.gameObject);
    this.source = (AudioSource) null;
    this.toolImage.BlockRaycast(true);
    if (!MainMenuScene.TutorialSelected)
      SceneObj<GamePanel>.SceneInstance.Pause(true, false);
    SceneObj<GamePanel>.SceneInstance.MuteGameSounds(false, 0.0f);
    RepairWindow.isRepairing = false;
  }

  /// <summary>
  /// Adds Time.unscaledDeltaTime / updateTime each frame to both sliders, so the rise runs while
  /// timeScale is 0 and a full 1.0 takes updateTime seconds; with updateTime 2 a slider at 0.4
  /// reaches 1.0 after about 1.2 seconds. The loop ends once toolImage's slider reaches 1.0.
  /// </summary>
  private IEnumerator UpdateSlider()
  {
    bool repaired = false;
    float time = 0.0f;
    while (time <= this.updateTime && this.toolImage.SliderValue < 1.0)
    {
      if (this.toolImage.SliderValue > this.repairedSliderValue && !repaired)
        repaired = true;
      this.toolImage.IncreaseSlider(Time.unscaledDeltaTime / this.updateTime);
      this.currentToolItemImage.IncreaseSlider(Time.unscaledDeltaTime / this.updateTime);
      yield return null;
    }
  }

  private enum ResipeItems
  {
    tape,
    grindstone,
    boards,
  }
}
