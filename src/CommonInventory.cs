/*
 * Runs the squad inventory window: one icon per hero slot, in a single-player or multiplayer
 * layout, and a horizontally scrolled grid of item images built from the squad's items plus some
 * hero tool weapons. Awake loads the dead-hero sprite pool, builds the icons through Init and
 * picks the layout. Init subscribes ItemsRefresh to each hero's pool-change event, and item images
 * and hero icons call back into UpdateAction and the drag handlers. The grid scrolls one column at
 * a time through CurrentColumn. EnableInventory opens or closes the window, and Update keeps hero
 * icons in step with disconnects, reconnects and deaths.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System;
using Balance;

public class CommonInventory : ControlModal
{
    #region fields & properties

    [SerializeField]
    Text inventoryLabel;

    [SerializeField]
    GameObject ItemImageContent;

    [SerializeField]
    ItemImage ItemImage;

    /// <summary>
    /// Icons are kept in creation order. Init rebuilds this list, and AddHeroIconInventory fills
    /// the first icon that has no character.
    /// </summary>
    List<CharacterIconInventory> characterIcons = new List<CharacterIconInventory>();

    [SerializeField]
    ScrollRect scrollRect;

    [SerializeField]
    GridLayoutGroup grid;

    [SerializeField]
    float scrollStep = 0.5f;

    [SerializeField]
    GameObject characterIconsContainer;

    [SerializeField]
    int characterSlotsCount = 3;

    [SerializeField]
    CharacterIconInventory characterIcon;

    [Header("Multi Player Settings"), Space(10)]

    [SerializeField]
    GameObject SinglePlayerContainer, MultiPlayerContainer;
    [SerializeField]
    GameObject characterIconsContainerMain, characterIconsContainerSecond;
    [SerializeField]
    CharacterIconInventory characterIconMultiplayerMain, characterIconMultiplayerSecond;

    [Space(10)]
    [SerializeField]
    Button leftArrowButton;
    [SerializeField]
    Button rightArrowButton;
    [SerializeField]
    Image darkLeftArrow;
    [SerializeField]
    Image darkRightArrow;

    List<ItemImage> items = new List<ItemImage>();
    /// <summary>
    /// The grid holds rowCount items per column and shows columnCountOnScreen columns at once. Both
    /// values feed MaxColumn and CalcScrollStep.
    /// </summary>
    int rowCount = 4;
    int columnCountOnScreen = 10;
    /// <summary>
    /// The number of columns the grid can scroll past the visible ones: item columns rounded up,
    /// minus columnCountOnScreen, floored at 0. For example, 45 items give 45/4 = 11, minus 10 = 1,
    /// plus 1 for the remainder = 2.
    /// </summary>
    int MaxColumn
    {
        get
        {
            int columns = items.Count / rowCount - columnCountOnScreen;
            if (items.Count % rowCount > 0)
            {
                columns++;
            }
            if (columns < 0)
            {
                columns = 0;
            }
            return columns;
        }
    }

    int currentColumn = 0;
    /// <summary>
    /// The setter clamps to 0..MaxColumn, so the value read back can differ from the one written.
    /// It shifts the content left one cell width per column, e.g. cell width 100 at column 2 puts
    /// the content at x = -200, and then refreshes the arrows.
    /// </summary>
    int CurrentColumn
    {
        get { return currentColumn; }
        set
        {
            currentColumn = Mathf.Clamp(value, 0, MaxColumn);
            RectTransform temp = ItemImageContent.transform as RectTransform;
            temp.anchoredPosition = new Vector3(-currentColumn * grid.cellSize.x, 0, 0);
            UpdateArrows();
        }
    }

    [SerializeField]
    Balance.LoadingImagesList deadCharacterIcons;
    /// <summary>
    /// Sprites not yet handed to a dead hero. The list is refilled from deadCharacterIcons when it
    /// runs empty.
    /// </summary>
    List<Sprite> freeImages = new List<Sprite>();
    /// <summary>
    /// Icons that already got a dead image, so Update assigns one to each icon only once.
    /// </summary>
    List<CharacterIconInventory> alreadyDeadCharacter = new List<CharacterIconInventory>();

    ItemsPool pool;
    #endregion

    #region logic

    protected override void Awake()
    {
        base.Awake();
        inventoryLabel.text = LC.T("inventory_label");
        LoadDeadCharacterIcons();
        Init();

        MultiPlayerContainer.SetActive(R.game.IsMultiPlayer);
        SinglePlayerContainer.SetActive(!R.game.IsMultiPlayer);
    }

    /// <summary>
    /// Appends every configured sprite without clearing freeImages first.
    /// </summary>
    private void LoadDeadCharacterIcons()
    {
        if (deadCharacterIcons != null && deadCharacterIcons.images.Any())
        {
            foreach (Sprite item in deadCharacterIcons.images)
            {
                freeImages.Add(item);
            }
        }
    }

    /// <summary>
    /// Draws a sprite at random and removes it from the free list, refilling the list once it is
    /// empty. Returns null when no sprites are configured.
    /// </summary>
    private Sprite GetDeadImage()
    {
        if (deadCharacterIcons == null || !deadCharacterIcons.images.Any())
            return null;

        if (!freeImages.Any())
        {
            LoadDeadCharacterIcons();
        }

        var index = UnityRandom.Range(0, freeImages.Count - 1);
        var icon = freeImages[index];
        freeImages.RemoveAt(index);
        return icon;
    }

    void Init()
    {
        // Old icons are destroyed immediately and the list is cleared before rebuilding, so
        // repeated calls do not stack icons.
        if (characterIcons.Count > 0)
        {
            for (int i = characterIcons.Count - 1; i >= 0; i--)
            {
                DestroyImmediate(characterIcons[i].gameObject);
            }
            characterIcons.Clear();
        }

        var squad = R.game.world.squad.Heroes;
        // At least characterSlotsCount icons are created. Slots past the squad size, or for heroes
        // not in the squad, get empty icons.
        for (int i = 0; i < Math.Max(squad.Count, characterSlotsCount); i++)
        {
            var notInSquad = (i >= squad.Count || !squad[i].IsInSquad);
            var character = notInSquad ? null : (Hero)squad[i].Instance;

            if (R.game.IsMultiPlayer)
            {
                AddHeroIconMultiPlayer(character);
                continue;
            }

            // Single player
            AddHeroIconSinglePlayer(character);
        }

        UpdateItems();
    }

    private void AddHeroIconMultiPlayer(Hero character)
    {
        CharacterIconInventory heroIcon;

        // Only a hero whose photon view belongs to this client goes to the main container. Remote
        // heroes and empty slots go to the second one.
        if (character != null && character.NetCtrl.photonView.isMine)
        {
            // Main player
            heroIcon = Instantiate(characterIconMultiplayerMain);
            heroIcon.transform.SetParent(characterIconsContainerMain);
        }
        else
        {
            // Second player
            heroIcon = Instantiate(characterIconMultiplayerSecond);
            heroIcon.transform.SetParent(characterIconsContainerSecond);
        }

        heroIcon.transform.localPosition = Vector3.zero;

        characterIcons.Add(heroIcon);

        // An empty slot gets a Ctor with all nulls and no pool subscription.
        if (character == null)
        {
            heroIcon.Ctor(null, null, null, null);
            return;
        }

        // Any change to this hero's item pool rebuilds the grid through ItemsRefresh.
        character.ItemsPool.Pool.OnItemsPoolChanged += ItemsRefresh;

        heroIcon.Ctor(character,
                        UpdateAction,
                        ItemImageDragBegin,
                        ItemImageDragEnd);
    }

    private void AddHeroIconSinglePlayer(Hero character)
    {
        var heroIcon = Instantiate(characterIcon);
        heroIcon.transform.SetParent(characterIconsContainer);
        heroIcon.transform.position = Vector3.zero;
        heroIcon.transform.localScale = Vector3.one;
        characterIcons.Add(heroIcon);

        if (character == null)
        {
            heroIcon.Ctor(null, null, null, null);
            return;
        }

        character.ItemsPool.Pool.OnItemsPoolChanged += ItemsRefresh;

        heroIcon.Ctor(character,
                        UpdateAction,
                        ItemImageDragBegin,
                        ItemImageDragEnd);
    }

    /// <summary>
    /// Fills the first icon that has no character. First throws InvalidOperationException if every
    /// icon already has one.
    /// </summary>
    public void AddHeroIconInventory(Hero character)
    {
        var emptyInventory = characterIcons.First(icon => icon.CurrentCharacter == null);
        emptyInventory.Ctor(character, UpdateAction, ItemImageDragBegin, ItemImageDragEnd);

        LogModule<LogModuleConfigs.UISystem>.i("Hero {0} added to inventory.", character.Entity.name);
    }

    /// <summary>
    /// Returns 1 when all columns fit on screen, otherwise the share of the scroll range that one
    /// column covers. For example, 50 items make 12 columns plus 1 for the remainder, 13 in all,
    /// giving 1/(13-10) = 1/3.
    /// </summary>
    float CalcScrollStep(int itemsCount)
    {
        int columts = itemsCount / rowCount;
        if (itemsCount % rowCount > 0)
        {
            columts++;
        }
        if (columts <= columnCountOnScreen)
        {
            return 1;
        }
        return 1f / (columts - columnCountOnScreen);
    }

    public void UpdateIconsOutwearPlace()
    {
        foreach (var item in characterIcons)
        {
            item.UpdateOutwearPlace();
        }
    }

    /// <summary>
    /// Rebuilds the grid from scratch. It first adds each local player's tool weapon that is hidden
    /// from the tools window. It then adds every squad item with a nonzero amount, except tool
    /// weapons shown in the tools window.
    /// </summary>
    public void UpdateItems()
    {
        items.Clear();
        ItemImageContent.transform.DestroyAllChildren();

        foreach (var hero in R.game.world.squad.Heroes)
        {
            if (hero.Ammo.ToolItem != null && hero.Ammo.ToolItem.item is ToolWeapon && !((ToolWeapon)hero.Ammo.ToolItem.item).showInToolsWindow && hero.Instance.IsLocalPlayer)
            {
                AddImage(hero.Ammo.ToolItem, hero.Ammo);
            }
        }

        foreach (ItemInstance item in R.game.world.squad.Items.ReadableItems)
        {
            if (item.item is ToolWeapon && ((ToolWeapon)item.item).showInToolsWindow || item.Amount == 0)
            {
                continue;
            }
            AddImage(item);
        }
        // Reassigning CurrentColumn re-clamps it against the new MaxColumn and repositions the
        // content and arrows.
        CurrentColumn = CurrentColumn;
    }

    /// <summary>
    /// The passed collection is ignored. The grid is rebuilt only while the content exists and the
    /// GamePanel's current window is a CommonInventory.
    /// </summary>
    public void ItemsRefresh(ReadOnlyCollection<ItemInstance> readItems)
    {
        if (ItemImageContent == null || !(GamePanel.SceneInstance.CurrentWindow is CommonInventory))
            return;

        UpdateItems();
    }

    /// <summary>
    /// Each image is wrapped in a new Place object whose InventoryPlace points at the image.
    /// Nothing is added, and null is returned, when no character is currently selected.
    /// </summary>
    ItemImage AddImage(ItemInstance instance, Ammunition ammo = null)
    {
        var character = CharacterMoveController.SceneInstance.CurrentCharacter;

        if (character == null)
            return null;

        var place = new GameObject("Place", typeof(RectTransform), typeof(InventoryPlace));
        place.SetParent(ItemImageContent);
        place.transform.position = Vector3.zero;

        var image = Instantiate(ItemImage);

        InventoryPlace cmp = place.gameObject.GetComponent<InventoryPlace>();
        cmp.imageInstance = image.gameObject;

        image.SetParent(place);
        image.transform.position = Vector3.zero;
        image.Init(instance, SceneObj<CharacterMoveController>.SceneInstance.CurrentCharacter.ItemsPool, ammo: ammo);

        image.OnBeginDragAction = ItemImageDragBegin;
        image.OnEndDragAction = ItemImageDragEnd;

        // An update from an image rebuilds the whole grid from the squad's current items.
        image.UpdateAction = () => { ItemsRefresh(R.game.world.squad.Items.ReadableItems); };
        image.UpdateSlider(0);
        image.IsNew = instance.isNew;
        items.Add(image);

        return image;
    }

    void UpdateAction()
    {
        ItemsRefresh(R.game.world.squad.Items.ReadableItems);
        UpdateIconsOutwearPlace();
    }

    void ItemImageDragBegin(Balance.Item item)
    {
        ShowCharactersItemPlace(item, true);
    }

    public void ItemImageDragEnd(Balance.Item item)
    {
        ShowCharactersItemPlace(item, false);
    }

    private void ShowCharactersItemPlace(Balance.Item item, bool show)
    {
        // Only items that have a UseTask and are not Outerwear light up the hero icons. Outerwear
        // never does.
        if (item.UseTask == null && !(item is Outerwear) || (item is Outerwear))
            return;

        foreach (var charIcon in characterIcons)
        {
            // Icons with no hero, or a fallen hero, are left unchanged.
            if (charIcon.CurrentCharacter == null || charIcon.CurrentCharacter.IsFallen)
                continue;
            charIcon.ShowUseItemPlace = show;
        }
    }

    void UpdateArrows()
    {
        EnableArrowButton(leftArrowButton, CurrentColumn > 0);
        EnableArrowButton(rightArrowButton, CurrentColumn < MaxColumn);
    }

    /// <summary>
    /// Both dark overlays are set again from the current button states on every call, so each
    /// overlay shows exactly when its button is not interactable.
    /// </summary>
    private void EnableArrowButton(Button arrow, bool enable)
    {
        arrow.interactable = enable;

        darkLeftArrow.gameObject.SetActive(!leftArrowButton.interactable);
        darkRightArrow.gameObject.SetActive(!rightArrowButton.interactable);
    }

    public void ScrollLeftClick()
    {
        SoundManager.Instance.PlaySound(B.gameSettings.soundSettings.buttonClickSound);
        CurrentColumn--;
    }

    public void ScrollRightClick()
    {
        SoundManager.Instance.PlaySound(B.gameSettings.soundSettings.buttonClickSound);
        scrollStep = CalcScrollStep(items.Count);
        CurrentColumn++;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        SoundManager.Instance.PlaySound(B.gameSettings.soundSettings.inventoryCloseSound);
    }

    /// <summary>
    /// Closes each item image that still exists, last to first, then plays the click sound, runs
    /// the base close and calls OnCloseButton.
    /// </summary>
    protected override void DoClose()
    {
        for (int i = items.Count - 1; i >= 0; i--)
        {
            if (items[i] != null && (items[i].gameObject != null))
                items[i].OnClose();
        }

        SoundManager.Instance.PlaySound(B.gameSettings.soundSettings.buttonClickSound);
        base.DoClose();
        OnCloseButton();
    }

    public void OnCloseButton()
    {
        GamePanel.SceneInstance.ShowInventory();
    }

    protected override Action OnBackButton(Transform parent)
    {
        return OnCloseButton;
    }

    public override bool OnBackButton()
    {
        OnCloseButton();
        return true;
    }

    /// <summary>
    /// Enabling an already active window does nothing. Opening pauses the game unless the tutorial
    /// is selected, makes GamePanel's inventoryWindow current, rebuilds the grid and scrolls to
    /// column 0. Closing closes all images and icons, clears every item's new flag, unpauses and
    /// clears the current window.
    /// </summary>
    public void EnableInventory(bool enable)
    {
        if (enable && gameObject.activeInHierarchy)
            return;

        gameObject.SetActive(enable);
        if (enable)
        {
            if (!MainMenuScene.TutorialSelected)
                GamePanel.SceneInstance.Pause(true);
            GamePanel.SceneInstance.CurrentWindow = GamePanel.SceneInstance.inventoryWindow;
            UpdateItems();
            CurrentColumn = 0;
        }
        else
        {
            for (int i = items.Count - 1; i >= 0; i--)
            {
                items[i].OnClose();
            }

            foreach (var character in characterIcons)
            {
                character.OnClose();
            }

            foreach (ItemInstance item in R.game.world.squad.Items.ReadableItems)
            {
                item.isNew = false;
            }

            if (!MainMenuScene.TutorialSelected)
                GamePanel.SceneInstance.Pause(false);
            GamePanel.SceneInstance.CurrentWindow = null;
        }
    }

    /// <summary>
    /// On each frame, an icon without a character shows its entity's disconnect state and takes the
    /// entity's Hero once an instance exists; with no entity, the icon is reset to empty. A dead
    /// hero's icon gets a dead image the first time it is seen dead.
    /// </summary>
    void Update()
    {
        foreach (var item in characterIcons)
        {
            var i = item;
            if (item.CurrentCharacter == null)
            {
                if (item.Entity != null)
                {
                    item.ShowDisconnect(item.Entity.entityIsDisconected);
                    if (item.Entity.Instance != null)
                    {
                        item.SetCurrentCharacter((Hero)item.Entity.Instance);
                    }
                }
                else
                {
                    item.Ctor(null, null, null, null);
                }

                continue;
            }

            if (item.CurrentCharacter.IsDead && !alreadyDeadCharacter.Contains(i))
            {
                item.SetDeadImage(GetDeadImage());
                alreadyDeadCharacter.Add(i);
            }
        }
    }

    #endregion
}
