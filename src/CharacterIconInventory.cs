/*
 * Drives one character's slot in the inventory screen: portrait, stat sliders, effects, an
 * outerwear place and a place for an item set aside for use. Ctor binds the slot to a Hero or
 * clears it for null. It builds the slider processes, subscribes to ammo and item-task events and
 * wires the bio button. Update then refreshes the slot each frame while a hero is bound. Drops
 * either equip outerwear or reserve one unit of an item: SetItemToUse takes it from the pool, and
 * ReturnItemToUse puts it back on cancel, save or close. OnClose also passes the result to
 * UseItems. In multiplayer, a non-local hero gets a reduced view.
 */
using System.Collections.Generic;
using System.Collections;
using Balance;
using System;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine;

public class CharacterIconInventory : MonoBehaviour, IDropHandler
{
    /// <summary>
    /// When set, any left-button drop of an item goes into the controlled character's pool instead
    /// of being used.
    /// </summary>
    [SerializeField] private bool ignoreDropItems;
    [SerializeField] private GameObject characterIconInventory;
    [SerializeField] private Image characterIcon;
    [SerializeField] private Image characterIconLight;
    [SerializeField] private Sprite EmptyCharacterImage;

    [SerializeField] private Image DeadCharacterImage;
    
    [SerializeField] private GameObject EmptyCharacterImageInMultiplayer;

    [SerializeField] private GameObject DisconnectedGameObject;

    [SerializeField] private List<Text> nickNameText = new List<Text>();

    [SerializeField] private int maxNickNameLength = 10;

    [SerializeField] private Image healthIcon;
    [SerializeField] private Slider health;
    [SerializeField] private Slider warmth;
    [SerializeField] private Slider food;
    [SerializeField] private Slider stamina;
    [SerializeField] private Text warmthText;
    [SerializeField] private Text foodText;
    [SerializeField] private Text staminaText;
    [SerializeField] private Text outwearText;
    [SerializeField] private Text hostText;
    [SerializeField] private Button bioButton;
    [SerializeField] private EffectsContainerUI effectContainer;
    [SerializeField] private GameObject outwearIcon;
    [SerializeField] private ItemImagePlace outerwearPlace;
    [SerializeField] private ItemImagePlace useItemPlace;
    [SerializeField] private RawImageAnimator taskIconAnimated;
    [SerializeField] private Slider taskProgressAnimated;
    [SerializeField] private Button cancelButtonAnimated;
    
    [SerializeField] private string warmthKey = "warmthCaption";
    [SerializeField] private string foodKey = "satietyCaption";
    [SerializeField] private string staminaKey = "staminaCaption";
    [SerializeField] private string outwearKey = "outwearCaption"; 
    /// <summary>
    /// One unit removed from the hero's pool and held here until it is returned or used.
    /// </summary>
    private ItemInstance itemToUse;

    /// <summary>
    /// Filled with food, stamina and warmth values only by the first Ctor that receives a hero.
    /// Later calls leave it as is.
    /// </summary>
    readonly Dictionary<StatType, double> statValues = new Dictionary<StatType, double>();
    /// <summary>
    /// Adds one unit of the reserved item back to the pool, hides task progress and clears the
    /// entity's PotentialItemToUse. It returns what AddItems returned, or null when nothing is
    /// reserved. Callers pass that result as the first argument of UseItems.
    /// </summary>
    private ItemInstance ReturnItemToUse()
    {
        if (itemToUse != null)
        {
            var res = this.CurrentCharacter.ItemsPool.Pool.AddItems(new ItemInstance(itemToUse.item, 1));
            ShowTaskProgress();
            CurrentCharacter.Entity.PotentialItemToUse = null;
            itemToUse = null;
            return res;
        }
        return null;
    }

