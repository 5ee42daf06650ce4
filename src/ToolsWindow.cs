/*
 * Modal tools window that lists tool items in a horizontally scrolled grid and hands a clicked
 * tool to a repair window. EnableToolsWindow opens or closes it, pausing the game panel outside
 * the tutorial. On open, Init rebuilds the item images from AllTools, marks tools held as a squad
 * character's ToolItem, pads the grid with empty cells and computes the scroll step. The arrow
 * buttons move the scroll position by that step and switch themselves off at either end. The
 * repair window gets Init as its UpdateAction, so it can rebuild the list.
 */
using System.Collections;
using System.Collections.Generic;
using UniLinq;
using UnityEngine;
using UnityEngine.UI;
using Balance;

public class ToolsWindow : ControlModal
{
  [SerializeField]
  private GameObject ItemImageContent;

  [SerializeField]
  private RepairWindow repairWindow;

  [SerializeField]
  private ToolItemImage itemImage;

  [SerializeField]
  private ScrollRect scrollRect;

  [SerializeField]
  private ArrowButtonUI leftArrowButton;

  [SerializeField]
  private ArrowButtonUI rightArrowButton;

  [SerializeField]
  private Text toolsWindowCaption;

  [SerializeField]
  private string toolsWindowCaptionText;

  [SerializeField]
  private Text toolsWindowBody;

  [SerializeField]
  private string toolsWindowBodyText;
  /// <summary>
  /// Stored by EnableToolsWindow and handed to the repair window during Init.
  /// </summary>
  private ITaskHolder workBench;
  private CharacterEntity character;
  private List<ItemInstance> items = new List<ItemInstance>();
  private List<ToolItemImage> itemImages = new List<ToolItemImage>();
  /// <summary>
  /// A full screen is rowCount × columnCountOnScreen = 15 cells; CalcScrollStep and InitArrows both
  /// rely on this.
  /// </summary>
  private int rowCount = 5;
  private int columnCountOnScreen = 3;
  /// <summary>
  /// The serialized value is only a starting point, because Init overwrites it with the computed
  /// step.
  /// </summary>
  [SerializeField]
  private float scrollStep = 0.1f;

  protected override void Awake()
  {
    base.Awake();
    // Captions are localized once, when the window wakes.
    toolsWindowCaption.text = LC.T(toolsWindowCaptionText);
    toolsWindowBody.text = LC.T(toolsWindowBodyText);
  }

  /// <summary>
  /// Adds empty RectTransform cells so the content is a whole number of screens wide, then returns
  /// the normalized scroll distance of one screen. With 32 items: columnCount = 6, the last screen
  /// holds 32 % 15 = 2 cells, and 13 spacers are added (13 % 5 = 3 &gt; 0, so 2 + 1 = 3 more
  /// columns), giving 9 columns and a step of 3 / (9 − 3) = 0.5.
  /// </summary>
  private float CalcScrollStep(int itemsCount)
  {
    int columnCount = itemsCount / rowCount;
    int cellsPerScreen = rowCount * columnCountOnScreen;
    int cellsOnLastScreen = itemsCount % cellsPerScreen;
    if (cellsOnLastScreen > 0)
    {
      // The spacers go into the same content as the item images and are removed by
      // DestroyAllChildren on the next Init.
      for (int index = 0; index < cellsPerScreen - cellsOnLastScreen; ++index)
      {
        GameObject gameObject = new GameObject();
        gameObject.AddComponent<RectTransform>();
        gameObject.transform.SetParent(ItemImageContent.transform, false);
        gameObject.transform.localPosition = Vector3.zero;
        gameObject.transform.localScale = Vector3.one;
      }
      int spacersInLastColumn = (cellsPerScreen - cellsOnLastScreen) % rowCount;
      int spacerColumns = (cellsPerScreen - cellsOnLastScreen) / rowCount;
      // A partly filled spacer column still counts as a whole column.
      columnCount += spacersInLastColumn <= 0 ? spacerColumns : spacerColumns + 1;
    }
    // Columns beyond the first screen make up the whole scroll range, so one screen is
    // columnCountOnScreen of them. At 15 items or fewer, the divisor can be zero or negative, and
    // InitArrows then disables both arrows.
    return (float) columnCountOnScreen / (float)(columnCount - columnCountOnScreen);
  }

