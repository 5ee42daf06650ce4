/*
 * Drives the in-game HUD. It tracks which modal window is open and ties that to pause state, audio
 * snapshots and dialog open/close conditions. It also runs the scripted sequences for zone
 * transitions, the occult murder, madness pop-ups and game over. Each change of CurrentWindow goes
 * through its setter, which fires dialog events, saves or restores the player's active pause and
 * calls ActivateWindow to close the other panels. Stopping time goes through Pause, which stops
 * the scheduler, swaps mixer snapshots and pauses scene audio. Zone changes run as coroutines held
 * in nextZoneCoro, which also feeds LockedKeys and NextZoneTransition, so input and active pause
 * stay blocked until that field is cleared. The nested Blizzard builds the snowstorm and white
 * overlay for transitions, and DialogManager queues speech tooltips in parallel lists so that a
 * new phrase waits for the one still showing.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UniLinq;
using DG.Tweening;
using Balance;

/// <summary>
/// Scene singleton through SceneObj; the static pause members below reach the live panel through
/// SceneInstance, so they need a GamePanel in the loaded scene.
/// </summary>
public class GamePanel : SceneObj<GamePanel>
{ 
    [SerializeField]
    float gameOverDelay = 2;

    [SerializeField]
    float playRemainTime = 0.5f;

    [SerializeField]
    TargetTaskUI targetTask;

    [SerializeField]
    LineToParent linePrefab;

    [SerializeField]
    DrumOfCharactersUINew drum;

    [SerializeField]
    IGameLog gameLogOpened;

    [SerializeField]
    GameObject snowCanvas;

    [SerializeField]
    Button inventoryButton;

    [SerializeField]
    Button toolWindowButton;

    [SerializeField]
    MadnessIconBigUI madnessAppearance;

    /// <summary>
    /// Pending madness pop-ups, each holding the effect and the hero who got it; MadnessAppearance
    /// shows them one at a time in arrival order.
    /// </summary>
    Queue<KeyValuePair<Madness, CharacterEntity>> madnessesToShow = new Queue<KeyValuePair<Madness, CharacterEntity>>();

    [SerializeField]
    GameOverUI gamesOverUI;

    [SerializeField]
    GameObject devPanel;

    [SerializeField]
    GameObject minimapPanel;

    /// <summary>
    /// Scaled seconds that CloseChatDelay waits before it closes the chat panel.
    /// </summary>
    [SerializeField]
    float chatDisablingTime = 2;

    [SerializeField]
    public Image frostImage;

    [SerializeField]
    public Image AnomalyWarningImage;

    [SerializeField]
    public Image snowImage;

    /// <summary>
    /// Seconds after the blizzard spawns before the white overlay starts fading in.
    /// </summary>
    [SerializeField]
    float waitSnowTime = 2;

    /// <summary>
    /// Length of the white overlay fade, both in and out; SetNextZoneRoutine also subtracts it from
    /// the blizzard duration.
    /// </summary>
    [SerializeField]
    float whiteScreenFadeTime = 1;

    /// <summary>
    /// Fade length of the loading screen; SetNextZoneRoutine also waits this long and subtracts it
    /// from the blizzard duration.
    /// </summary>
    [SerializeField]
    float loadingScreenFadeTime = 1;

    [SerializeField]
    public AudioMixerSnapshot startShapshot;

    [SerializeField]
    public Transform locatorsParent;

    [SerializeField]
    public GameObject tutorialParent;

    [SerializeField]
    public GameObject navigationObject;

    [SerializeField]
    private GameObject ZoneTransitionBlizzard;

    ControlModal inGameMenu;

    ControlModal currentWindow;

    /// <summary>
    /// Two parallel speech queues. ShowDialog picks a queue from the speaker's drum position, or
    /// lets the manager choose one when there is no speaker.
    /// </summary>
    DialogManager dialogs = new DialogManager(2);

    /// <summary>
    /// Setting this is the normal way to open or close a window, because the setter keeps pause
    /// state and dialog conditions in step with the open window.
    /// </summary>
    public ControlModal CurrentWindow
    {
        get { return currentWindow; }
        set
        {
            // While the explicit key lock is on, no window may become current: all five panels are
            // closed and the field keeps its old value.
            if (locked)
            {
                ActivateWindow(null);
                return;
            }
            // Opening a window when none was open saves the player's active pause and clears it;
            // the ActivePause setter may refuse the change in multiplayer or during a transition.
            if (value != null && currentWindow == null)
            {
                oldActivePause = ActivePause;
                ActivePause = false;
            }

            // Events fire only when the window actually changes and avoidDialogEvents is off.
            // Windows other than these five fire no event.
            if (currentWindow != value && !avoidDialogEvents)
            {
                if (currentWindow != null)
                {
                    if (currentWindow == inventoryWindow)
                        DialogEvent(Balance.DialogOpenedCondition.DialogType.Inventory, false);

                    if (currentWindow == mapWindow)
                        DialogEvent(Balance.DialogOpenedCondition.DialogType.Map, false);

                    if (currentWindow == toolsWindow)
                        DialogEvent(Balance.DialogOpenedCondition.DialogType.Tools, false);

                    if (currentWindow == bioWindow)
                        DialogEvent(Balance.DialogOpenedCondition.DialogType.Bio, false);

                    if (currentWindow == loreWindow)
                        DialogEvent(Balance.DialogOpenedCondition.DialogType.Lore, false);
                }

                if (value != null)
                {
                    if (value == inventoryWindow)
                        DialogEvent(Balance.DialogOpenedCondition.DialogType.Inventory, true);

                    if (value == mapWindow)
                        DialogEvent(Balance.DialogOpenedCondition.DialogType.Map, true);

                    if (value == toolsWindow)
                        DialogEvent(Balance.DialogOpenedCondition.DialogType.Tools, true);

                    if (value == bioWindow)
                        DialogEvent(Balance.DialogOpenedCondition.DialogType.Bio, true);

                    if (value == loreWindow)
                        DialogEvent(Balance.DialogOpenedCondition.DialogType.Lore, true);
                }
            }

            if (currentWindow != null)
            {
                LogModule<LogModuleConfigs.Global>.i("{0}({1}) closed", currentWindow.GetType().Name, currentWindow.gameObject.name);
            }

            currentWindow = value;

            if (currentWindow != null)
            {
                LogModule<LogModuleConfigs.Global>.i("{0}({1}) opened", currentWindow.GetType().Name, currentWindow.gameObject.name);
            }
            else if (oldActivePause != ActivePause)
            {
                // The saved active pause comes back only once no window remains open.
                ActivePause = oldActivePause;
            }

            // With a current window this closes every other panel; with none it closes all five.
            ActivateWindow(CurrentWindow);

        }
    }

    public GameOverUI GameOverPanel
    {
        get { return gamesOverUI; }
    }

    /// <summary>
    /// Static, so it is shared by the static members; Start and OnDestroy reset it so a new scene
    /// starts unpaused.
    /// </summary>
    private static bool activePause = false;

    public void SwitchActivePauseButton()
    {
        R.game.regime.SwitchActivePause();
    }

    public void SwitchActivePause()
    {
        // Toggling is ignored while any window is open, because the CurrentWindow setter owns the
        // pause state during that time.
        if (GamePanel.SceneInstance.currentWindow != null)
        {
            return;
        }

        activePause = !activePause;

        UpdatePauseState();
    }

    /// <summary>
    /// Unlike the ActivePause setter, this applies the value without the multiplayer, transition or
    /// window checks, and it refreshes the visuals even when the value is unchanged.
    /// </summary>
    public void SetPauseState(bool pause)
    {
        activePause = pause;

        UpdatePauseState();
    }

    public static bool ActivePause
    {
        get { return activePause; }
        set
        {
            // Changes are dropped in multiplayer, during a zone transition or an occult murder,
            // and while a window is open if the regime pauses for windows.
            if (R.game.IsMultiPlayer || 
                SceneInstance.NextZoneTransition ||
                (R.game.regime.WindowPause == true && GamePanel.SceneInstance.currentWindow != null))
            {
                return;
            }
            if (activePause != value)
            {
                activePause = value;
                UpdatePauseState();
            }
        }
    }

    /// <summary>
    /// Applies the static flag. It calls Pause with activePause true, so the WindowPause check is
    /// bypassed. It also grays the main camera, shows the pause label and hides the snow canvas
    /// while paused.
    /// </summary>
    private static void UpdatePauseState()
    {
        GamePanel.SceneInstance.Pause(activePause, true);
        Camera.main.GetComponent<UnityStandardAssets.ImageEffects.Grayscale>().enabled = activePause;
        GamePanel.SceneInstance.activePauseLabel.SetActive(activePause);
        GamePanel.SceneInstance.snowCanvas.SetActive(!activePause);
    }

    /// <summary>
    /// True only when the scheduler is stopped by something other than the player's active pause,
    /// for example by Pause from an open window.
    /// </summary>
    public static bool IsGamePaused
    {
        get
        {
            return !ActivePause && R.game.scheduler.IsStopped();
        }
    }

    /// <summary>
    /// Active-pause value saved when the first window opens and restored when the last one closes.
    /// </summary>
    private static bool oldActivePause = false;

    public GameObject activePauseLabel;


    public GameObject connectingPlayerParent;
    public Text nickNameConnectingPlayer;
    public Text timerConnectingPlayer;
    public float waitTimeConnectingPlayer = 25;

    public WorldChat chatPanel;

    public Dictionary<string, double> lastPhraseTime = new Dictionary<string, double>();

    /// <summary>
    /// Shows or hides the waiting-for-player overlay. The partner's tooltip is created on show and
    /// marked connected on hide.
    /// </summary>
    public void ShowWaitConnectingPlayer(PhotonPlayer player, bool value)
    {
        activePauseLabel.SetActive(value);
        Camera.main.GetComponent<UnityStandardAssets.ImageEffects.Grayscale>().enabled = value;
        connectingPlayerParent.SetActive(value);

        // partner is null when no squad character has this nickname. In that case no tooltip is
        // created, and the hide branch finds none to update.
        var partner = R.game.world.squad.AllCharacters.FirstOrDefault(e => e.NickName == player.NickName);
        nickNameConnectingPlayer.text = player.NickName;
        if (value)
        {
            if (partner != null)
            {
                // The PlayerConnecting status makes DialogManager add this tooltip to
                // dialogsConnectingPlayer, which is the list the hide branch searches.
                ShowDialog(partner, partner.Description, string.Empty, 5, 0, DialogStatus.PlayerConnecting);
            }
            StartCoroutine(StartTimerConnectingPlayer());
        }
        else
        {
            var dialog = dialogsConnectingPlayer.Find(d => ReferenceEquals(d.Entity, partner));
            dialogsConnectingPlayer.Remove(dialog);
            if (dialog != null)
            {
                dialog.SetDialogStatus(DialogStatus.PlayerConncected);
            }
            // Hiding always clears the pause, whatever the state was before the wait began.
            SetPauseState(false);
        }
    }

    public List<DialogTooltipIcon> dialogsConnectingPlayer = new List<DialogTooltipIcon>();

    /// <summary>
    /// Counts elapsed Photon network time while the waiting panel is active and shows it as mm:ss;
    /// for example, 75.4 s shows 01:15. The loop stops on the first frame after the panel is
    /// hidden.
    /// </summary>
    private IEnumerator StartTimerConnectingPlayer()
    {
        double oldTime = (float)PhotonNetwork.time;
        var currenttime = 0d;
        while (connectingPlayerParent.activeInHierarchy)
        {
            currenttime += (PhotonNetwork.time) - oldTime;
            oldTime = PhotonNetwork.time;
            TimeSpan ts = TimeSpan.FromSeconds(currenttime);
            timerConnectingPlayer.text = string.Format("{0}:{1}", ts.Minutes.ToString("00"), ts.Seconds.ToString("00"));
            yield return null;
        }
    }

    /// <summary>
    /// Set around a window change so that the CurrentWindow setter skips its dialog open/close
    /// events.
    /// </summary>
    public bool avoidDialogEvents = false;
    /// <summary>
    /// Acts only on a window that exists and is active: it closes the window through its
    /// back-button path and reports the dialog closed.
    /// </summary>
    private void CloseWindow(ControlModal window, Balance.DialogOpenedCondition.DialogType d)
    {
        if (window != null && window.gameObject.activeInHierarchy)
        {
            window.OnBackButton();
            DialogEvent(d, false);
        }
    }

    private void DialogEvent(Balance.DialogOpenedCondition.DialogType d, bool open)
    {
        Balance.DialogOpenedCondition.SetDialogOpened(d, open ? Balance.DialogOpenedCondition.Condition.Open : Balance.DialogOpenedCondition.Condition.Close);
    }

    /// <summary>
    /// Each of the five panels is closed unless it is the window being activated while a window is
    /// current; with currentWindow null, all of them close.
    /// </summary>
    private void ActivateWindow(ControlModal window)
    {
        if (currentWindow == null || window != inventoryWindow)
        {
            CloseWindow(inventoryWindow, Balance.DialogOpenedCondition.DialogType.Inventory);
        }
        if (currentWindow == null || window != mapWindow)
        {
            CloseWindow(mapWindow, Balance.DialogOpenedCondition.DialogType.Map);
        }
        if (currentWindow == null || window != toolsWindow)
        {
            CloseWindow(toolsWindow, Balance.DialogOpenedCondition.DialogType.Tools);
        }
        if (currentWindow == null || window != bioWindow)
        {
            CloseWindow(bioWindow, Balance.DialogOpenedCondition.DialogType.Bio);
        }
        if (currentWindow == null || window != loreWindow)
        {
            CloseWindow(loreWindow, Balance.DialogOpenedCondition.DialogType.Lore);
        }
    }

    public Button InventoryButton { get { return inventoryButton; } }

    public Button ToolWindowButton { get { return toolWindowButton; } }

    public DrumOfCharactersUINew Drum { get { return drum; } }

    /// <summary>
    /// These window fields are filled by the Instantiate methods. The Show toggles below
    /// dereference them directly, so the matching Instantiate call must run first.
    /// </summary>
    [HideInInspector]
    public CommonInventory inventoryWindow;

    [HideInInspector]
    public ToolsWindow toolsWindow;

    [HideInInspector]
    public MapWindow mapWindow;

    [HideInInspector]
    public BioWindow bioWindow;

    [HideInInspector]
    public ControlModal loreWindow;

    Coroutine madnessCoro;

    Coroutine useItemCoro;

    Coroutine nextZoneCoro;

    Coroutine occultMurderCoro;

    /// <summary>
    /// Kept apart from occultMurderCoro so that NextZoneTransition can turn false while the murder
    /// routine is still waiting for the zone change to end.
    /// </summary>
    bool occultMurderInProgress = false;

    Coroutine showToolsWindowCoroutine;

    Coroutine showInventoryCoroutine;

    Coroutine showMapWindowCoroutine;

    Coroutine showBioWindowCoroutine;

    Coroutine murderRoutine;

    Coroutine chatDisabling; 

    public bool NextZoneTransition 
    { 
        get 
        {     
            return nextZoneCoro != null || occultMurderInProgress; 
        } 
    }

    public bool InGameMenuActive 
    { 
        get 
        { 
            return inGameMenu != null && inGameMenu.gameObject.activeSelf; 
        } 
    }

    /// <summary>
    /// Explicit part of the key lock; while it is true, the CurrentWindow setter refuses any
    /// window.
    /// </summary>
    bool locked = false;

    /// <summary>
    /// Reads true when any of these holds: the explicit lock is on, the in-game menu is shown, a
    /// madness pop-up is running, or a zone transition is running. Writing changes only the
    /// explicit lock.
    /// </summary>
    public bool LockedKeys 
    { 
        get 
        { 
            return locked || InGameMenuActive || madnessCoro != null || nextZoneCoro != null; 
        } 
        set 
        { 
            locked = value; 
        } 
    }

    /// <summary>
    /// Nesting counter: each LockedClick = true needs a matching false, and the click blocker stays
    /// up while the counter is above zero.
    /// </summary>
    int lockedClickCounter = 0;

    GameObject lockedClick;

    public bool LockedClick
    {
        get { return lockedClickCounter > 0; }
        set
        {
            if (value) lockedClickCounter += 1;
            else
            {
                lockedClickCounter -= 1;
                if (lockedClickCounter < 0)
                {
                    // A release with no matching lock is logged and the counter is clamped to
                    // zero.
                    LogModule<LogModuleConfigs.Global>.e("Invalid usage of locked click");
                    lockedClickCounter = 0;
                }
            }
            // The blocker is built once, on first write: a fully transparent Image stretched over
            // the whole panel by anchors 0 to 1.
            if (lockedClick == null)
            {
                lockedClick = new GameObject("LockBackGamePanel", typeof(RectTransform));
                lockedClick.AddComponent<Image>().color = Vector4.zero;
                lockedClick.SetParent(transform);
                lockedClick.transform.localPosition = Vector3.zero;
                lockedClick.transform.localEulerAngles = Vector3.zero;
                lockedClick.transform.localScale = Vector3.one;
                var lockedClickRect = (RectTransform)lockedClick.transform;
                lockedClickRect.anchorMin = Vector2.zero;
                lockedClickRect.anchorMax = Vector2.one;
                lockedClickRect.pivot = Vector2.one / 2;
            }
            // Visibility follows the counter on every write, so locking and unlocking reuse the
            // same object.
            lockedClick.SetActive(lockedClickCounter > 0);
        }
    }

    /// <summary>
    /// The line is parented to from, so it moves with that transform and is destroyed with it; the
    /// caller owns the returned object.
    /// </summary>
    public GameObject ConnectCirclesByLine(RectTransform from, RectTransform to, float radiusFrom = 0, float radiusTo = 0)
    {
        var line = Instantiate(linePrefab);
        line.SetParent(from);
        line.target = to;
        line.radius = radiusTo;
        line.selfRadius = radiusFrom;
        return line.gameObject;
    }


    public void RestartGame()
    {
        R.game.Restart();
    }
    /// <summary>
    /// State that activatePauseSnapshot(false) restores: the previous mixer snapshot and the
    /// previous music mute flag.
    /// </summary>
    [HideInInspector]
    public AudioMixerSnapshot oldSnapshot;
    public AudioMixerSnapshot muteSnapshot;
    public AudioMixerSnapshot normalSnapshot;
    [HideInInspector]
    public bool oldMuteMusic;
    /// <summary>
    /// true forces the normal snapshot and unmutes music. false restores the saved mute flag and
    /// the saved snapshot, or the normal snapshot if none was saved. Pause passes in whether the
    /// scheduler is stopped.
    /// </summary>
    public void activatePauseSnapshot(bool value)
    {
        if (value)
        {
            SceneInstance.normalSnapshot.TransitionTo(0);

            SingletonComponent<MusicManager>.Instance.Mute = false;
        } else
        {
            SingletonComponent<MusicManager>.Instance.Mute = SceneInstance.oldMuteMusic;
            if(SceneInstance.oldSnapshot != null)
            {
                SceneInstance.oldSnapshot.TransitionTo(0);
            }
            else
            {
                SceneInstance.normalSnapshot.TransitionTo(0);
            }
        }
    }

  
    public void MuteGameSounds(bool isMute, float transitionTime = 0f)
    {
        if (B.worldGeneration.Editor.logMuteSounds)
        {
            LogModule<LogModuleConfigs.Global>.i("Mute all sounds {0}.", isMute);
        }

        // The mute snapshot is used only when both snapshots are assigned; otherwise the normal
        // snapshot is applied even when isMute is true.
        if (isMute && muteSnapshot != null && normalSnapshot != null)
        {
            muteSnapshot.TransitionTo(transitionTime);
        }
        else
        {
            normalSnapshot.TransitionTo(transitionTime);
        }
    }

    /// <summary>
    /// Does nothing on the alien ship zone. Otherwise it hides the HUD and, after gameOverDelay,
    /// shows the game-over UI.
    /// </summary>
    public void ShowEndingDialog()
    {
        if (R.game.world.isCurrentZoneAlienShip) return;

        if (R.game.IsMultiPlayer)
        {
            // In multiplayer the room gets the GO property, is closed and hidden, and is capped at
            // the current player count.
            PhotonUtils.SetProperty(PhotonNetwork.room, "GO", true);
            PhotonNetwork.room.IsOpen = false;
            PhotonNetwork.room.IsVisible = false;
            PhotonNetwork.room.MaxPlayers = PhotonNetwork.playerList.Length;
        }

        LogModule<LogModuleConfigs.Global>.i("GAME OVER");
        // Hides every direct child of the panel; the game-over UI is created later as a separate
        // object.
        foreach (RectTransform c in transform)
            c.SetActive(false);

        ActivateWindow(null);
        // Invoke finds the method by its name string, so the name must match DoShowGameOver; the
        // delay runs on scaled time.
        Invoke("DoShowGameOver", gameOverDelay);
    }


    /// <summary>
    /// Does the same HUD hiding as ShowEndingDialog but makes no room changes and shows no
    /// game-over screen. On the alien ship it also deactivates the StartChildrenSounds object.
    /// </summary>
    public void HideUiInterface()
    {
        if (R.game.world.isCurrentZoneAlienShip)
        {
            var childrenSound = FindObjectOfType<StartChildrenSounds>();
            if (childrenSound != null)
            { 
                childrenSound.SetActive(false);
            }
        }

        LogModule<LogModuleConfigs.Global>.i("GAME OVER");
        foreach (RectTransform c in transform)
            c.SetActive(false);

    }

    void DoShowGameOver()
    {
        Instantiate(this.gamesOverUI);
    }

    public void ShowInGameMenuClick()
    {
        ShowInGameMenu();
    }

    /// <summary>
    /// Same test as InGameMenuActive.
    /// </summary>
    public bool IsInGameMenuShown()
    {
        return inGameMenu != null && inGameMenu.gameObject.activeSelf;
    }

    /// <summary>
    /// Waits for the click sound to end, then plays whatever sounds holds at that moment, so a
    /// later ShowInGameMenu call can swap the clip before it plays.
    /// </summary>
    private IEnumerator WindowAppearSound(float time)
    {
        yield return new WaitForSecondsUnscaled(time);
        if (sounds != null && sounds.clips.Count > 0)
        {
            SingletonComponent<SoundManager>.Instance.PlaySound(sounds);
        }
    }

    SoundConfig sounds = null;

    /// <summary>
    /// Toggles the in-game menu. It closes the chat when opening, plays the click and then the open
    /// or close sound, and raises the menu above any open window.
    /// </summary>
    public void ShowInGameMenu()
    {
        this.sounds = null;
        var delay = SingletonComponent<SoundManager>.Instance.PlaySound(B.gameSettings.soundSettings.buttonClickSound);
        bool show = true;
        if (inGameMenu == null)
        {
            // The first call only creates the menu and show stays true; ShowControlModal may pause
            // time if the prefab has an Animator.
            ShowControlModal(ref inGameMenu, B.res.windows.InGameMenu.asset);
        }
        else
        {
            show = !inGameMenu.gameObject.activeSelf;
        }

        if (show)
        {
            CloseChat();
        }

        this.sounds = show ? B.gameSettings.soundSettings.inGameMenuAppears : B.gameSettings.soundSettings.inGameMenuClose;
        StartCoroutine(WindowAppearSound(delay));
        // EnableWindow can refuse, in which case tooltips and sorting order are left alone; the
        // sound coroutine has already started by then.
        if (!(inGameMenu as InGameMenuUI).EnableWindow(show))
            return;

        if (show)
        {
            // Opening the menu destroys every registered tooltip.
            activeTooltips.ForEach(tooltip =>
            {
                if (tooltip != null)
                    Destroy(tooltip);
            });

            var activeWindow = SceneInstance.CurrentWindow;
            if (activeWindow != null)
            {
                var activewindowCanvas = activeWindow.gameObject.GetComponentInChildren<Canvas>();
                var igmCanvas = inGameMenu.gameObject.GetComponentInChildren<Canvas>();
                // Sets the menu canvas 5 sorting steps above the active window's canvas; both
                // objects must contain a Canvas.
                igmCanvas.sortingOrder = activewindowCanvas.sortingOrder + 5;
            }
        }
    }

    public void ShowInventory()
    {
        if (!inventoryWindow.gameObject.activeInHierarchy)
        {
            // Opening is refused while any idle hero still has an item task keyed to itself;
            // closing is always allowed.
            if (R.game.world.squad.Heroes.Any(hero => hero.ActiveTask == null && hero.Items.ItemTasks.ContainsKey(hero)))
            {
                return;
            }
        }

        // Only one toggle can be pending at a time, and the inventory cannot toggle while the bio
        // window is open.
        if (showInventoryCoroutine == null && !bioWindow.gameObject.activeInHierarchy)
        {
            bool show = !(inventoryWindow.gameObject.activeSelf);
            if (show)
            {
                CloseChat();
            }
            showInventoryCoroutine = StartCoroutine(ShowInventoryCoroutine());
        }
    }

    /// <summary>
    /// The open/closed state is read again after the click delay, so the direction is decided when
    /// the toggle happens, not when it was requested.
    /// </summary>
    IEnumerator ShowInventoryCoroutine()
    {
        var time = SingletonComponent<SoundManager>.Instance.PlaySound(B.gameSettings.soundSettings.buttonClickSound);
        yield return new WaitForSecondsUnscaled(time);
        bool show = !(inventoryWindow.gameObject.activeSelf);
        var ss = B.gameSettings.soundSettings;
        SingletonComponent<SoundManager>.Instance.PlaySound(show ? ss.inventoryAppearsSound : ss.inventoryCloseSound);
        inventoryWindow.EnableInventory(show);
        this.showInventoryCoroutine = null;
    }

    /// <summary>
    /// Creates the inventory hidden. The ref starts null, so ShowControlModal has no earlier
    /// instance to close.
    /// </summary>
    public CommonInventory InstantiateInventory()
    {
        ControlModal w = null;
        ShowControlModal(ref w, B.res.windows.InventoryPrefab.asset);
        inventoryWindow = (CommonInventory)w;
        inventoryWindow.EnableInventory(false);
        return inventoryWindow;
    }

    public void ShowToolsWindow()
    {
        // Toggles the tools window for the character in InputController.CurrentCharacter, which
        // must be set.
        ShowToolsWindow(!toolsWindow.gameObject.activeSelf, null, InputController.CurrentCharacter.Entity, true, false);
    }

    public void ShowToolsWindow(bool show, ITaskHolder taskHolder = null, CharacterEntity character = null, bool withSound = true, bool avoidEvents = false)
    {
        // Ignored while a toggle is pending. A show request while the tools window is already
        // current also does nothing, but hiding still goes through.
        if (showToolsWindowCoroutine != null || CurrentWindow is ToolsWindow && show == true)
        {
            return;
        }
        if (show)
        {
            CloseChat();
        }
        showToolsWindowCoroutine = StartCoroutine(this.ShowToolsWindowCoroutine(show, taskHolder, character, withSound, avoidEvents));

    }


    IEnumerator ShowToolsWindowCoroutine(bool show, ITaskHolder taskHolder, CharacterEntity character, bool withSound, bool avoidEvents)
    {
        if (withSound)
        {
            var time = SingletonComponent<SoundManager>.Instance.PlaySound(B.gameSettings.soundSettings.buttonClickSound);
            yield return new WaitForSecondsUnscaled(time);
            var ss = B.gameSettings.soundSettings;
            SingletonComponent<SoundManager>.Instance.PlaySound(show ? ss.toolsWindowAppears : ss.toolsWindowClose);
        }
        else
        {
             // Without sound, the change still waits one frame, so it never happens in the
             // caller's frame.
             yield return null;
        }

        // With avoidEvents, window changes made inside EnableToolsWindow skip the setter's dialog
        // events; the flag is cleared right after the call.
        if (avoidEvents)
            avoidDialogEvents = true;
        toolsWindow.EnableToolsWindow(show, taskHolder, character);
        if (avoidEvents)
            avoidDialogEvents = false;

        this.showToolsWindowCoroutine = null;
    }

    public void InstantiateToolsWindow()
    {
        ControlModal control = null;
        ShowControlModal(ref control, B.res.windows.ToolsWindowPrefab.asset);
        toolsWindow = (ToolsWindow)control;
        // Unlike the other Instantiate methods, this one enables the new window at once, with no
        // task holder or character.
        toolsWindow.EnableToolsWindow(true, null, null);
    }

    /// <summary>
    /// Writes currentWindow directly through ShowControlModal, which bypasses the CurrentWindow
    /// setter's events and pause bookkeeping. If an exchange window is already current, it is
    /// closed and nothing new opens, so a second call toggles it off.
    /// </summary>
    public void ShowExchange(ItemsPoolComponent firstHero, ItemsPoolComponent secondHero)
    {
        ShowControlModal(ref currentWindow, B.res.windows.ExchangePrefab.asset);
        if (CurrentWindow != null)
        {
            ((ExchangeUI)CurrentWindow).Ctor(firstHero, secondHero);
        }
    }

    public void InstantiateMapWindow()
    {
        ControlModal control = null;
        ShowControlModal(ref control, B.res.windows.MapPrefab.asset);
        mapWindow = (MapWindow)control;
        mapWindow.EnableMapWindow(false);
    }

    IEnumerator ShowMapWindowsCoroutine(bool show)
    {
        var time = SingletonComponent<SoundManager>.Instance.PlaySound(B.gameSettings.soundSettings.buttonClickSound);
        yield return new WaitForSecondsUnscaled(time);
        var ss = B.gameSettings.soundSettings;
        SingletonComponent<SoundManager>.Instance.PlaySound(show ? ss.mapAppears : ss.mapClose);
        mapWindow.EnableMapWindow(show);
        this.showMapWindowCoroutine = null;
    }

    public void ShowMap()
    {
        // The chat closes on an open request even when a toggle is already pending and this
        // request is then dropped.
        var show = !mapWindow.gameObject.activeSelf;

        if(show)
        {
            CloseChat();
        }
        
        if (showMapWindowCoroutine == null)
        {
            showMapWindowCoroutine = StartCoroutine(this.ShowMapWindowsCoroutine(show));
        }
    }

    public void ShowChatAndType()
    {
        // Only multiplayer has chat. A pending delayed close is cancelled and the explicit key
        // lock is set before typing starts.
        if (!R.game.IsMultiPlayer)
            return;
        if (chatDisabling != null)
        {
            StopCoroutine(chatDisabling);
        }
        LockedKeys = true;
        chatPanel.ShowAndType();
    }

    public void ShowChatDialog(string message, string senderID)
    {

        var charDesc = PhotonConnection.instance.GetChosenCharacter(senderID);
        // First throws when no hero has the sender's chosen character description.
        var sender = R.game.world.squad.Heroes.First(x => x.Description == charDesc);
        ShowDialog(sender, charDesc, message, 0, 0, DialogStatus.ChatMessage);
    }

    public void CloseChat()
    {
        if (chatDisabling != null)
        {
            StopCoroutine(chatDisabling);
        }
        chatPanel.Close(false);
    }

    /// <summary>
    /// Each call restarts the delay, so only the last request closes the chat.
    /// </summary>
    public void CloseChatDelay()
    {
        if (chatDisabling != null)
        {
            StopCoroutine(chatDisabling);
        }
        chatDisabling = StartCoroutine(DisablingChat());
    }

    IEnumerator DisablingChat()
    {
        // Uses scaled time, unlike the window coroutines, which wait with WaitForSecondsUnscaled.
        yield return new WaitForSeconds(chatDisablingTime);
        chatPanel.Close(false);
    }

    public void InstantiateBioWindow()
    {
        ControlModal control = null;
        ShowControlModal(ref control, B.res.windows.BioWindowPrefab.asset);
        bioWindow = (BioWindow)control;
        bioWindow.EnableBioWindow(false, null);
    }

    /// <summary>
    /// Swaps between the bio window and the inventory, keeping game sounds muted from after the
    /// open or close sound until the swap ends.
    /// </summary>
    IEnumerator ShowBioWindowCoroutine(bool show, Balance.CharacterDescription character = null)
    {
        Balance.GameSettings.SoundSettings ss = B.gameSettings.soundSettings;
        var delay = SingletonComponent<SoundManager>.Instance.PlaySound(show ? ss.bioAppears : ss.bioClose);
        yield return new WaitForSecondsUnscaled(delay);
        MuteGameSounds(true, 0);
        yield return null;

        if (show)
        {
            // Showing hides the inventory first. Hiding closes the bio window, waits until no idle
            // hero has an item task keyed to itself, and then shows the inventory again.
            inventoryWindow.EnableInventory(!show);
            bioWindow.EnableBioWindow(show, character);
        }
        else
        {
            bioWindow.EnableBioWindow(show, character);
            if (R.game.world.squad.Heroes.Any(hero => hero.ActiveTask == null && hero.Items.ItemTasks.ContainsKey(hero)))
            {
                yield return new WaitUntil(() => !R.game.world.squad.Heroes.Any(hero => hero.ActiveTask == null && hero.Items.ItemTasks.ContainsKey(hero)));
            }
            inventoryWindow.EnableInventory(!show);
        }
        MuteGameSounds(false, 0);
        this.showBioWindowCoroutine = null;
    }

    public void ShowBioWindow(Balance.CharacterDescription character = null)
    {
        // No-op while a toggle is pending; character goes to the bio window both when it opens and
        // when it closes.
        if (showBioWindowCoroutine == null)
        {
            bool show = !bioWindow.gameObject.activeSelf;
            if (show)
            {
                CloseChat();
            }
            showBioWindowCoroutine = StartCoroutine(ShowBioWindowCoroutine(show, character));
        }
    }

    /// <summary>
    /// Returns null and does nothing while any window is current. Otherwise the previous graphic is
    /// closed and time resumed; a non-null prefab then replaces it and pauses time unless the
    /// tutorial is selected. A null prefab only closes the old graphic.
    /// </summary>
    public ControlModal ShowGraphic(ControlModal prefab = null)
    {
        if (CurrentWindow != null)
            return null;
        if (additionalGraphic != null)
        {
            additionalGraphic.Close();
            Pause(false);
        }
        if (prefab != null)
        {
            additionalGraphic = Instantiate(prefab);
            if (!MainMenuScene.TutorialSelected)
                Pause(true);
        }
        return additionalGraphic;
    }

    public void ShowDevPanel()
    {
        devPanel.SetActive(!devPanel.activeSelf);
    }

    ControlModal additionalGraphic = null;

    /// <summary>
    /// Lets time run until every squad item task is finished. It then pauses again only if a window
    /// is still open and the tutorial is not selected.
    /// </summary>
    IEnumerator WaitForUseItem()
    {
        Pause(false);
        yield return new WaitWhile(() => R.game.world.squad.Items.ItemTasks.Any());
        if (CurrentWindow != null && !MainMenuScene.TutorialSelected)
            Pause(true);
        useItemCoro = null;
    }

    public void ShowDialog(CharacterEntity entity, Balance.CharacterDescription description, 
        string text, float time = 0.0f, float deferedTime = 0.0f, DialogStatus status = DialogStatus.None)
    {
        // With a speaker, integer division of (drum position + 1) by the icon count picks the
        // list; for example, with 4 icons, positions 0 to 2 give list 0 and position 3 gives list
        // 1. Without a speaker, -1 lets DialogManager choose.
        int index = entity != null ? (drum.IndexOfIcon(entity.Instance as Hero) + 1) / drum.IconsCount() : -1;

        dialogs.ShowDialog(entity, description, text, index, time, deferedTime, status);
    }

    public void OccultMurder(ITaskHolder holder, ITaskHolder zoneBlocker, CharacterEntity murderer, CharacterEntity victim, bool finalZone)
    {
        occultMurderCoro = StartCoroutine(MurderRoutine(holder, zoneBlocker, murderer, victim, finalZone));
    }

    /// <summary>
    /// Stages the occult murder behind a blizzard, then hands over to the zone change and waits for
    /// it to finish before restoring heroes and input.
    /// </summary>
    private IEnumerator MurderRoutine(ITaskHolder holder, ITaskHolder zoneBlocker, CharacterEntity murderer, CharacterEntity victim, bool finalZone)
    {
        // The flag makes NextZoneTransition true, which blocks ActivePause changes. softGodMode
        // stays on until the zone routine turns it off. MadnessAppear ignores calls while
        // occultMurderCoro is set.
        occultMurderInProgress = true;
        B.gameSettings.cheats.softGodMode = true;
        LockedKeys = true;
        LockedClick = true;

        var blizzard = new Blizzard();
        // The storm spawns and the white overlay fades in, so the camera jump and altar setup
        // happen behind a white screen.
        yield return blizzard.Create(transform, ZoneTransitionBlizzard);
        yield return blizzard.WaitForSnow(waitSnowTime, whiteScreenFadeTime);

        if (holder.room != null) holder.room.IsAvailable = true;
        InputController.SetCameraOnWorldPos(holder.InstancePos, false);
        var altar = Altar.Ctor(holder, murderer, victim);
        // Heroes fade out while the altar scene plays and fade back in only after the zone change
        // finishes.
        R.game.world.squad.Heroes.ForEach(h => h.Instance.SetVisibleByFade(false));
        blizzard.WhtieScreen.DOFade(0, whiteScreenFadeTime);
        altar.StartAnimation();
        SingletonComponent<SoundManager>.Instance.PlaySound(B.gameSettings.soundSettings.cultistSound);
        // Waits to the end of the frame, then polls until the altar reports the murder complete.
        yield return new UnityEngine.WaitForEndOfFrame();
        yield return new WaitUntil(() => altar.MurderCompleted);

        // The victim disappears instantly and is not destroyed.
        victim.HandleAction(new Balance.DisappearHeroAction(disappearanceTime: 0, applyOnHolder: false, destroy: false));
        yield return null;
        // This blizzard is removed before the zone change starts, because that change creates its
        // own.
        blizzard.Destroy();

        if (finalZone)
        {
            // Passes fairTransition false, so no heroes are walked to the exit and
            // SetNextStateAction is skipped.
            SetFinalZone(zoneBlocker, false);
        }
        else
        {
            SetNextZone(zoneBlocker, false);        
        }

        // From here on, NextZoneTransition depends on nextZoneCoro alone.
        occultMurderInProgress = false;

        // If SetFinalZone's aggregator check failed, nextZoneCoro was never set and this wait ends
        // at once.
        yield return new WaitWhile(() => nextZoneCoro != null);

        R.game.world.squad.Heroes.ForEach(h => h.Instance.SetVisibleByFade(true));
        Destroy(altar.gameObject);

        // One release matches the single LockedClick = true above.
        LockedKeys = false;
        LockedClick = false;

        occultMurderCoro = null;
    }

    public void MadnessAppear(Madness madness, CharacterEntity hero)
    {
        // Dropped entirely during an occult murder. Otherwise the pop-up is queued, and a display
        // coroutine starts only if none is running; the running one drains the queue.
        if (occultMurderCoro == null)
        {
            madnessesToShow.Enqueue(new KeyValuePair<Madness, CharacterEntity>(madness, hero));
            madnessCoro = madnessCoro ?? StartCoroutine(MadnessAppearance());
        }
    }

    IEnumerator MadnessAppearance()
    {
        var madness = madnessesToShow.Dequeue();
        var appearance = Instantiate(madnessAppearance);
        appearance.SetParent(transform);
        appearance.Icon = madness.Key.Icon;
        appearance.Text = madness.Key.Caption;
        appearance.HeroIcon = madness.Value.Description.madnessIcon;
        var animator = appearance.GetComponent<Animator>();
        // normalizedTime reaches 1 once the current state on layer 0 has played through one time.
        yield return new WaitUntil(() => animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1);

        var characterIcon = GetBigCharacterIcon();

        // The small icon is animated only if the big portrait still shows the same hero and that
        // hero still carries this exact effect object.
        if (characterIcon.CurrentCharacter == madness.Value.Instance && characterIcon.CurrentCharacter.Entity.Effects.Any(effect => ReferenceEquals(effect.effect, madness.Key)))
        {
            MadnessIconUI[] icons = characterIcon.MadnessContainer.GetComponentsInChildren<MadnessIconUI>();
            MadnessIconUI icon = icons.Find(i => i.effect == madness.Key);
            if (icon != null)
            {
                icon.GetComponentInChildren<Animator>(true).gameObject.SetActive(true);
            }
        }

        Destroy(appearance.gameObject);
        // Restarts itself until the queue is empty; madnessCoro stays set throughout, which keeps
        // LockedKeys true.
        if (madnessesToShow.Count > 0)
        {
            madnessCoro = StartCoroutine(MadnessAppearance());
        }
        else
        {
            madnessCoro = null;
        }
    }

    #region QTE

    /// <summary>
    /// Coin QTEs always use the coin window. Otherwise a custom prefab is used when the QTE asks
    /// for one, or the default window if not. The message is localized from the QTE name, and the
    /// tooltip passed on is null.
    /// </summary>
    public QTEDialogWindow ShowQTE(Character character, Balance.QTE qte, IEnumerable<Balance.ICharacterModifyAction> defaultAction)
    {
        DialogTooltip tooltip = null;
        string message = LC.T(qte.name);
        QTEDialogWindow dialog = Instantiate(qte.IsCoinQTE ? B.res.prefabs.QTECoinWindow.asset : (qte.UseCustomPrefab
            ? qte.CustomQTEDialogWindow.asset
            : B.res.prefabs.QTEDialogWindow.asset));
        dialog.SetParent(this.transform);
        dialog.Speaker = character;
        dialog.Message = message;
        dialog.Ctor(qte, character, defaultAction, tooltip);
        return dialog;
    }

    #endregion

    public Coroutine ResumeWhileUseItem()
    {
        // Starts at most one WaitForUseItem; later calls get back the coroutine already running.
        return useItemCoro = useItemCoro ?? StartCoroutine(WaitForUseItem());
    }

    public void Pause(bool pause, bool activePause = false)
    {
        // Without activePause, the call does nothing unless the regime pauses for windows. The
        // parameter hides the static field of the same name.
        if (activePause == false && R.game.regime.WindowPause == false)
        {
            return;
        }

        if (pause)
            R.game.regime.StopTime();
        else
            R.game.regime.ContinueTime();
        // The snapshot follows whether the scheduler is actually stopped after the call above.
        activatePauseSnapshot(R.game.scheduler.IsStopped());

        AudioSource[] audioSources = FindObjectsOfType(typeof(AudioSource)) as AudioSource[];
        if (R.game.scheduler.IsStopped())
        {
            foreach (AudioSource s in audioSources)
            {
                // Sources under the MusicManager or under StartChildrenSounds are never paused.
                if (s.GetComponentInParent<MusicManager>() != null || s.GetComponent<MusicManager>() != null
                    || s.GetComponentInParent<StartChildrenSounds>() != null)
                    continue;
                // && binds tighter than ||, so a looping source is paused whether or not it is
                // playing. Other sources are paused only if they are playing with more than
                // playRemainTime left.
                if (s.clip != null && s.isPlaying && s.clip.length - s.time > playRemainTime || s.loop)
                    s.Pause();
            }
        }
        else
        {
            // Resuming unpauses every audio source in the scene, including ones that were skipped
            // when pausing.
            foreach (AudioSource s in audioSources)
                s.UnPause();
        }
    }

    /// <summary>
    /// Opens prefab into instance, or closes instance when a window of the prefab's type is already
    /// there. Registered tooltips are moved to follow the change.
    /// </summary>
    private void ShowControlModal(ref ControlModal instance, ControlModal prefab)
    {
        // Unity's null comparison also matches tooltips that have been destroyed, so those are
        // dropped here.
        activeTooltips.RemoveAll(tooltip => tooltip == null);

        if (instance != null)
        {
            // Tooltips move back under the panel before the old window closes.
            activeTooltips.ForEach(tooltip => tooltip.SetParent(transform));
            instance.Close();
            Pause(false);
            // Any open instance whose component type matches the prefab's counts as the same
            // window: it stays closed and instance becomes null.
            if (instance.GetType() == prefab.GetType())
            {
                instance = null;
                return;
            }
        }

        instance = Instantiate(prefab);

        // Tooltips go under CurrentWindow, which is the new instance only when the caller passed
        // currentWindow by ref.
        activeTooltips.ForEach(tooltip => tooltip.SetParent(CurrentWindow));

        // Time pauses only for windows with an Animator, and not while an item use is running or
        // in the tutorial.
        if (useItemCoro == null && instance.GetComponent<Animator>() != null && !MainMenuScene.TutorialSelected)
            Pause(true);
    }

    /// <summary>
    /// Tooltips registered through SetTooltipParent. They are re-parented as windows open and
    /// close, and destroyed ones are pruned lazily.
    /// </summary>
    List<GameObject> activeTooltips = new List<GameObject>();

    public void SetTooltipParent(GameObject tooltip)
    {
        activeTooltips.Add(tooltip);
        tooltip.SetParent(CurrentWindow == null ? transform : CurrentWindow.transform);
    }

    /// <summary>
    /// Toggles the log panel and moves the target task panel to the marker for the new state:
    /// posIfLogClose when the log was open, posIfLogOpen when it was closed.
    /// </summary>
    public void OpenCloseLog()
    {
        var logOpened = gameLogOpened.isActiveAndEnabled;

        var ss = B.gameSettings.soundSettings;
        SingletonComponent<SoundManager>.Instance.PlaySound(logOpened ? ss.logPanelAppears : ss.logPanelClose);

        gameLogOpened.SetActive(!logOpened);
        var targetpos = logOpened ? gameLogOpened.GetComponent<ScrolledGameLog>().posIfLogClose.GetComponent<RectTransform>().position
            : gameLogOpened.GetComponent<ScrolledGameLog>().posIfLogOpen.GetComponent<RectTransform>().position;
        targetTask.GetComponent<RectTransform>().position = targetpos;
    }

    /// <summary>
    /// Missing arguments come from the UI settings. The returned coroutine is the handle
    /// StopBlinking needs.
    /// </summary>
    public Coroutine StartBlinking(IEnumerable<GameObject> objs, int? times = null, float? duration = null, float? minValue = null)
    {
        times = times ?? B.gameSettings.visual.UIsettings.BlinkTimes;
        duration = duration ?? B.gameSettings.visual.UIsettings.BlinkDuration;
        minValue = minValue ?? B.gameSettings.visual.UIsettings.BlinkMinFade;
        var result = StartCoroutine(Blink(objs, times.Value, duration.Value, minValue.Value));

        // The coroutine is the key, so StopBlinking can find the objects and reset their alpha.
        blinkingObjects.Add(result, objs);

        return result;
    }

    /// <summary>
    /// Unknown handles are ignored. Known ones stop at once, and their objects snap to full alpha.
    /// </summary>
    public void StopBlinking(Coroutine coroutine)
    {
        IEnumerable<GameObject> objs;
        if (blinkingObjects.TryGetValue(coroutine, out objs))
        {
            StopCoroutine(coroutine);
            foreach (var obj in objs)
            {
                obj.DOFade(1, 0);
            }
            blinkingObjects.Remove(coroutine);
        }
    }

    private Dictionary<Coroutine, IEnumerable<GameObject>> blinkingObjects = new Dictionary<Coroutine, IEnumerable<GameObject>>();

    /// <summary>
    /// times counts full blinks, each a fade down and back up, so it is doubled into steps. The
    /// target starts at minValue and flips each step. For example, times 2 and duration 0.3 fade to
    /// min, 1, min, 1 over about 1.2 s of scaled time. A times of 0 or less still runs one step.
    /// </summary>
    private IEnumerator Blink(IEnumerable<GameObject> objs, int times, float duration, float minValue)
    {
        float value = minValue;
        times *= 2;

        do
        {
            foreach (var obj in objs)
                obj.DOFade(value, duration);

            value = value > minValue ? minValue : 1;
            times--;

            yield return new WaitForSeconds(duration);
        }
        while (times > 0);
    }

    /// <summary>
    /// speed is a change in alpha per frame, not per second, so the blink rate depends on frame
    /// rate.
    /// </summary>
    public Coroutine BlinkUnscaled(GameObject objs, int times, float speed, float minValue = 0f)
    {
        return StartCoroutine(DOFadeUnscaled(objs, times, speed, minValue));
    }

    /// <summary>
    /// Stops early if the object is destroyed. Graphics are collected again on every step, so
    /// children added mid-blink are included. An object with no Graphic children fails inside Fade.
    /// </summary>
    IEnumerator DOFadeUnscaled(GameObject gameObj, int times, float speed, float minValue = 0)
    {
        float value = minValue;
        times *= 2;

        do
        {
            if (gameObj == null)
                yield break;

            var graphics = gameObj.GetComponentsInChildren<Graphic>();
            yield return StartCoroutine(Fade(graphics, speed, value));

            value = value > minValue ? minValue : 1;
            times--;
        }
        while (times > 0);
    }

    /// <summary>
    /// Starts from the first graphic's alpha and steps it by speed once per frame; for example, 1
    /// to 0 at 0.1 takes about 10 frames. It then snaps every graphic to endValue. objs must hold
    /// at least one element, and a destroyed graphic ends the fade without the final snap.
    /// </summary>
    public IEnumerator Fade(Graphic[] objs, float speed, float endValue)
    {
        float alphaValue = objs[0].color.a;
        bool isDecrease = alphaValue > endValue;
        speed = isDecrease ? -speed : speed;
        bool isExit;

        do
        {
            alphaValue += speed;
            foreach (var obj in objs)
            {
                if (obj == null)
                    yield break;
                var col = obj.color;
                obj.color = new Color(col.r, col.g, col.b, alphaValue);
            }
            yield return null;
            var first = objs.FirstOrDefault();
            isExit = first != null && (isDecrease ? first.color.a > endValue : first.color.a < endValue);
        }
        while (isExit);

        foreach (var obj in objs)
        {
            if (obj != null)
                obj.color = new Color(obj.color.r, obj.color.g, obj.color.b, endValue);
        }
    }

    /// <summary>
    /// Time-based on unscaled delta: alpha is currentTime / time. Fading in therefore runs 0 to 1
    /// and fading out runs 1 to 0 over time seconds, whatever the starting alpha; for example, with
    /// time 0.5, alpha is 0.5 after 0.25 s. endValue sets only the direction and the final snap.
    /// </summary>
    public IEnumerator UnscaledFade(Graphic[] objs, float time, float endValue)
    {
        float alphaValue = objs[0].color.a;
        bool isDecrease = alphaValue > endValue;
        float speed = 0;
        float currentTime = isDecrease ? time : 0;

        do
        {
            currentTime += isDecrease ? -Time.unscaledDeltaTime : Time.unscaledDeltaTime;
            alphaValue = currentTime / time;
            foreach (var obj in objs)
            {
                if (obj == null)
                    yield break;
                var col = obj.color;
                obj.color = new Color(col.r, col.g, col.b, alphaValue);
            }
            yield return null;
        }
        while (isDecrease ? currentTime > 0 : currentTime < time);

        foreach (var obj in objs)
        {
            if (obj != null)
                obj.color = new Color(obj.color.r, obj.color.g, obj.color.b, endValue);
        }
    }

    void Start()
    {
        gameLogOpened.SetActive(false);
        // Clears the player's pause and the saved value so that a freshly loaded scene starts
        // running.
        ActivePause = false;
        oldActivePause = false;
        startShapshot.TransitionTo(0.0f);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // The flag is static and would otherwise carry a pause into the next scene.
        activePause = false;
    }

    public void BlinkHeroRedBack(Hero hero, bool switchOff)
    {
        // Nothing happens if no drum icon shows the hero; SingleOrDefault throws if more than one
        // does. The big portrait also blinks when it shows the same hero.
        var icon = Drum.Icons.SingleOrDefault(h => h.CurrentCharacter == hero);
        if (icon == null)
            return;
        icon.BlinkRedBack(switchOff);

        var big = GetBigCharacterIcon();
        if(big != null && big.CurrentCharacter == hero)
            big.BlinkRedBack(switchOff);
    }

    public CharacterIconInterfaceUI GetBigCharacterIcon()
    {
        // First active CharacterIconInterfaceUI under the panel, or null.
        return GetComponentInChildren<CharacterIconInterfaceUI>();
    }

    /// <summary>
    /// Starts the move to the final location. In multiplayer the session zone and the player's DFZS
    /// and RTSG properties are updated first.
    /// </summary>
    public void SetFinalZone(ITaskHolder holder, bool fairTransition)
    {
        activatePauseSnapshot(true);
        if (R.game.IsMultiPlayer) 
        {
            PhotonConnection.instance.SetZoneInCurrentSession(6);
            PhotonUtils.SetProperty(PhotonNetwork.player, "DFZS", false);
            PhotonUtils.SetProperty(PhotonNetwork.player, "RTSG", false);
        }
        // If the aggregator refuses, the transition does not start, although the snapshot and
        // multiplayer properties above have already changed.
        if (!SingletonComponent<GameSessionControllersAggregator>.Instance.SetNextFinalZone())
            return;
        // Active pause is dropped before nextZoneCoro is set, because afterwards the ActivePause
        // setter refuses all changes.
        if (ActivePause)
            SwitchActivePause();
        nextZoneCoro = this.StartCoroutine(this.SetFinalZoneRoutine(holder, fairTransition));
    }

    public void SetNextZone(ITaskHolder holder, bool fairTransition)
    {
        activatePauseSnapshot(true);
        float loadingZoneTime = B.gameSettings.loadingZoneTime;

        // If a save happens mid-transition, this stops the routine, removes the storm and
        // finalizes the zone change at once, so the save records the next zone. It unsubscribes
        // itself, and the routine also unsubscribes after its own finalize, so finalize runs once.
        saveDuringNextZone = () =>
        {
            StopCoroutine(nextZoneCoro);
            nextZoneCoro = null;
            B.gameSettings.cheats.softGodMode = false;
            if (nextZoneBlizzard != null)
                nextZoneBlizzard.Destroy();
            FinalizeNextZone(holder, fairTransition);
            R.game.OnBeforeSaveGame -= saveDuringNextZone;
            saveDuringNextZone = null;
        };
        R.game.OnBeforeSaveGame += saveDuringNextZone;

        if (ActivePause)
            SwitchActivePause();
        nextZoneCoro = this.StartCoroutine(this.SetNextZoneRoutine(holder, loadingZoneTime, fairTransition));
    }

    private Action saveDuringNextZone;
    private Blizzard nextZoneBlizzard;
    /// <summary>
    /// Walks heroes out under the blizzard, shows the loading screen, then finalizes the zone
    /// change and saves behind it. Finally it visits the new zone and resumes time.
    /// </summary>
    private IEnumerator SetNextZoneRoutine(ITaskHolder holder, float loadingZoneTime, bool fairTransition)
    {
        B.gameSettings.cheats.softGodMode = true;

        if (R.game.IsMultiPlayer)
        {
            PhotonUtils.SetProperty(PhotonNetwork.player, "RTSG", false);
        }

        var blizzard = nextZoneBlizzard = new Blizzard();
        yield return StartNextZone(blizzard, holder, fairTransition);
        yield return StartCoroutine(LoadingScreen.ShowWithFadeOut(loadingScreenFadeTime));
        yield return new WaitForSeconds(loadingScreenFadeTime);

        // This is the part of the storm not yet covered by the earlier waits. For example, a 10 s
        // storm with fades of 1 and 1 and a 2 s snow wait leaves 6 s, and the loading screen
        // completes in loadingZoneTime + 6. Tests use 0.
        var duration = blizzard.Duration - whiteScreenFadeTime - loadingScreenFadeTime - waitSnowTime;
        var coroutine = LoadingScreen.CompleteInTime(GameTest.IsTest ? 0 : loadingZoneTime + duration);
        if (duration > 0)
            yield return new WaitForSeconds(GameTest.IsTest ? 0 : duration);

        Destroy(blizzard.WhtieScreen);

        // With activePause false, this pauses only if the regime pauses for windows.
        Pause(true, false);

        B.gameSettings.cheats.softGodMode = false;

        FinalizeNextZone(holder, fairTransition);

        R.game.OnBeforeSaveGame -= saveDuringNextZone;
        saveDuringNextZone = null;

        if (GameTest.IsTest == false)
            GameSessionControllersAggregator.Save();

        // Waits for the loading-screen completion that was started before the save.
        yield return coroutine;
        LoadingScreen.LoadComplete(false);
        // Clearing this releases LockedKeys and NextZoneTransition before the zone visit, which
        // lets a waiting MurderRoutine continue.
        nextZoneCoro = null;
        blizzard.Destroy();

        yield return R.game.world.VisitZone(R.game.world.CurrentZone);

        yield return new WaitUntil(() => !LoadingScreen.Instance.gameObject.activeSelf);

        if (R.game.IsMultiPlayer)
        {
            // In multiplayer, the game stays unpaused-pending until every player is ready,
            // refreshing the waiting message each frame.
            while (R.game.regime.IsWatingOtherPlayersForStartGame)
            {
                LoadingScreen.WaitingOtherPlayers();
                yield return null;
            }
        }

        Pause(false);
    }

    /// <summary>
    /// Runs the storm, shows the loading screen and loads the "world" scene, through Photon in
    /// multiplayer.
    /// </summary>
    private IEnumerator SetFinalZoneRoutine(ITaskHolder holder, bool fairTransition)
    {
        var blizzard = new Blizzard();

        // God mode covers the storm only when leaving a final zone; it is cleared again below for
        // that case.
        if (R.game.world.isCurrentZoneFinal)
        {
            B.gameSettings.cheats.softGodMode = true;
        }

        yield return StartNextZone(blizzard, holder, fairTransition);

        // nextZoneCoro is cleared right after the storm, before the scene load starts.
        nextZoneCoro = null;

        if (R.game.world.isCurrentZoneFinal)
        {
            LoadingScreen.Show(B.gameSettings.alienShipImage);

            B.gameSettings.cheats.softGodMode = false;
        }
        else
        {
            LoadingScreen.Show();
        }

        SceneObj<CharacterMoveController>.SceneInstance.DeselectAnyCharacter();
        if (R.game.IsMultiPlayer)
        {
            PhotonUtils.SetProperty(PhotonNetwork.player, "CRFG", false);
            PhotonUtils.SetProperty(PhotonNetwork.player, "CSYNC", false);
            PhotonUtils.SetProperty(PhotonNetwork.player, "CSCRD", false);
            // Waits until PhotonConnection no longer reports waiting for others, then marks the
            // local character reloaded and destroys this player's network objects before the
            // shared load.
            yield return StartCoroutine(WaitingForOthersFinalZone());

            var character = R.game.env.squad.AllCharacters.First(x => x.Instance.IsLocalPlayer);
            character.MarkAsReloaded();
            PhotonNetwork.DestroyPlayerObjects(PhotonNetwork.player);
            PhotonNetwork.LoadLevelAsync("world");
        }
        else
        {
            SceneManager.LoadSceneAsync("world");
        }

        BurnOutAnomalies();

        blizzard.Destroy();

        if (R.game.IsMultiPlayer)
        {
            while (R.game.regime.IsWatingOtherPlayersForStartGame)
            {
                LoadingScreen.WaitingOtherPlayers();
                yield return null;
            }

            // LockedClick is a counter, so it is released repeatedly until it reads false, with an
            // error logged for each release.
            if (GamePanel.SceneInstanceSilent)
            {
                while (GamePanel.SceneInstanceSilent.LockedClick)
                {
                    LogModule<LogModuleConfigs.Global>.e("Unlock GamePanel");
                    GamePanel.SceneInstanceSilent.LockedClick = false;
                }
            }

            LogModule<LogModuleConfigs.Global>.i("Start final location");
            if (R.game != null)
                R.game.regime.NetLog("Start final location");
        }
    }

    private IEnumerator WaitingForOthersFinalZone()
    {
        while (PhotonConnection.instance.IsWaitingForOthersDonwloadFinal)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Teleports the squad through the holder's door and advances the holder's state only for a
    /// fair transition. It then rebuilds the locator's tasks, clears anomalies and moves the world
    /// to the next zone.
    /// </summary>
    private void FinalizeNextZone(ITaskHolder holder, bool fairTransition)
    {
        var teleport = new Balance.TeleportTeamThroughDoor();
        teleport.Action(holder);
        if (fairTransition)
        {
            var set = new Balance.SetNextStateAction();
            set.Action(holder);
       
        }
        holder.Locator.RebuildTasks();
        BurnOutAnomalies();
        R.game.world.SetNextZone();
    }

    /// <summary>
    /// As soon as the storm exists, anomalies are cleared and heroes start walking; tests skip the
    /// snow and white fade wait.
    /// </summary>
    private IEnumerator StartNextZone(Blizzard blizzard, ITaskHolder holder, bool fairTransition)
    {
        yield return blizzard.Create(transform, ZoneTransitionBlizzard);
        BurnOutAnomalies();
        TransitHeroes(holder, fairTransition);
        if (GameTest.IsTest == false)
        {
            yield return blizzard.WaitForSnow(waitSnowTime, whiteScreenFadeTime);
        }
    }

    /// <summary>
    /// Only fair transitions with a holder move heroes, and heroes that cannot move are skipped.
    /// The target is the holder position plus a grid-cell-scaled offset, taken from the prop's
    /// anchor or from half the holder's right vector on the XZ plane.
    /// </summary>
    private void TransitHeroes(ITaskHolder holder, bool fairTransition)
    {
        if (fairTransition && holder != null)
            foreach (var c in R.game.world.squad.Heroes)
            {
                if (c.Instance.CanMove == false)
                    continue;

                Vector2 direction = Vector2.zero;
                var props = holder as PropsEntity;
                if (props != null)
                {
                    direction = GridShape.GridAnchorToDirection(props.Anchor);
                }
                else
                {
                    var fwd = holder.InstanceGameObject.transform.right;
                    direction = new Vector2(fwd.x, fwd.z) * 0.5f;
                }

                direction *= B.ABC.GridCellSize;
                var targetPos = holder.InstancePos + new Vector3(direction.x, 0, direction.y);
                float angle = UnityRandom.value * 2 * Mathf.PI;
                // Each hero aims at a random point at distance 2 × AgentRadius around the target.
                // For example, with cell size 1 and right = (1,0,0), the target is holder +
                // (0.5,0,0), shifted one agent diameter in a random direction.
                var shift = new Vector3(Mathf.Cos(angle), 0, Mathf.Sin(angle)) * (c.Instance.AgentRadius * 2);
                ((Hero)c.Instance).SetTargetPoint(targetPos + shift);
            }
    }

    /// <summary>
    /// Kills every NPC in the squad, then removes the squad's anomalies.
    /// </summary>
    private void BurnOutAnomalies()
    {
        var squad = R.game.world.squad;
        squad.Characters.Where(c => c.Instance is NPC).ForEach(npc =>
            {
                npc.Instance.Kill();
            });
        squad.RemoveAnomaliesAnyway();
    }

    /// <summary>
    /// Snowstorm effect plus a white full-screen overlay; Create must finish before WaitForSnow or
    /// Duration are used.
    /// </summary>
    class Blizzard
    {
        public GameObject BlizzardInstance { get; private set; }

        public GameObject WhtieScreen { get; private set; }

        public float Duration { get { return BlizzardInstance.GetComponentInChildren<ParticleSystem>().duration; } }

        public IEnumerator Create(Transform transform, GameObject prefab)
        {
            BlizzardInstance = Instantiate(prefab);
            // The storm goes under the panel's parent, while the white screen goes under the panel
            // itself.
            BlizzardInstance.SetParent(transform.parent);

            // wait snow storm ready
            yield return null;

            SingletonComponent<SoundManager>.Instance.PlaySound(B.gameSettings.soundSettings.blizzardSnowStorm);

            WhtieScreen = new GameObject("WhiteScreen", typeof(RectTransform));
            var image = WhtieScreen.AddComponent<Image>();
            image.color = Color.white;
            // Starts fully transparent; WaitForSnow fades it in.
            WhtieScreen.DOFade(0, 0);
            WhtieScreen.SetParent(transform);
            var whtieScreenRect = (RectTransform)WhtieScreen.transform;
            whtieScreenRect.anchorMin = Vector2.zero;
            whtieScreenRect.anchorMax = Vector2.one;
            whtieScreenRect.pivot = Vector2.one / 2;
        }

        public IEnumerator WaitForSnow(float waitSnowTime, float whiteScreenFadeTime)
        {
            // be sure that snow storm appeared and start \ wait
            yield return new WaitForSeconds(waitSnowTime);

            WhtieScreen.DOFade(1, whiteScreenFadeTime);
            yield return new WaitForSeconds(whiteScreenFadeTime);
        }

        /// <summary>
        /// The null checks let this run after either part has already been destroyed.
        /// </summary>
        public void Destroy()
        {
            if (BlizzardInstance != null)
                UnityEngine.Object.Destroy(BlizzardInstance);
            if (WhtieScreen != null)
                UnityEngine.Object.Destroy(WhtieScreen);
        }
    }

    /// <summary>
    /// Keeps speech tooltips in parallel lists. Each entry pairs the interface tooltip with the
    /// world tooltip over the speaker, and a new phrase in a list is deferred past the one still
    /// showing.
    /// </summary>
    public class DialogManager
    {
        List<LinkedList<KeyValuePair<DialogTooltip, DialogTooltip>>> dialogs;

        public DialogManager(int dialogLists)
        {
            dialogs = new List<LinkedList<KeyValuePair<DialogTooltip, DialogTooltip>>>();

            for (int i = 0; i < dialogLists; i++)
            {
                dialogs.Add(new LinkedList<KeyValuePair<DialogTooltip, DialogTooltip>>());
            }
        }

        public void ShowDialog(CharacterEntity entity, Balance.CharacterDescription description, string text, int index, float time, float deferedTime, DialogStatus status)
        {
            var dialog = UnityEngine.Object.Instantiate(B.res.prefabs.DialogTooltipInterface.asset);
            var entityDialog = UnityEngine.Object.Instantiate(B.res.prefabs.DialogTooltip.asset);

            float fadeTime = B.gameSettings.visual.tooltip.DialogFadeTime;
            // A zero or negative time is replaced by a reading time from the text length.
            time = time > 0 ? time : B.gameSettings.visual.tooltip.PhraseTimeFromCharCount(text.Length);

            ShowDialogTooltip(dialog, description, entity, text);
            // The world tooltip over the speaker shows only a dotted placeholder, while the
            // interface tooltip carries the text.
            ShowDialogTooltip(entityDialog, entity, ".\t.\t.");

            if (index == -1)
            {
                // With no index given, the list chosen is the one FindMin selects by entry count.
                index = dialogs.FindIndex(d => d == dialogs.FindMin(list => list.Count));
            }

            // Cleans stale entries from this list and pushes deferedTime back past the phrase
            // currently showing.
            UpdateDialogLists(dialogs[index], ref deferedTime, fadeTime);

            dialogs[index].AddLast(new KeyValuePair<DialogTooltip, DialogTooltip>(dialog, entityDialog));

            // Lists at or above half the drum icon count get a flipped interface tooltip.
            if (index >= SceneInstance.Drum.IconsCount() / 2)
                dialog.Flip();

            bool needSelectPrevious = status == DialogStatus.PlayerConnecting;

            dialog.Ctor(time, fadeTime, deferedTime, status, needSelectPrevious);
            entityDialog.Ctor(time, fadeTime, deferedTime, DialogStatus.None, false);

            // The world tooltip is shown only for a real speaker with no special status.
            entityDialog.SetActive(entity != null && status == DialogStatus.None);
            if (status == DialogStatus.PlayerConnecting)
            {
                SceneInstance.dialogsConnectingPlayer.Add(dialog);
            }
        }

        private void ShowDialogTooltip(DialogTooltip dialog, CharacterEntity entity, string text)
        {
            dialog.SetParent(SceneInstance.transform);
            dialog.Speaker = entity != null ? entity.Instance : null;
            dialog.Message = text;
        }

        private void ShowDialogTooltip(DialogTooltipIcon dialog, Balance.CharacterDescription description, CharacterEntity entity, string text)
        {
            dialog.SetParent(SceneInstance.transform);
            dialog.Entity = entity;
            dialog.Description = description;
            dialog.Speaker = null;
            dialog.Message = text;
        }

        /// <summary>
        /// Drops destroyed entries at both ends and discards a queued tail that is not yet visible.
        /// It then adds to deferedTime the time the head still needs. For example, with 3 s left
        /// and a 0.5 s fade, a new phrase waits a further 3.5 s.
        /// </summary>
        private void UpdateDialogLists(LinkedList<KeyValuePair<DialogTooltip, DialogTooltip>> tooltips,
            ref float deferedTime, float fadeTime)
        {
            if (tooltips.Count == 0)
                return;

            var first = tooltips.First.Value;
            var last = tooltips.Last.Value;

            if (first.Key == null)
                tooltips.RemoveFirst();
            // When the list has one entry, first and last are the same pair and the tail step is
            // skipped.
            if (last.Key != first.Key)
            {
                //recount
                if (last.Key == null)
                    tooltips.RemoveLast();
                else if (!last.Key.IsVisible)
                {
                    last.Key.CancelInvoke();
                    last.Value.CancelInvoke();
                    UnityEngine.Object.Destroy(last.Key.gameObject);
                    UnityEngine.Object.Destroy(last.Value.gameObject);
                    tooltips.RemoveLast();
                }
            }

            if (tooltips.Count > 0)
            {
                first = tooltips.First.Value;
                if (first.Key == null || !first.Key.IsVisible)
                {
                    if (first.Key != null)
                    {
                        first.Key.CancelInvoke();
                        UnityEngine.Object.Destroy(first.Key.gameObject);
                    }
                    if (first.Value != null)
                    {
                        first.Value.CancelInvoke();
                        UnityEngine.Object.Destroy(first.Value.gameObject);
                    }
                    tooltips.RemoveFirst();
                }
                else if (ForceDestroy(first.Key, first.Value))
                {
                    deferedTime += fadeTime;
                }
                else
                {
                    deferedTime += first.Key.RemainTime;
                    deferedTime += fadeTime;
                }
            }
        }

        /// <summary>
        /// Both tooltips are always asked, since each check is evaluated on its own before
        /// combining; a null tooltip counts as agreeing.
        /// </summary>
        private bool ForceDestroy(DialogTooltip key, DialogTooltip value)
        {
            bool a = (key == null) || key.DestroySelf();

            bool b = (value == null) || value.DestroySelf();

            return a && b;
        }
    }
}