    private void SetItemToUse(ItemInstance val)
    {
        // Any earlier reservation is returned first, so at most one item is held at a time.
        ReturnItemToUse();
        itemToUse = val;
        ShowTaskProgress(itemToUse.item.UseTask);
        this.CurrentCharacter.ItemsPool.Pool.RemoveItem(itemToUse, 1);
        R.game.progress.OnItemChanged(itemToUse, 1, ItemChangedType.SetForUse);
    }

    /// <summary>
    /// Slider updaters for health, food, stamina and warmth, rebuilt on each Ctor that receives a
    /// hero.
    /// </summary>
    private StatSliderProcess[] processes;
    private ItemImage outerwear;
    private bool secondPlayerInMultiplayer;

    public System.Action UpdateAction;
    public System.Action<Item> OnBeginDragAction;
    public System.Action<Item> OnEndDragAction;
    public Hero CurrentCharacter { get; private set; }
    public CharacterEntity Entity { get; private set; }
    private ItemImage currentItem;

    public GameObject anabiosisImage;
    public RawImageAnimator anabiosisIcon;
    public Image anabiosisSlider;

    private bool outwearPlaceRaycastActive;
    private string nickNameString;

    /// <summary>
    /// Forces the use place to show without a current item. OnDisable resets it.
    /// </summary>
    public bool ShowUseItemPlace { get; set; }

    public void SetDeadImage(Sprite deadImage)
    {
        DeadCharacterImage.sprite = deadImage;
    }