  private void Init()
  {
    // Scrolling starts at the left edge, and InitArrows below reads this position.
    scrollRect.horizontalNormalizedPosition = 0.0f;
    // Clears the old images and spacers before rebuilding.
    ItemImageContent.transform.DestroyAllChildren(false);
    // The tool each squad character currently carries, used to flag matching images as in use.
    IEnumerable<ItemInstance> toolsInUse = R.game.world.squad.Characters.Select<CharacterEntity, ItemInstance>(x => x.Ammo.ToolItem);
    CharacterEntity entity = null;
    // If a character is selected, only their inventory is listed; otherwise AllTools falls back to
    // the squad's items.
    if (SceneObj<CharacterMoveController>.SceneInstance.CurrentCharacter != null)
      entity = SceneObj<CharacterMoveController>.SceneInstance.CurrentCharacter.Entity;
    this.items = ToolsWindow.AllTools(entity);
    this.repairWindow.TaskHolder = this.workBench;
    this.repairWindow.character = this.character;
    this.itemImages.Clear();
    foreach (ItemInstance current in this.items)
    {
      ToolItemImage toolItemImage = this.AddImage(current);
      this.itemImages.Add(toolItemImage);
      if (toolsInUse.Contains<ItemInstance>(current))
        toolItemImage.IsInUse = true;
      else
        toolItemImage.IsInUse = false;
    }
    // Lets the repair window rebuild this list by calling Init again.
    this.repairWindow.UpdateAction = new System.Action(this.Init);
    this.InitArrows();
    // Runs after the images are added, because CalcScrollStep appends its spacer cells behind
    // them.
    this.scrollStep = this.CalcScrollStep(this.items.Count);
  }

  /// <summary>
  /// Both arrows stay off when everything fits on one screen (15 cells). Otherwise each arrow is
  /// enabled unless the position is within 0.001 of its own end.
  /// </summary>
  private void InitArrows()
  {
    float horizontalNormalizedPosition = this.scrollRect.horizontalNormalizedPosition;
    if (this.items.Count <= this.rowCount * this.columnCountOnScreen)
    {
      this.rightArrowButton.Activate(false);
      this.leftArrowButton.Activate(false);
    }
    else
    {
      if (horizontalNormalizedPosition < 0.00100000004749745)
      {
        this.leftArrowButton.Activate(false);
        this.rightArrowButton.Activate(true);
      }
      else
      {
        if (horizontalNormalizedPosition > 0.999000012874603)
        {
          this.rightArrowButton.Activate(false);
          this.leftArrowButton.Activate(true);
          return;
        }
        this.rightArrowButton.Activate(true);
        this.leftArrowButton.Activate(true);
      }
    }
  }

  /// <summary>
  /// Clones the image prefab for one item and wires its callbacks. A click loads this instance into
  /// the repair window, selection clears every image's selection, and SetCurrentItem records the
  /// image in the repair window.
  /// </summary>
  private ToolItemImage AddImage(ItemInstance instance)
  {
    ToolItemImage toolItemImage = UnityEngine.Object.Instantiate<ToolItemImage>(this.itemImage);
    toolItemImage.Init(instance);
    toolItemImage.dragParent = this.gameObject;
    toolItemImage.OnClick = new System.Action(() => this.InitRepairWindow(instance));
    toolItemImage.SelectionAction = new System.Action(this.UnselectAll);
    toolItemImage.SetCurrentItem = new System.Action<ToolItemImage>(this.SetCurrentToolItem);
    toolItemImage.SetParent(this.ItemImageContent);
    return toolItemImage;
  }

  private void SetCurrentToolItem(ToolItemImage tool)
  {
    this.repairWindow.currentToolItemImage = tool;
  }

  /// <summary>
  /// Keeps ToolWeapon items flagged for this window, but leaves out any tool at zero durability
  /// that has no repair task. It then keeps those with ShowInToolsWin and groups copies of the same
  /// item together, ordered by falling durability. Groups keep the order of their first appearance.
  /// Copies with durability 50, 80 and 30 go [50], then [80, 50] (80 beats 50), then [80, 50, 30]
  /// (30 beats none, so it goes after the last copy).
  /// </summary>
  public static List<ItemInstance> AllTools(CharacterEntity entity)
  {
    List<ItemInstance> unsorted = new List<ItemInstance>();
    unsorted.AddRange((entity != null ? entity.Items.ReadableItems : R.game.world.squad.Items.ReadableItems).Where<ItemInstance>(x => x.item is ToolWeapon && ((ToolWeapon) x.item).showInToolsWindow && !(x.Durability == 0.0 && ((ToolWeapon) x.item).RepairTask == null)).ToList<ItemInstance>());
    List<ItemInstance> sorted = new List<ItemInstance>();
    foreach (ItemInstance item in unsorted)
    {
      if (item.ShowInToolsWin)
      {
        // Matches come back in list order, so they are already sorted by falling durability.
        List<ItemInstance> matchedItems = sorted.FindAll(itemIns => itemIns.item == item.item);
        if (matchedItems.Count > 0)
        {
          bool flag = false;
          foreach (ItemInstance matched in matchedItems)
          {
            if (item.Durability > matched.Durability)
            {
              // Inserting before the first weaker copy keeps the group contiguous and sorted.
              sorted.Insert(sorted.FindIndex(itemIn => itemIn == matched), item);
              flag = true;
              break;
            }
          }
          if (!flag)
            sorted.Insert(sorted.FindIndex(itemIn => itemIn == matchedItems[matchedItems.Count - 1]) + 1, item);
        }
        else
          sorted.Add(item);
      }
    }
    return sorted;
  }

