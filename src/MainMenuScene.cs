/*
 * Drives the main menu. It builds three keyboard-navigable button lists (main, difficulty, coop),
 * binds each button to its handler, and routes choices into single-player, tutorial or cooperative
 * starts. Awake fills the lists and selects the first active main button. Update then reads
 * arrow/WASD and space/Enter, but only while no options window, session list or connection panel
 * is open. Static flags carry state between this scene and others. OnEnable reports the first
 * needToShow* flag that is set and then clears all three. StartGame records the tutorial and
 * multiplayer choices in static properties. TicketFade fades an image's alpha in or out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;
using UniLinq;
using DG.Tweening;


public class MainMenuScene : MonoBehaviour
{
    /// <summary>
    /// Read once in Awake: when true, the scene opens on character selection instead of the menu.
    /// The flag is then reset, so later loads show the menu.
    /// </summary>
    public static bool SetCharacterSelectionUIAtStart;

    [SerializeField]
    Image background;

    [SerializeField]
    GameObject backgroundObjects;

    [SerializeField]
    ButtonWithBrackets continueButton;

    [SerializeField]
    ButtonWithBrackets newGameButton;
    [SerializeField]
    ButtonWithBrackets coopNewGameButton;

    [SerializeField]
    ButtonWithBrackets optionsButton;

    [SerializeField]
    ButtonWithBrackets creditsButton;

    [SerializeField]
    ButtonWithBrackets tutorialButton;

    [SerializeField]
    ButtonWithBrackets quitButton;

    [SerializeField]
    ButtonWithBrackets feedbackButton;

    [SerializeField]
    ButtonChangeDifficulty startGameChallengeButton;
    [SerializeField]
    ButtonChangeDifficulty startGameAdventureButton;
    [SerializeField]
    ButtonChangeDifficulty coopPrivateGameButton;
    [SerializeField]
    ButtonChangeDifficulty coopRandomGameButton;
    [SerializeField]
    ButtonChangeDifficulty coopContinueGameButton;

    /// <summary>
    /// Only Awake assigns this, and only ever to true.
    /// </summary>
    public static bool FromMainMenuScene { get; private set; }
    /// <summary>
    /// Reset in Awake and set by the tutorial paths just before StartGame, which reads it to choose
    /// the direct world load.
    /// </summary>
    public static bool TutorialSelected { get; private set; }
    public static bool MultiplayerSelected { get; set; }

    [SerializeField]
    AudioClip clickSound;

    [SerializeField]
    AudioClip selectSound;

    [SerializeField]
    InGameMenuUI ingameMenuPrefab;

    /// <summary>
    /// Main menu buttons in navigation order. Up/down wrapping follows this order. Continue is
    /// included only if its button was active during Awake.
    /// </summary>
    List<MainMenuButton> buttons = new List<MainMenuButton>();
    List<MainMenuButton> buttonsDifficulty = new List<MainMenuButton>();
    List<MainMenuButton> buttonsCoop = new List<MainMenuButton>();
    private AsyncOperation operation;

    /// <summary>
    /// Seconds the mixer takes to blend into the normal snapshot when the menu is enabled.
    /// </summary>
    private float transitionToNormalTime = 1f;

    [SerializeField]
    GameObject CharacterSelectionUI;

    [SerializeField]
    SceneCharactersSelection interfaceInTeamSelectionScene;

    [SerializeField]
    GameObject difficulty;
    [SerializeField]
    GameObject coopMenu;
    [SerializeField]
    GameObject messageUnlocked3rdPersonage;
    [SerializeField]
    GameObject ticket;
    [SerializeField]
    GameObject subtitle;
    [SerializeField]
    GameObject waitConnectionPanel;
    [SerializeField]
    GameObject additionalCanvas;
    [SerializeField]
    GameObject backBlock;
    [SerializeField]
    GameObject creditsPrefab;
    [SerializeField]
    SoundInScene snowStormSound;
    [SerializeField]
    Text RevisionVersionText;
    [SerializeField]
    AudioMixerSnapshot normalSnapshot;

    /// <summary>
    /// Set by the difficulty buttons: true for adventure, false for challenge.
    /// </summary>
    public static bool isEasyMode;
    /// <summary>
    /// True while this component is enabled. Update sets it every frame and OnDisable clears it.
    /// </summary>
    public static bool activeNow;
    bool messageUnlocked3rdPersonageShown;
    /// <summary>
    /// OnEnable checks these in the order master switch, disconnect, timeout. Only the first one
    /// that is true gets a message box, and all three are cleared together.
    /// </summary>
    public static bool needToShowDisconnectError;
    public static bool needToShowMasterSwitchError;

    public static bool needToShowTimeoutExceed;

    /// <summary>
    /// Set once the player declines the first-game tutorial prompt, so re-entering StartGameClick
    /// skips straight to the save check.
    /// </summary>
    private bool ignoreTutorial;

    public ContinueNetworkSessions continueSessionsUI;

    private InGameMenuUI optionsWindow;

    void Awake()
    {
        ShowMessageUnlock3rdPers();
        // Must read the static flag before it is cleared below. A false argument hides this menu's
        // GameObject and shows character selection instead.
        EnableMainMenu(!SetCharacterSelectionUIAtStart);
        ActivateTrip();
        SetCharacterSelectionUIAtStart = false;
        FromMainMenuScene = true;
        TutorialSelected = false;
        difficulty.SetActive(false);
        buttons.Clear();
        // Continue joins keyboard navigation only if its button is active at this moment.
        if (this.continueButton.IsActive)
            buttons.Add(continueButton);

        buttons.Add(newGameButton);
        buttons.Add(coopNewGameButton);
        buttons.Add(tutorialButton);
        buttons.Add(optionsButton);
        buttons.Add(creditsButton);
        buttons.Add(quitButton);

        buttonsDifficulty.Add(startGameChallengeButton);
        buttonsDifficulty.Add(startGameAdventureButton);

        buttonsCoop.Clear();
        buttonsCoop.Add(coopPrivateGameButton);
        buttonsCoop.Add(coopRandomGameButton);
        buttonsCoop.Add(coopContinueGameButton);
        // Starts from the connection's continue state. OpenCoopMenu later recomputes this from the
        // session list.
        coopContinueGameButton.SetActiveButton(PhotonConnection.instance.CanContinueGame);
        // Every button in all three lists receives the shared click and select sounds, plus
        // UnselectAll as a callback.
        foreach (var button in buttons.Concat(buttonsDifficulty.Concat(buttonsCoop)))
        {
            button.Init(clickSound, selectSound, UnselectAll);
        }

        // Ctor binds each button to its handler method in this class.
        startGameChallengeButton.Ctor(() => StartGameChallengeClick());
        startGameAdventureButton.Ctor(() => StartGameAdventureClick());
        coopPrivateGameButton.Ctor(() => CoopPrivateGameClick());
        coopRandomGameButton.Ctor(() => CoopRandomGameClick());
        coopContinueGameButton.Ctor(() => CoopContinueGameClick());
        newGameButton.Ctor(() => StartGameClick());
        coopNewGameButton.Ctor(OpenCoopMenu);
        continueButton.Ctor(ContinueGame);
        optionsButton.Ctor(ShowOptions);
        tutorialButton.Ctor(StartTutorial);
        creditsButton.Ctor(ShowCredits);
        quitButton.Ctor(Quit);

        RevisionVersionText.SetActive(false);

        // FindObjectsOfTypeAll also returns inactive objects, so any disabled MusicManager is
        // switched back on here.
        MusicManager[] musicManagers = Resources.FindObjectsOfTypeAll<MusicManager>();

        foreach (MusicManager item in musicManagers)
        {
            item.gameObject.SetActive(true);
        }


        // Gives keyboard navigation a starting point by selecting the first active main button,
        // for example continue when it was added, otherwise new game if active.
        foreach (var btn in buttons)
        {
            if (btn.IsActive)
            {
                btn.Select(true);
                break;
            }
        }
    }

    /// <summary>
    /// Shows the ticket and subtitle only when settings enable the trip and an ArcticTrip child
    /// exists; an inactive child also counts. The ticket's button then activates that child.
    /// </summary>
    private void ActivateTrip()
    {
        var arcticTrip = GetComponentInChildren<ArcticTrip>(true);
        var active = B.gameSettings.ArcticTripEnable && arcticTrip != null;
        ticket.SetActive(active);
        subtitle.SetActive(active);
        if (active)
        {
            var button = ticket.GetComponentInChildren<Button>();
            // Removing old listeners first stops repeated calls from stacking duplicate handlers.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() => arcticTrip.SetActive(true));
        }
    }

    /// <summary>
    /// Shows the unlock message once: the achievement's first condition must be completed and the
    /// profile flag unset. The flag is set at the moment the message is shown, so the next visit
    /// hides it.
    /// </summary>
    public void ShowMessageUnlock3rdPers()
    {
        var sdk = SDK.Instance;
        var unlock = interfaceInTeamSelectionScene.UnlockAchievement3rdCharacter.Conditions[0].IsCompleted(sdk);
        if (unlock && !PlayerProfile.ShownUnlock3rdPersonage)
        {
            messageUnlocked3rdPersonage.SetActive(true);
            PlayerProfile.ShownUnlock3rdPersonage = true;
        }
        else
        {
            messageUnlocked3rdPersonage.SetActive(false);
        }
    }

    void OnEnable()
    {
        LogModule<LogModuleConfigs.Global>.i("MainMenuUI shown");
        
        // Blends the audio mixer back to the normal snapshot over transitionToNormalTime seconds.
        normalSnapshot.TransitionTo(transitionToNormalTime);
        Cursor.lockState = CursorLockMode.None;
        if (MusicManager.Instance != null)
        {
            // The idle clip is replaced only when it differs from the configured one. Music is
            // then unmuted, idle is made non-permanent, and action music is switched off.
            if (MusicManager.Instance.IdleClip != B.gameSettings.soundSettings.idleMusic)
            {
                MusicManager.Instance.SetIdleMusic(B.gameSettings.soundSettings.idleMusic);
            }
            MusicManager.Instance.Mute = false;
            MusicManager.Instance.PermanentIdle = false;
            MusicManager.Instance.PlayActionMusic(false);
        }

        waitConnectionPanel.SetActive(false);
        // All three flags are cleared in each branch, so a message shown once does not reappear on
        // a later enable.
        if (needToShowMasterSwitchError)
        {
            needToShowMasterSwitchError = false;
            needToShowTimeoutExceed = false;
            needToShowDisconnectError = false;
            YesNoMessageBox.Show("Coop_HostLeftGame", "steam_failed_msg_ok", string.Empty, null, (Action)null, null, true, true);
        }
        else if (needToShowDisconnectError)
        {
            needToShowMasterSwitchError = false;
            needToShowTimeoutExceed = false;
            needToShowDisconnectError = false;
            // backBlock covers the menu until the message box's confirm callback hides it again.
            backBlock.SetActive(true);
            YesNoMessageBox.Show("Coop_ReconnectMessage", "steam_failed_msg_ok", string.Empty, additionalCanvas, () => backBlock.SetActive(false), null, true, false);
        }
        else if(needToShowTimeoutExceed)
        {
            needToShowMasterSwitchError = false;
            needToShowTimeoutExceed = false;
            needToShowDisconnectError = false;
            YesNoMessageBox.Show("Coop_ConnectionError_General", "steam_failed_msg_ok", string.Empty, null, (Action)null, null, true, true);
        }

        // Any existing loading screen object is destroyed once the menu is shown.
        if(LoadingScreen.Instance != null)
        {
            UnityEngine.Object.Destroy(LoadingScreen.Instance.gameObject);
        }
    }

    /// <summary>
    /// Toggles the options window. The first call creates it and shows it; each later call flips
    /// its current active state, for example shown to hidden.
    /// </summary>
    private void ShowOptions()
    {
        bool show = true;

        if (optionsWindow == null)
        {
            optionsWindow = (InGameMenuUI)Instantiate(ingameMenuPrefab);
        }
        else
        {
            show = !optionsWindow.gameObject.activeSelf;
        }

        optionsWindow.EnableWindow(show);
    }

    void Quit()
    {
        Application.Quit();
    }

    void Start()
    {
        if (R.game != null)
        {
            LogModule<LogModuleConfigs.Global>.e("R.game shoudn't exist in main menu screen");
        }

        // Resets time scale to normal speed, whatever value it held before this scene started.
        Time.timeScale = 1f;
    }

    /// <summary>
    /// Acts only while the difficulty panel is open and the coop menu is closed. It hovers the
    /// first difficulty button that is not currently selected.
    /// </summary>
    private void SelectNextDifficulty()
    {
        if (!difficulty.activeSelf || coopMenu.activeSelf)
            return;

        foreach (var button in buttonsDifficulty)
        {
            if (!button.IsSelect)
            {
                button.OnPointerEnter(null);
                break;
            }
        }
    }

    private void SelectNext()
    {
        if (difficulty.activeSelf || coopMenu.activeSelf)
            return;

        // Moves the selection down one and wraps around. With 7 buttons, index 6 goes to (6+1)%7 =
        // 0. If no button is selected, nothing changes.
        for (int i = 0; i < buttons.Count; i++)
        {
            if (buttons[i].IsSelect)
            {
                buttons[i].Select(false);
                buttons[(i + 1) % buttons.Count].Select(true);
                return;
            }
        }
    }

    private void SelectPrev()
    {
        if (difficulty.activeSelf || coopMenu.activeSelf)
            return;

        for (int i = 0; i < buttons.Count; i++)
        {
            if (buttons[i].IsSelect)
            {
                buttons[i].Select(false);
                // Adding Count before the modulo keeps the index non-negative. From 0 with 7
                // buttons, (0-1+7)%7 = 6.
                buttons[(i - 1 + buttons.Count) % buttons.Count].Select(true);
                return;
            }
        }
    }

    /// <summary>
    /// Clears selection in the main list only; the difficulty and coop buttons keep theirs.
    /// </summary>
    void UnselectAll()
    {
        foreach (var button in buttons)
        {
            button.Select(false);
        }
    }

    void StartTutorial()
    {
        TutorialSelected = true;
        StartGame();
    }

    void SendFeedback()
    {
        Application.OpenURL(LC.T(Balance.SingletonBalanceObject<Balance.GameSettings>.Instance.feedbackURL));
    }

    void ShowCredits()
    {
        Instantiate(creditsPrefab);
    }

    /// <summary>
    /// Three outcomes. On a first game where the tutorial was not yet declined, a tutorial prompt
    /// appears. Declining sets ignoreTutorial and re-enters this method. Otherwise an existing save
    /// must be confirmed before the difficulty panel opens, and with no save the panel opens
    /// directly with challenge hovered.
    /// </summary>
    void StartGameClick()
    {
        //if special case, show popup for tutorial

        if (PlayerProfile.GamesStarted == 0 && !ignoreTutorial)
        {
            backBlock.SetActive(true);
            YesNoMessageBox.Show("new_game_warning_tutorial", "new_game_tutorial_yes_button", "new_game_tutorial_no_button", additionalCanvas,
                () =>
                {
                    backBlock.SetActive(false);
                    TutorialSelected = true;
                    StartGame();
                },
                () =>
                {
                    backBlock.SetActive(false);
                    TutorialSelected = false;
                    ignoreTutorial = true;
                    // The recursion ends here because ignoreTutorial is now true, which skips the
                    // tutorial branch.
                    StartGameClick();

                });
        }
        else
        {
            if (GameSessionControllersAggregator.SaveExist)
            {
                backBlock.SetActive(true);
                YesNoMessageBox.Show("new_game_warning", "new_game_yes_button", "new_game_no_button", additionalCanvas,
                () =>
                {
                    backBlock.SetActive(false);
                    difficulty.SetActive(true);
                },
                () =>
                {
                    backBlock.SetActive(false);
                });
            }
            else
            {
                difficulty.SetActive(true);
                // Hovers challenge and unhovers adventure so that keyboard choice starts on
                // challenge.
                startGameChallengeButton.OnPointerEnter((UnityEngine.EventSystems.PointerEventData)null);
                startGameAdventureButton.OnPointerExit();
            }
        }
    }

    void StartGameChallengeClick()
    {
        // The difficulty flag must be set before StartGame so it is in place when play begins.
        isEasyMode = false;
        difficulty.SetActive(false);
        StartGame();
    }

    void StartGameAdventureClick()
    {
        isEasyMode = true;
        difficulty.SetActive(false);
        StartGame();
    }


    void OpenCoopMenu()
    {
        coopMenu.SetActive(true);
        PhotonConnection.instance.CoopClicked();
        // Continue is enabled only when the session list exists and is non-empty. This overrides
        // the state set in Awake.
        coopContinueGameButton.SetActiveButton((NetworkSessions.Instance.Sessions != null && NetworkSessions.Instance.Sessions.Count != 0));
        // Random game starts hovered so left/right navigation has a selected button to move from.
        coopRandomGameButton.OnPointerEnter(null);
    }

    void CoopPrivateGameClick()
    {
        coopMenu.SetActive(false);
        LogModule<LogModuleConfigs.Global>.i("Coop private game clicked");
        PhotonConnection.instance.CreatePrivateGame();
    }
    void CoopRandomGameClick()
    {
        coopMenu.SetActive(false);
        LogModule<LogModuleConfigs.Global>.i("Coop random game clicked");
        PhotonConnection.instance.JoinOrCreateRandomGame();
    }

    public void WaitConnectionPanel(bool enable, ConnectingOnPhotonStatus status = ConnectingOnPhotonStatus.connectingPrivateRoom)
    {
        // The status reaches the panel's ConnectingOnPhotonMessage only when showing; hiding
        // ignores it.
        waitConnectionPanel.SetActive(enable);
        if(enable)
            waitConnectionPanel.GetComponent<ConnectingOnPhotonMessage>().Init(status);
    }

    public void CancelFindRandomRoom()
    {
        PhotonConnection.instance.CancelFindRandomRoom();
    }

    public void ContinueCoopGameList(bool enable)
    {
        // The callback given to Activate opens the wait panel with the session-list status, but
        // only when enabling.
        continueSessionsUI.Activate(enable, delegate 
        {
            if (enable)
                WaitConnectionPanel(true, ConnectingOnPhotonStatus.openingSessinList);
        });
    }

    void CoopContinueGameClick()
    {
        coopMenu.SetActive(false);
        LogModule<LogModuleConfigs.Global>.i("Coop continue game clicked");
        PhotonConnection.instance.ContinueGame();
    }

    /// <summary>
    /// The tutorial path loads the world scene directly. Otherwise single player first clears the
    /// saved world, and both modes hide the menu, which brings up character selection.
    /// </summary>
    public void StartGame(bool multiplayer = false)
    {
        MultiplayerSelected = multiplayer;
        // The continue regime is reset only for single player; a multiplayer caller keeps its
        // value.
        if(!multiplayer)
            PhotonConnection.instance.IsContinueRegimeSelected = false;

        if (TutorialSelected)
        {
            LogModule<LogModuleConfigs.Global>.i("TutorialButton clicked in MainMenuUI");
            LoadWorldScene();
        }
        else
        {
            LogModule<LogModuleConfigs.Global>.i("NewGameButton clicked in MainMenuUI");

            if (!MultiplayerSelected)
            {
                GameSessionControllersAggregator.ClearWorld(false);
            }
            EnableMainMenu(false);
        }

        // Counted on every start, tutorial included, so StartGameClick's first-game prompt appears
        // only before the first start.
        PlayerProfile.GamesStarted++;
    }

    public void ReconnectMultiplayer()
    {
        // Marks the session as multiplayer and loads the world scene asynchronously behind the
        // loading screen, bypassing the menu and selection flow.
        MultiplayerSelected = true;
        LoadingScreen.Show();
        SceneManager.LoadSceneAsync("world");
    }

    /// <summary>
    /// The menu and character selection are mutually exclusive. True shows the menu, its background
    /// and the storm sound; false shows selection and stops the sound. Continue availability is
    /// refreshed from the save state on every call.
    /// </summary>
    public void EnableMainMenu(bool isEnable)
    {
        continueButton.SetActiveButton(GameSessionControllersAggregator.SingleSaveExist || GameSessionControllersAggregator.OldSaveExist);
        backgroundObjects.SetActive(isEnable);
        gameObject.SetActive(isEnable);
        CharacterSelectionUI.SetActive(!isEnable);

        if (snowStormSound != null)
        {
            if (isEnable)
            {
                snowStormSound.Play();
            }
            else
            {
                snowStormSound.Stop();
            }
        }
    }

    /// <summary>
    /// Pass false when a loading screen is already up, as ContinueGameCorotine does after showing
    /// one itself.
    /// </summary>
    public static void LoadWorldScene(bool showLoadingScreen = true)
    {
        if (showLoadingScreen)
            LoadingScreen.Show();

        SceneManager.LoadSceneAsync("world");
    }

    void ContinueGame()
    {
        StartCoroutine(ContinueGameCorotine());
    }

    /// <summary>
    /// Runs as a coroutine so the loading screen gets a frame to appear before the save-file check
    /// runs.
    /// </summary>
    IEnumerator ContinueGameCorotine()
    {
        if (GameSessionControllersAggregator.SaveExist)
        {
            LogModule<LogModuleConfigs.Global>.i("ContinueButton clicked in MainMenuUI");
            LoadingScreen.Show();
            yield return null;
            if (!GameSessionControllersAggregator.CheckSaveFile())       //Checking continue game save files
            {
                // A corrupted save is reported, wiped, and the continue button disabled. The
                // loading screen is then hidden rather than destroyed.
                backBlock.SetActive(true);
                YesNoMessageBox.Show("Save_Corrupted_Message", "save_expired_ok", string.Empty, additionalCanvas, () => backBlock.SetActive(false), null, true);
                GameSessionControllersAggregator.ClearWorld(true);
                continueButton.SetActiveButton(false);
                LoadingScreen.Instance.gameObject.SetActive(false);
            }
            else
            {
                LoadWorldScene(false);
            }

        }
        else if (GameSessionControllersAggregator.OldSaveExist)
        {
            // With only an old save present, the game does not continue; the expired-save message
            // is shown instead.
            backBlock.SetActive(true);
            YesNoMessageBox.Show("save_expired_error_dialog", "save_expired_ok", string.Empty, additionalCanvas, () => backBlock.SetActive(false), null, true);
        }
    }

    
    /// <summary>
    /// Input is ignored while the options window, the session list or the wait panel is open.
    /// </summary>
    void Update()
    {
        activeNow = true;
        //Update Button Inputs

        if (optionsWindow != null && optionsWindow.gameObject.activeSelf)
            return;

        if (continueSessionsUI.gameObject != null && continueSessionsUI.gameObject.activeSelf)
            return;

        if (waitConnectionPanel != null && waitConnectionPanel.activeSelf)
            return;

        if (Input.GetKeyDown(KeyCode.UpArrow)||
            Input.GetKeyDown(KeyCode.W))
        {
            SelectPrev();
        }

        if (Input.GetKeyDown(KeyCode.DownArrow) ||
            Input.GetKeyDown(KeyCode.S))
        {
            SelectNext();
        }

        if (Input.GetKeyDown(KeyCode.LeftArrow) ||
            Input.GetKeyDown(KeyCode.A))
        {
            // Left/right each call both the difficulty and the coop handlers. Each handler returns
            // early unless its own panel is the one open.
            SelectNextDifficulty();
            SelectPreviousCoopRegime();
        }

        if (Input.GetKeyDown(KeyCode.RightArrow) ||
            Input.GetKeyDown(KeyCode.D))
        {
            SelectNextDifficulty();
            SelectNextCoopRegime();
        }

        if (Input.GetKeyDown("space") || Input.GetKeyDown(KeyCode.Return))
        {
            // Confirmation goes to the open panel's list, checking difficulty first, so a
            // main-menu button cannot fire behind an open panel.
            if (difficulty.activeSelf)
            {
                ApplyMenuButton(buttonsDifficulty);
            }
            else if (coopMenu.activeSelf)
            {
                ApplyMenuButton(buttonsCoop);
            }
            else if(!continueSessionsUI.gameObject.activeSelf)
                ApplyMenuButton(buttons);
        }

        // Runs every frame after input to re-apply the current main-list selection.
        UpdateActiveButton();
    }

    /// <summary>
    /// Clicks the first selected button in the list. If none is selected, nothing happens.
    /// </summary>
    void ApplyMenuButton(List<MainMenuButton> menuButtons)
    {
        foreach (var button in menuButtons)
        {
            if (button.IsSelect)
            {
                button.OnClick();
                return;
            }
        }
    }

    /// <summary>
    /// Steps backwards over inactive buttons, wrapping from 0 to the last. If every other button is
    /// inactive, the loop returns to i and re-hovers the current one. Example with 3 buttons, 0
    /// selected and 2 active: to becomes -1, wraps to 2, and stops.
    /// </summary>
    void SelectPreviousCoopRegime()
    {
        if (!coopMenu.activeSelf) return;
        for (int i = 0; i < buttonsCoop.Count; i++)
        {
            if (buttonsCoop[i].IsSelect)
            {
                int to = i;
                do
                {
                    // The pre-decrement happens before the test, so -1 wraps to Count - 1.
                    to = ((--to) >= 0) ? to : buttonsCoop.Count - 1;
                }
                while (to != i && !buttonsCoop[to].IsActive);

                buttonsCoop[to].OnPointerEnter(null);
                break;
            }
        }
    }

    /// <summary>
    /// The same search run forwards. From 1 with button 2 inactive, to moves to 2, then to (2+1)%3
    /// = 0.
    /// </summary>
    void SelectNextCoopRegime()
    {
        if (!coopMenu.activeSelf) return;
        for (int i = 0; i < buttonsCoop.Count; i++)
        {
            if (buttonsCoop[i].IsSelect)
            {
                int to = i;
                do
                {
                    to = (to + 1) % buttonsCoop.Count;
                }
                while (to != i && !buttonsCoop[to].IsActive);

                buttonsCoop[to].OnPointerEnter(null);
                break;
            }
        }
    }

    /// <summary>
    /// Re-selects the first button already marked selected in the main list; it does nothing if
    /// none is.
    /// </summary>
    void UpdateActiveButton()
    {
        for (int i = 0; i < buttons.Count; i++)
        {
            if (buttons[i].IsSelect)
            {
                buttons[i].Select(true);
                return;
            }
        }
    }

    void OnDisable()
    {
        activeNow = false;
        // Hides the wait panel so it is not still showing the next time the menu is enabled.
        waitConnectionPanel.SetActive(false);
    }
}


/// <summary>
/// Tweens the image's alpha with DOTween over fadeTime seconds: true fades to fully opaque, false
/// to transparent.
/// </summary>
public class TicketFade : MonoBehaviour
{
    [SerializeField]
    float fadeTime;

    [SerializeField]
    Image image;

    public void Fade(bool fade)
    {
        image.DOFade(fade ? 1 : 0, fadeTime);
    }
}