    public void Ctor(Hero character = null, System.Action updateAction = null, System.Action<Item> onBeginDrag = null, System.Action<Item> onEndDrag = null)
    {
        // True in multiplayer for null or a non-local hero. Such a slot shows the small icon,
        // never shows the use place and does not follow ammo changes.
        secondPlayerInMultiplayer = R.game.IsMultiPlayer && (character == null || !character.IsLocalPlayer);
        CotrInMultiplayer(character);

        warmthText.text = LC.T(warmthKey);
        foodText.text = LC.T(foodKey);
        staminaText.text = LC.T(staminaKey);
        outwearText.text = LC.T(outwearKey);

        // The use place starts hidden and is shown below only when the hero already has an item
        // task.
        useItemPlace.SetActive(false);

        // A null hero zeroes the sliders, shows the empty portrait, removes bio listeners and
        // clears the outerwear view and effects. It then returns before the update and drag
        // callbacks at the end are stored, so those keep their earlier values.
        if (character == null)
        {
            health.value = 0;
            warmth.value = 0;
            food.value = 0;
            stamina.value = 0;
            warmth.fillRect.SetActive(false);
            food.fillRect.SetActive(false);
            stamina.fillRect.SetActive(false);

            characterIcon.sprite = EmptyCharacterImage;

            characterIcon.raycastTarget = false;
            if(characterIconLight != null)
            {
                characterIconLight.sprite = EmptyCharacterImage;
                characterIconLight.raycastTarget = false;
            }
            bioButton.onClick.RemoveAllListeners();
            if (outerwear != null)
            {
                Destroy(outerwear.gameObject);
                outwearIcon.SetActive(true);
            }
            effectContainer.transform.DestroyAllChildren();

            if (EmptyCharacterImageInMultiplayer != null)
            {
                EmptyCharacterImageInMultiplayer.SetActive(true);
            }
            return;
        }
        else
        {
            if (EmptyCharacterImageInMultiplayer != null)
            {
                EmptyCharacterImageInMultiplayer.SetActive(false);
            }

            CurrentCharacter = character;
            Entity = CurrentCharacter.Entity;
            if (!secondPlayerInMultiplayer && R.game.IsMultiPlayer)
            {
                // Only the local player's slot in multiplayer re-equips outerwear when ammo
                // changes.
                CurrentCharacter.Ammo.OnAmmoChanged += this.OnOuterwearChanged;
            }
            if (secondPlayerInMultiplayer)
            {
                this.characterIcon.sprite = CurrentCharacter.Entity.Description.Icon;
            }
            else
            {
                this.characterIcon.sprite = CurrentCharacter.Entity.Description.fullLengthIcon;
                if(characterIconLight != null)
                {
                    characterIconLight.sprite = CurrentCharacter.Entity.Description.fullLengthIconLight;
                }
            }

            var stats = character.Entity.stats;
            if(processes != null)
            {
                for (int i = 0; i < processes.Count(); i++)
                {
                    processes[i] = null;
                }
            }
            

            // The health process also drives healthIcon. Each process is updated once here, so the
            // sliders are right before the first Update.
            processes = new[]{
                new IconSliderProcess(health,   stats[StatType.Health], healthIcon),
                new StatSliderProcess(food,     stats[StatType.Food]),
                new StatSliderProcess(stamina,  stats[StatType.Stamina]), 
                new StatSliderProcess(warmth,   stats[StatType.Warmth]),
            };
            for (var i = 0; i < processes.Length; i++)
                processes[i].Update();

            if (statValues.Count == 0)
            {
                statValues.Add(StatType.Food, stats[StatType.Food].value);
                statValues.Add(StatType.Stamina, stats[StatType.Stamina].value);
                statValues.Add(StatType.Warmth, stats[StatType.Warmth].value);
            }
            
            ItemInstance itemInstance;
            // If the hero already has an item task, for example when the inventory is reopened,
            // that item is shown in the use place. Its cancel button is wired to CancelTaskAction.
            bool hasItemTask = CurrentCharacter.ItemsPool.Pool.ItemTasks.TryGetValue(CurrentCharacter.Entity, out itemInstance);
            if (hasItemTask && !secondPlayerInMultiplayer)
            {
                useItemPlace.SetActive(true);
                currentItem = useItemPlace.Equip(itemInstance, CurrentCharacter.ItemsPool, CurrentCharacter.Ammo);
                currentItem.AddListenerCancelButton(CancelTaskAction);
            }

            OnOuterwearChanged(); 

            // Normal drops on the outerwear view are cancelled and routed to this class's OnDrop.
            if (outerwear != null)
            {
                outerwear.cancelDrop = true;
                outerwear.CustomOnDropAction = OnDrop;
            }

            if (outerwear != null && onBeginDrag != null)
            {
                outerwear.OnBeginDragAction = onBeginDrag;
            }
                
            if (outerwear != null && onEndDrag != null)
                outerwear.OnEndDragAction = onEndDrag;

            DeadAndAnabiosysCheck();

            // UpdateItemTask filters these progress events to this hero's entity.
            CurrentCharacter.ItemsPool.Pool.OnItemTaskProgress += UpdateItemTask;

            // The lambda reads CurrentCharacter when clicked, so it opens the bio of whichever
            // hero is current at that moment.
            bioButton.onClick.AddListener(() => SceneObj<GamePanel>.SceneInstance.ShowBioWindow(CurrentCharacter.Entity.Description));
        }
        UpdateAction = updateAction;
        OnBeginDragAction = onBeginDrag;
        OnEndDragAction = onEndDrag;
    }

    public void SetCurrentCharacter(Hero hero)
    {
        CurrentCharacter = hero;
    }

    void OnOuterwearChanged()
    {
        // Equips the current outerwear. UpdateOutwearPlace then equips it again and sets up its
        // drop handling.
        outerwear = this.outerwearPlace.Equip(new ItemInstance(CurrentCharacter.Ammo.CurrentOuterwear, 1), CurrentCharacter.ItemsPool, CurrentCharacter.Ammo, true);
        UpdateOutwearPlace();
        this.outwearIcon.SetActive(false);
    }

    /// <summary>
    /// Sets the host marker and nickname only in multiplayer with a hero. The nickname is computed
    /// once and then cached, so later Ctors keep the first name.
    /// </summary>
    void CotrInMultiplayer(Hero character)
    {
        if (!R.game.IsMultiPlayer || character == null)
            return;
        bool isHost = character != null && character.NetCtrl.IsHost;

        if(hostText != null){
            hostText.SetActive(isHost);
        }
        if (nickNameString == null || nickNameString.Length == 0)
        {
            nickNameString = GetNickName(character);
        }

        foreach (var text in nickNameText)
        {
            text.text = nickNameString;
        }
    }