  private void InitRepairWindow(ItemInstance item)
  {
    this.repairWindow.LoadTool(item);
  }

  /// <summary>
  /// Moves one step left, snapping to 0 and disabling the left arrow when the result would fall
  /// within 0.001 of the start.
  /// </summary>
  public void ScrollLeftClick()
  {
    SingletonComponent<SoundManager>.Instance.PlaySound(B.gameSettings.soundSettings.buttonClickSound);
    if ((double) this.scrollRect.horizontalNormalizedPosition - (double) this.scrollStep < 0.00100000004749745)
    {
      this.scrollRect.horizontalNormalizedPosition = 0.0f;
      this.leftArrowButton.Activate(false);
    }
    else
    {
      this.scrollRect.horizontalNormalizedPosition -= this.scrollStep;
      if (this.scrollRect.horizontalNormalizedPosition < 0.00100000004749745)
        this.rightArrowButton.Activate(false);
    }
    // After any move left there is room to the right, so the right arrow ends up active.
    if (this.rightArrowButton.Active)
      return;
    this.rightArrowButton.Activate(true);
  }

  /// <summary>
  /// Moves one step right, snapping to 1 near the end. For example, with a step of 0.5 at position
  /// 0.6, 1.1 &gt; 0.999 snaps to 1 and disables the right arrow.
  /// </summary>
  public void ScrollRightClick()
  {
    SingletonComponent<SoundManager>.Instance.PlaySound(B.gameSettings.soundSettings.buttonClickSound);
    if ((double) this.scrollRect.horizontalNormalizedPosition + (double) this.scrollStep > 0.999000012874603)
    {
      this.scrollRect.horizontalNormalizedPosition = 1f;
      this.rightArrowButton.Activate(false);
    }
    else
    {
      this.scrollRect.horizontalNormalizedPosition += this.scrollStep;
      if (this.scrollRect.horizontalNormalizedPosition > 0.999000012874603)
        this.rightArrowButton.Activate(false);
    }
    // After any move right there is room to the left, so the left arrow ends up active.
    if (this.leftArrowButton.Active)
      return;
    this.leftArrowButton.Activate(true);
  }

  /// <summary>
  /// The holder and character are stored before Init, which passes them on to the repair window.
  /// The panel's current window is set on open and cleared on close, and pausing is skipped while
  /// the tutorial is selected.
  /// </summary>
  public void EnableToolsWindow(bool enable, ITaskHolder holder, CharacterEntity c)
  {
    this.scrollRect.horizontalNormalizedPosition = 0.0f;
    this.workBench = holder;
    this.character = c;
    this.gameObject.SetActive(enable);
    if (!enable)
    {
      if (!MainMenuScene.TutorialSelected)
        SceneObj<GamePanel>.SceneInstance.Pause(false, false);
      SceneObj<GamePanel>.SceneInstance.CurrentWindow = null;
    }
    else
    {
      if (!MainMenuScene.TutorialSelected)
        SceneObj<GamePanel>.SceneInstance.Pause(true, false);
      SceneObj<GamePanel>.SceneInstance.CurrentWindow = SceneObj<GamePanel>.SceneInstance.toolsWindow;
      this.Init();
      // The repair window is reset after Init has assigned its task holder and character.
      this.repairWindow.Reset();
    }
  }

  private void UnselectAll()
  {
    foreach (ToolItemImage toolItemImage in this.itemImages)
      toolItemImage.Unselect();
  }

  protected override void DoClose()
  {
    // Closing goes through the game panel rather than deactivating directly, so the panel's pause
    // and current-window state are reset by EnableToolsWindow(false).
    SingletonComponent<SoundManager>.Instance.PlaySound(B.gameSettings.soundSettings.buttonClickSound);
    this.OnCloseButton();
  }

  public void OnCloseButton()
  {
    SceneObj<GamePanel>.SceneInstance.ShowToolsWindow(false, (ITaskHolder) null, (CharacterEntity) null, true, false);
  }

  protected override System.Action OnBackButton(Transform parent)
  {
    return new System.Action(this.OnCloseButton);
  }

  /// <summary>
  /// The back button uses the same close path and returns true after closing.
  /// </summary>
  public override bool OnBackButton()
  {
    this.OnCloseButton();
    return true;
  }
}