    /// <summary>
    /// With maxNickNameLength 10, a 12-character name becomes its first 10 characters plus "...".
    /// Names of 10 characters or fewer are returned unchanged.
    /// </summary>
    string GetNickName(Hero character)
    {
        if (character.NetCtrl.NickName.Length <= maxNickNameLength)
            return character.NetCtrl.NickName;
        string res = character.NetCtrl.NickName.Substring(0, maxNickNameLength) + "...";
        return res;
    }

    public void UpdateOutwearPlace()
    {
        // Without a hero, ammo or outerwear, the place is left as it is.
        if (CurrentCharacter == null || CurrentCharacter.Ammo == null || CurrentCharacter.Ammo.CurrentOuterwear == null)
            return;

        this.outerwear = outerwearPlace.Equip(new ItemInstance(CurrentCharacter.Ammo.CurrentOuterwear, 1),
            CurrentCharacter.ItemsPool, CurrentCharacter.Ammo, true);
        this.outwearIcon.SetActive(false);
        if (outerwear != null)
        {
            outerwear.cancelDrop = true;
            outerwear.CustomOnDropAction = OnDrop;
        }
    }

    /// <summary>
    /// Death shows the dead image and hides the inventory part, and nothing here reverses that. The
    /// anabiosis overlay is set up once, when it first activates: animated icon, a half-transparent
    /// portrait, the light hidden and outerwear raycasts disabled. The fuel fill updates on every
    /// call. Leaving anabiosis hides the overlay and restores the alpha and the light. Returns
    /// IsDead.
    /// </summary>
    bool DeadAndAnabiosysCheck()
    {
        if (CurrentCharacter.IsDead)
        {
            DeadCharacterImage.SetActive(true);
            characterIconInventory.SetActive(false);
        }
        if (CurrentCharacter.IsInAnabiosis)
        {
            if (!anabiosisImage.gameObject.activeSelf)
            {
                anabiosisImage.gameObject.SetActive(true);

                var iconResource = B.res.GetTaskIconResource(CurrentCharacter.AnabiosisTag);
                this.anabiosisIcon.SetTexture(iconResource.icon.asset.texture, iconResource.framesPerSecond, true);

                characterIcon.color = new Color(characterIcon.color.r, characterIcon.color.g, characterIcon.color.b, 0.5f);
                if (characterIconLight != null)
                {
                    characterIconLight.SetActive(false);
                }
                Graphic[] childGraphics = outerwearPlace.GetComponentsInChildren<Graphic>();
                foreach (Graphic childGraphic in childGraphics)
                {
                    childGraphic.raycastTarget = false;
                }
                // Once set, Update turns raycasting back on for all outerwear graphics on each
                // frame the hero is not dead.
                outwearPlaceRaycastActive = true;
            }
            var anabiosis = CurrentCharacter.Entity.AnabiosisEntity; 
            // Shows 0 when the hero has no anabiosis entity.
            anabiosisSlider.fillAmount = anabiosis != null ? anabiosis.NormalizeFuel : 0f;
        }
        else
        {
            if (anabiosisImage.gameObject.activeSelf)
            {
                anabiosisImage.gameObject.SetActive(false);
            }
            if (characterIconLight != null)
            {
                characterIconLight.SetActive(true);
            }
            characterIcon.color = new Color(characterIcon.color.r, characterIcon.color.g, characterIcon.color.b, 1);
        }
        return CurrentCharacter.IsDead;
    }
    void Update()
    {
        if (CurrentCharacter == null)
            return;
        // A dead hero stops the rest of the per-frame refresh.
        bool isDead = DeadAndAnabiosysCheck();
        if (isDead)
        {
            return;
        }
        if (outwearPlaceRaycastActive)
        {
            Graphic[] childGraphics = outerwearPlace.GetComponentsInChildren<Graphic>();
            foreach (Graphic childGraphic in childGraphics)
            {
                childGraphic.raycastTarget = true;
            }
        }

        DestroyOuterwearIfNeeded();

        for (int i = 0; i < processes.Length; i++)
        {
            processes[i].Update();
        }
        effectContainer.FillEffects(CurrentCharacter.Entity);
        // The use place shows for a current item or when forced, but never for the second player.
        useItemPlace.gameObject.SetActive((currentItem != null || ShowUseItemPlace) && !secondPlayerInMultiplayer);

        // When the entity's item task ends, the use-place item view is destroyed.
        if (currentItem != null && !CurrentCharacter.Entity.Items.ItemTasks.ContainsKey(CurrentCharacter.Entity))
        {
            Destroy(currentItem.gameObject);
            currentItem = null;
        }

        TaskInstance taskInst = CurrentCharacter.Entity.ActiveTask;
        // Progress appears when a task with an animated icon starts. It is hidden once there is
        // neither a task nor a reserved item.
        if (taskInst != null && taskInst.AnimatedIcon != null && !taskProgressAnimated.gameObject.activeSelf)
        {
            ShowTaskProgress(taskInst.task);
        }
        else if (itemToUse == null && taskInst == null && taskProgressAnimated.gameObject.activeSelf)
        {

            ShowTaskProgress(null);
        }

        if (taskInst != null && taskProgressAnimated.gameObject.activeSelf)
        {
            // Remaining over total time: 3 of 12 seconds gives 0.25, so the bar drains from 1 to
            // 0.
            this.taskProgressAnimated.value = (float)(taskInst.lifeTime.remainTime / taskInst.lifeTime.time);
        }
    }

    void DestroyOuterwearIfNeeded()
    {
        // The view is removed only when the hero has no outerwear; the placeholder icon then
        // shows.
        if (CurrentCharacter.Ammo.CurrentOuterwear == null)
        {
            this.outwearIcon.SetActive(true);
            if (outerwear != null)
            {
                Destroy(outerwear.gameObject);
                outerwear = null;
            }
        }
    }

    /// <summary>
    /// Null hides the progress. Otherwise it shows a full bar, the animated icon and the caption
    /// tooltip. The cancel trigger is enabled only when the hero is not making a decision, has no
    /// task or a cancellable one, and the game is not paused. A disabled trigger also hides the
    /// cancel button.
    /// </summary>
    void ShowTaskProgress(Task task = null)
    {
        if (task == null)
        {
            this.taskProgressAnimated.SetActive(false);
            this.taskIconAnimated.SetActive(false);
        }
        else
        {
            var animatedIcon = task.AnimatedIcon;
            this.taskProgressAnimated.SetActive(true);
            this.taskIconAnimated.SetActive(true);
            this.taskProgressAnimated.value = 1.0f;
            this.taskIconAnimated.SetTexture(animatedIcon.texture, animatedIcon.framesPerSecond, true);
            taskProgressAnimated.GetComponent<DescriptionToolTip>().Text = task.Caption;
            var trigger = taskProgressAnimated.GetComponent<EventTrigger>();
            trigger.enabled = CurrentCharacter.MakingDecision == null && (CurrentCharacter.Entity.ActiveTask == null || CurrentCharacter.Entity.ActiveTask.task.CanCancel) && !GamePanel.ActivePause;
            if (!trigger.enabled)
            {
                cancelButtonAnimated.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Returns the ItemImage under the dragged object after calling Drop on it, or null when there
    /// is no drag or no item.
    /// </summary>
    private ItemImage GetValidPointerData(PointerEventData eventData)
    {
        if (eventData == null || eventData.pointerDrag == null)
            return null;

        var itemImage = eventData.pointerDrag.GetComponentInChildren<ItemImage>();

        if (itemImage == null)
            return null;

        itemImage.Drop();

        return itemImage;
    }

    public void OnDrop(PointerEventData eventData)
    {
        // The ItemImage is read from the dragged object itself. GetValidPointerData later searches
        // its children.
        var dropped = eventData.pointerDrag.GetComponent<ItemImage>();

       

        if (ignoreDropItems)
        {
            if (dropped == null || dropped.Removing || eventData.button != PointerEventData.InputButton.Left)
                return;
            // Returned items go to the pool of the character controlled by
            // CharacterMoveController, which need not be this slot's hero. Items already being
            // removed are not put back.
            dropped.PutInInventory(SceneObj<CharacterMoveController>.SceneInstance.CurrentCharacter.ItemsPool.Pool);
            return;
        }

        if (dropped == null || eventData.button != PointerEventData.InputButton.Left)
            return;
       
        if (CurrentCharacter == null)
        {
            dropped.PutInInventory(SceneObj<CharacterMoveController>.SceneInstance.CurrentCharacter.ItemsPool.Pool);
            return;
        }

        if (CurrentCharacter.CurrentState == CharacterState.StateType.Anabiosis || CurrentCharacter.CurrentState == CharacterState.StateType.Carried)
        {
            GlobalTextTooltip.ShowLocal(LC.T("InventoryTooltip_ComaState"), CurrentCharacter.IsLocalPlayer);
            if (!dropped.Removing)
                dropped.PutInInventory(SceneObj<CharacterMoveController>.SceneInstance.CurrentCharacter.ItemsPool.Pool);
            return;
        }

        if (CurrentCharacter.Carried != null)
        {
            GlobalTextTooltip.ShowLocal(LC.T("InventoryTooltip_CarrierState"), CurrentCharacter.IsLocalPlayer);
            if (!dropped.Removing)
                dropped.PutInInventory(SceneObj<CharacterMoveController>.SceneInstance.CurrentCharacter.ItemsPool.Pool);
            return;
        }

        // Valid only when the hero has no active task (outerwear is allowed anyway), is not fallen
        // and holds no reserved item.
        var validAction = CurrentCharacter != null
                          &&
                          (
                              (CurrentCharacter.Entity.ActiveTask == null || dropped.Item.item is Outerwear)
                              && !CurrentCharacter.IsFallen && itemToUse == null
                          );

        if (!validAction)
        {
            if (!dropped.Removing)
                dropped.PutInInventory(SceneObj<CharacterMoveController>.SceneInstance.CurrentCharacter.ItemsPool.Pool);
            return;
        }
        
        var itemImage = GetValidPointerData(eventData);
        
        // Items with no UseTask that are not outerwear are dropped without being returned to a
        // pool.
        if (itemImage == null || ((itemImage.Item.item.UseTask == null) && !(itemImage.Item.item is Outerwear)) || itemImage.Removing)
            return;

        if (itemImage.Item.item is Outerwear)
        {
            itemImage.UseItem(CurrentCharacter);
        }
        else if (CurrentCharacter.Entity.CanStartItemTask(itemImage.Item))
        {
            CurrentCharacter.Entity.PotentialItemToUse = itemImage.Item.item.UseTask;
            SetItemToUse(itemImage.Item);
            // In multiplayer the reserved item is returned at once and used, so nothing stays
            // reserved. Single player keeps it until cancel, save or close.
            if (R.game.IsMultiPlayer)
            {
                var isNeedToSync = ReturnItemToUse();
                CurrentCharacter.Entity.Items.UseItems(isNeedToSync, CurrentCharacter.Entity);
            }
        }
        
        if (itemImage.OnEndDragAction != null)
            itemImage.OnEndDragAction(itemImage.Item.item);
        
        // For outerwear, the slot equips the dropped item, hands over the stored drag callbacks,
        // destroys the dragged image and runs UpdateAction.
        if (itemImage.Item.item is Outerwear)
        {
            outerwear = this.outerwearPlace.Equip(itemImage.Item, CurrentCharacter.ItemsPool, CurrentCharacter.Ammo, true);
            this.outwearIcon.SetActive(false);
            if(outerwear != null)
            {
                outerwear.cancelDrop = true;
                outerwear.CustomOnDropAction = OnDrop;
            }

            outerwear.OnBeginDragAction = OnBeginDragAction;
                outerwear.OnEndDragAction = OnEndDragAction;

                itemImage.DestroySelf();

                if (UpdateAction != null)
                    UpdateAction();
            }
    }

    /// <summary>
    /// With no reservation this cancels the entity's task. Otherwise it only returns the reserved
    /// item.
    /// </summary>
    public void CancelTaskAction()
    {
        if (itemToUse == null)
            CurrentCharacter.Entity.CancelTask();
        else
        {
            ReturnItemToUse();
        }
        if (UpdateAction != null)
            UpdateAction();
    }

    /// <summary>
    /// Unpauses, waits a frame, cancels the task and runs UpdateAction. It waits one more frame,
    /// then pauses again unless the tutorial is selected.
    /// </summary>
    IEnumerator CancelTask()
    {
        SceneObj<GamePanel>.SceneInstance.Pause(false);
        yield return null;
        CurrentCharacter.Entity.CancelTask();
        if (UpdateAction != null)
            UpdateAction();
        yield return null;
        if (!MainMenuScene.TutorialSelected)
        {
            SceneObj<GamePanel>.SceneInstance.Pause(true);
        }
    }

    /// <summary>
    /// Progress events come from the hero's pool and are filtered to this slot's entity.
    /// </summary>
    void UpdateItemTask(CharacterEntity entity, float value)
    {
        if (currentItem != null && CurrentCharacter.Entity == entity)
            currentItem.UpdateSlider(value);
    }

    void OnDisable()
    {
        useItemPlace.SetActive(false);
        ShowUseItemPlace = false;
    }

    void OnDestroy()
    {
        GameSessionControllersAggregator.Instance.OnSaveGame -= BeforeSave;
    }
    /// <summary>
    /// Subscribed in Awake and removed in OnDestroy, so before each save the reserved unit is back
    /// in the pool.
    /// </summary>
    void Awake()
    {
        GameSessionControllersAggregator.Instance.OnSaveGame += BeforeSave;
    }

    void BeforeSave()
    {
        ReturnItemToUse();
    }

    public void ShowDisconnect(bool value)
    {
        // Changes the object only when its active state differs from the value.
        if(DisconnectedGameObject!= null && DisconnectedGameObject.activeInHierarchy != value)
        {
            DisconnectedGameObject.SetActive(value);
        }
    }

    /// <summary>
    /// Returns the reserved item and uses it, unless the entity is fallen, which is logged as an
    /// error. An outerwear view dragged out of its place detaches the outerwear from ammo. The view
    /// is then closed and destroyed if no outerwear remains.
    /// </summary>
    public void OnClose()
    {
        if (this.itemToUse != null)
        {
            var isNeedToSync = ReturnItemToUse();
            if (CurrentCharacter.Entity.Instance.IsFallen)
            {
                LogModule<LogModuleConfigs.Global>.e(
                    "Character {0} has item to use when closing inventory, but he is in Fallen state",
                    CurrentCharacter.Entity.Description.name);
            }
            else
            {
               
                CurrentCharacter.Entity.Items.UseItems(isNeedToSync, CurrentCharacter.Entity);
                
            }
        }

        if (outerwear != null)
        {
            if (!outerwear.transform.IsChildOf(outerwearPlace.transform))
            {
                CurrentCharacter.Ammo.DetachOuterwear();
            }
            outerwear.OnClose();
            DestroyOuterwearIfNeeded();
        }
        this.taskProgressAnimated.SetActive(false);
    }

    /// <summary>
    /// Forgets the use-place view without destroying it.
    /// </summary>
    public void ResetUseItem()
    {
        currentItem = null;
    }
}
