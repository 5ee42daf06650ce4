/*
 * Drives the character-selection screen shown before the "world" scene loads, in either a
 * single-player or a networked co-op regime. A SceneSelectionRegime object, Single or Multi and
 * chosen from MainMenuScene.MultiplayerSelected when first read, receives the Unity lifecycle
 * calls and the start and back clicks. It also decides which start button, label and parents are
 * used. In single play, picks live in the static electedCharacters list and the slot widgets. In
 * co-op, picks, slot owners and slot states are written as Photon room custom properties, and each
 * client redraws icons, slots and the start button in OnPhotonCustomRoomPropertiesChanged.
 * Starting plays the button animation and optionally an intro movie, then activates the
 * asynchronously loaded scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Balance;

using ExitGames.Client.Photon;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// Derives from PunBehaviour so that the overridden Photon callbacks in the PUN region are
/// delivered to this component.
/// </summary>
public class SceneCharactersSelection : Photon.PunBehaviour
{
    /// <summary>
    /// Source of AllCharacters for both regimes; each character's name doubles as a room property
    /// key in co-op.
    /// </summary>
    public CharactersPreset charactersPreset;
    /// <summary>
    /// In single play, the first condition of this achievement decides whether three or two slots
    /// are unlocked.
    /// </summary>
    public Achievement UnlockAchievement3rdCharacter;
    
    [SerializeField]
    public MainMenuScene mainMenu;

    [SerializeField]
    private BioStartWindowUI description;

    [SerializeField] private GameSettings gameSettings;

    public GameObject IconPlacePrefab;
    public GameObject FullLengthIconPlacePrefab;

    /// <summary>
    /// When already true as the coroutine reaches the movie, the movie is skipped. A key press
    /// during playback sets it and ends the playback wait loop.
    /// </summary>
    public bool SkipIntroMovie = false;
    /// <summary>
    /// Set once the intro movie starts; LateUpdate only treats key presses as a skip while this is
    /// true.
    /// </summary>
    bool MovieIsPlaying = false;
    /// <summary>
    /// Filled by InsertIcons in character order; entry 0 receives the default selection in each
    /// regime's OnEnable.
    /// </summary>
    private List<CharactersSelectionPersonageIcon> IconPlaceInstances = new List<CharactersSelectionPersonageIcon>();
    /// <summary>
    /// Rebuilt by InsertFullLengthIcons with one entry per CharacterSlotsCount. The list position i
    /// is the number used in the "RPSPI i", "RPSI i" and "RPSS i" room keys read in UpdateSlots.
    /// </summary>
    public List<CharacterSelectionSlot> SlotInstances = new List<CharacterSelectionSlot>();

    /// <summary>
    /// Set by StartButtonClick; while true, the back actions no longer return to the main menu.
    /// </summary>
    [HideInInspector]
    public bool startGameClicked;

    [SerializeField]
    private GameObject charactersList1;

    [SerializeField]
    private GameObject charactersList2;

    [SerializeField]
    public GameObject selectedCharactersList;

    [SerializeField]
    private InvitePanelGUI invitePanel;

    [SerializeField]
    private SceneChatListener sceneChat;

    [SerializeField]
    private CustomButton startButtonSingle;

    [SerializeField]
    private CustomButton startButtonMulti;

    [SerializeField]
    private GameObject startButtonTipLabel;

    [SerializeField]
    private GameObject coopRulesObj;

    [SerializeField]
    private CustomButton rulesButton;

    [SerializeField]
    private Button backButton;

    [SerializeField]
    private float afterButoonClickDelay = 0.1f;

    [SerializeField]
    private AudioClip playClickSound;

    [SerializeField]
    private Renderer Movie;

    /// <summary>
    /// Static, so the picks outlive this scene. Entries are inserted at the first empty slot's
    /// position, which keeps them in slot order, and each regime's OnEnable clears them.
    /// </summary>
    public static List<CharacterDescription> electedCharacters = new List<CharacterDescription>();
    /// <summary>
    /// Assigned from the preset in OnEnable and iterated by the room property handlers, which look
    /// up each character's name.
    /// </summary>
    IEnumerable<CharacterDescription> characters;

    /// <summary>
    /// Set to true in the regime's Awake.
    /// </summary>
    public static bool FromSceneCharactersSelection { get; private set; }

    /// <summary>
    /// Maps the short state codes stored under "RPSS i" to state objects; filled by MapPropState.
    /// </summary>
    public static Dictionary<string, Network.Statemachine.MenuSelectionState> mapSelectionState = 
        new Dictionary<string, Network.Statemachine.MenuSelectionState>();

    public static bool IsElectedCharacterEmpty;

    [SerializeField]
    private Text startButtonLabelSingle;
    [SerializeField]
    private Text startButtonLabelMulti;

    [Header("PARENTS")]
    [SerializeField]
    private Transform singleFullLengthParent;
    [SerializeField]
    private Transform coopStartButtonNewGameParent;
    [SerializeField]
    private Transform coopStartButtonContinueGameParent;
    [SerializeField]
    private Transform coopRulesButtonNewGameParent;
    [SerializeField]
    private Transform coopRulesButtonContinueGameParent;
    [SerializeField]
    private Transform coopFullLengthNewGameParent;
    [SerializeField]
    private Transform coopFullLengthContinueGameParent;
    [SerializeField]
    private GameObject coopChatNewGameParent;
    [SerializeField]
    private GameObject coopChatContinuGameParent;

    /// <summary>
    /// Total number of slot widgets built.
    /// </summary>
    public int CharacterSlotsCount { get { return gameSettings.charactersCount; } }
    /// <summary>
    /// Number of unlocked slots; also the cap on how many characters can be elected.
    /// </summary>
    public int FreeCharacterSlotsCount { get { return gameSettings.unlockedCharactersCount; } }

    /// <summary>
    /// Smaller of the configured minimum and the unlocked slot count. For example, a minimum of 3
    /// with 2 unlocked slots gives 2, so a locked slot never blocks starting.
    /// </summary>
    public int MinCharactersToStart
    {
        get
        {
            return gameSettings.minCharactersToStart <= FreeCharacterSlotsCount ?
                    gameSettings.minCharactersToStart : FreeCharacterSlotsCount;
        }
    }

    /// <summary>
    /// Set by StartButtonClick; it turns FillSlot and PlusMinusClick into no-ops once starting has
    /// begun.
    /// </summary>
    private bool disableWindow;

    private Animator startButtonAnimator;
    AsyncOperation operation;

    /// <summary>
    /// Images under the current start button, tinted together by EnableStartButton.
    /// </summary>
    Image[] images;

    SceneSelectionRegime sceneRegime;

    /// <summary>
    /// Created on first read. OnDisable clears the field, so the next enable reads
    /// MultiplayerSelected again and can switch regime.
    /// </summary>
    SceneSelectionRegime SceneRegime
    {
        get
        {
            if (sceneRegime == null)
            {
                if (MainMenuScene.MultiplayerSelected)
                {
                    sceneRegime = new MultiSceneSelection(this);
                }
                else
                {
                    sceneRegime = new SingleSceneSelection(this);
                }
            }

            return sceneRegime;
        }
    }

    /// <summary>
    /// Assigned in the regime's OnEnable; EnableStartButton and StartButtonClick use them, so they
    /// must be set before either runs.
    /// </summary>
    CustomButton startButton;
    Text startButtonLabel;
    private void OnEnable()
    {
        SceneRegime.OnEnable(backButton);
    }

    private void Awake()
    {
        SceneRegime.Awake();
    }

    private void Start()
    {
        SceneRegime.Start();
    }

    /// <summary>
    /// Reads the field directly, relying on the regime created by the earlier Awake or OnEnable.
    /// </summary>
    private void OnDisable()
    {
        sceneRegime.OnDisable();
    }

    /// <summary>
    /// Registers one state object per slot state code written by the host, such as "RDY" on ready
    /// and "WI" on hold.
    /// </summary>
    private void MapPropState()
    {
        mapSelectionState["EMT"] = new Network.Statemachine.NonePlayerState();
        mapSelectionState["RDY"] = new Network.Statemachine.ReadyToPlayState();
        mapSelectionState["SLPL"] = new Network.Statemachine.SelectingPlayerState();
        mapSelectionState["COPL"] = new Network.Statemachine.ConnectedPlayerState();
        mapSelectionState["WI"] = new Network.Statemachine.WasInvitedState();
        mapSelectionState["CBI"] = new Network.Statemachine.CanBeInvitedState();
    }

    void ColorButtonImages(Color color)
    {
        foreach (var image in images)
        {
            image.color = color;
        }
    }

    /// <summary>
    /// Rebuilds the slot widgets under parent. Children of the single-play and both co-op
    /// containers are destroyed first, so whichever parent is passed starts empty. Slot i is
    /// unlocked when i &lt;= FreeCharacterSlotsCount - 1. For example, with 4 slots and 2 free,
    /// slots 0 and 1 open and slots 2 and 3 stay locked.
    /// </summary>
    private void InsertFullLengthIcons(Transform parent)
    {
        // Runs the regime's unlock step before the loop below reads FreeCharacterSlotsCount.
        UnlockFullIconAchievment();

        selectedCharactersList.transform.DestroyAllChildren(true);
        coopFullLengthContinueGameParent.transform.DestroyAllChildren(true);
        coopFullLengthNewGameParent.transform.DestroyAllChildren(true);

        // Cleared so list positions restart at 0 and match the index passed to each slot.
        SlotInstances.Clear();
        for (int i = 0; i < CharacterSlotsCount; i++)
        {
            var point = (GameObject)Instantiate(FullLengthIconPlacePrefab);
            point.transform.SetParent(parent.gameObject);
            var icon = point.GetComponent<CharacterSelectionSlot>();
            // The callbacks route slot clicks to PlusMinusClick and slot fills to FillSlot, and
            // give the slot the one-argument FillDescription.
            icon.Init(i <= FreeCharacterSlotsCount - 1,
                this,
                () => PlusMinusClick(icon),
                (character, slot) => FillSlot(character, slot),
                FillDescription,
                i
             );

            SlotInstances.Add(icon);
        }
    }

    private void UnlockFullIconAchievment()
    {
        sceneRegime.UnlockFullIconAchievment();
    }

    /// <summary>
    /// Splits the icons between two lists. An icon goes to the second list when its 0-based
    /// position exceeds Count() / 2. With 7 characters, positions 0–3 land in list 1 and 4–6 in
    /// list 2.
    /// </summary>
    private void InsertIcons(IEnumerable<CharacterDescription> insertedCharacters, int openedCharacters)
    {
        int i = 0;

        DeleteIcons();

        foreach (var character in insertedCharacters)
        {
            var point = (GameObject)Instantiate(IconPlacePrefab);
            // Count() enumerates insertedCharacters again on every pass.
            point.transform.SetParent(i > insertedCharacters.Count() / 2 ? charactersList2 : charactersList1);
            i++;
            var icon = point.GetComponent<CharactersSelectionPersonageIcon>();
            // Per-iteration copy captured by the click callback, so each icon reports its own
            // character.
            CharacterDescription temp = character;
            icon.Init(temp, () => FillDescription(temp, icon));
            // i is already incremented here, so it is 1-based. An icon is available only when
            // DontUnlockByAchievements is set and its position is at most openedCharacters; with 5
            // opened, only the first five are available.
            icon.IsAvailable = SingletonBalanceObject<GameSettings>.Instance.DontUnlockByAchievements && !(i > openedCharacters);
            IconPlaceInstances.Add(icon);
        }
    }

    private void DeleteIcons()
    {
        // Clears the list together with the destroyed objects so lookups never return a destroyed
        // icon.
        IconPlaceInstances.Clear();

        charactersList1.transform.DestroyAllChildren(true);
        charactersList2.transform.DestroyAllChildren(true);
    }

    /// <summary>
    /// Icon click callback; each regime decides whether a click also picks the character.
    /// </summary>
    public void FillDescription(CharacterDescription character, CharactersSelectionPersonageIcon icon)
    {
        SceneRegime.FillDescription(character, icon);
    }

    /// <summary>
    /// Slot-side callback: deselects every other icon, shows the description, and selects the
    /// matching icon if one exists.
    /// </summary>
    public void FillDescription(CharacterDescription character)
    {
        var icons = IconPlaceInstances.FindAll(persIcon => persIcon.currentCharacter != character);
        foreach (var prevIcon in icons)
        {
            prevIcon.RemoveSelection();
        }

        description.Ctor(character);
        var icon = IconPlaceInstances.Find(persIcon => persIcon.currentCharacter == character);

        if (icon != null)
        {
            icon.Select(true);
        }
    }
    /// <summary>
    /// Returns true only when the character was added to electedCharacters. With no concreteSlot,
    /// the first slot with no character receives it.
    /// </summary>
    public bool FillSlot(CharacterDescription character, CharacterSelectionSlot concreteSlot = null)
    {
        if (disableWindow)
            return false;

        if (AddElectedCharacter(character))
        {
            if (concreteSlot == null)
            {
                var slot = SlotInstances.Find(charact => charact.currentCharacter == null);
                slot.SetCharacter(character, false);
            }
            else
            {
                concreteSlot.SetCharacter(character, false);
            }
            return true;
        }

        return false;
    }

    /// <summary>
    /// Toggles a slot. An empty slot takes the character of the currently selected icon. A filled
    /// slot is emptied and its icon is unelected.
    /// </summary>
    public void PlusMinusClick(CharacterSelectionSlot slot)
    {
        if (disableWindow)
            return;

        if (slot.currentCharacter == null)
        {
            var icon = IconPlaceInstances.Find(x => x.IsSelected);
            CharacterDescription character = icon.currentCharacter;

            if (AddElectedCharacter(character))
            {
                slot.SetCharacter(character, false);
                icon.Elect();
            }
        }
        else
        {
            var icon = IconPlaceInstances.Find(x => x.currentCharacter == slot.currentCharacter);

            icon.Unelect();

            // The start button state is recomputed from the shortened list before the slot itself
            // is cleared.
            electedCharacters.Remove(slot.currentCharacter);
            EnableStartButton(electedCharacters.Count >= MinCharactersToStart);
            slot.RemoveCharacter();
        }
    }

    /// <summary>
    /// Rejects a character that is already elected or any addition once FreeCharacterSlotsCount is
    /// reached. Otherwise it inserts at the index of the first empty slot, so it must run before
    /// that slot is filled. For example, picks [A, B, C] become [A, C] when B's slot is emptied; a
    /// new D then goes to index 1, giving [A, D, C].
    /// </summary>
    bool AddElectedCharacter(CharacterDescription character)
    {
        if (electedCharacters.Contains(character) || electedCharacters.Count >= FreeCharacterSlotsCount)
        {
            return false;
        }
        electedCharacters.Insert(SlotInstances.FindIndex(charact => charact.currentCharacter == null), character);
        EnableStartButton(electedCharacters.Count >= MinCharactersToStart);
        return true;
    }

    /// <summary>
    /// Disabling tints all button images with the button's disabled color and halves the label
    /// alpha; enabling restores white and full alpha.
    /// </summary>
    void EnableStartButton(bool enable)
    {
        startButton.interactable = enable;
        ColorButtonImages(!enable ? startButton.colors.disabledColor : Color.white);
        var textColor = startButtonLabel.color;
        startButtonLabel.color = new Color(textColor.r, textColor.g, textColor.b, !enable ? 0.5f : 1f);
    }

    /// <summary>
    /// Also reached from OnPhotonEvents, so in co-op every client runs it when the host's start
    /// event arrives.
    /// </summary>
    public void StartButtonClick()
    {
        sceneRegime.StartButtonClick();
    }

    /// <summary>
    /// Waits out the button animation, starts loading "world" with activation held back, and
    /// optionally plays the intro movie. It then shows the loading screen and lets the scene
    /// activate.
    /// </summary>
    IEnumerator DealyedStartNextScene(float delay)
    {
        LogModule<LogModuleConfigs.Global>.i("Waiting {0} sec before start async loading scene: {1}", delay, "world");

        if (delay != 0)
        {
            yield return new WaitForSeconds(delay);
        }

        var loadScene = SceneManager.LoadSceneAsync("world");
        LogModule<LogModuleConfigs.Global>.i("Loading Scene:{0} started", "world");
        // Held back so the new scene cannot replace this one while the movie is still playing.
        loadScene.allowSceneActivation = false;

        if (!SkipIntroMovie)
        {
            Movie.SetActive(true);
            MovieTexture movie = Movie.material.mainTexture as MovieTexture;
            if (movie != null)
            {
                // Kept at z 100 during the half-second pause and moved to z -10 once playback
                // starts.
                Movie.transform.position = new Vector3(0, 0, 100);
                AudioSource audio = Movie.GetComponent<AudioSource>();
                audio.clip = movie.audioClip;
                movie.Stop();
                yield return new WaitForSeconds(0.5f);
                audio.Play();
                movie.Play();
                MovieIsPlaying = true;
                // Background music is muted for the movie and unmuted after the wait loop.
                SingletonComponent<MusicManager>.Instance.Mute = true;

                Movie.transform.position = new Vector3(0, 0, -10);

                // Ends when the movie finishes or when LateUpdate sets SkipIntroMovie.
                while (movie.isPlaying && !SkipIntroMovie)
                {
                    yield return null;
                }
                audio.Stop();
                movie.Stop();
                Movie.SetActive(false);
                SingletonComponent<MusicManager>.Instance.Mute = false;
            }
            else
            {
                // Without a MovieTexture the movie step is skipped and loading continues.
                LogModule<LogModuleConfigs.Global>.e("Movie texture not set properly");
            }
        }
        LoadingScreen.Show(null);

        loadScene.allowSceneActivation = true;
        yield return loadScene;
    }

    private void LateUpdate()
    {
        // Keys typed into the chat must not trigger back or skip.
        if (sceneChat.IsTyping)
            return;

        // Invokes whichever listener the regime attached: the main-menu return in single play, or
        // leaving the room in co-op.
        if (Input.GetKeyDown(KeyCode.Escape))
            backButton.onClick.Invoke();

        if (MovieIsPlaying && Input.anyKeyDown)
        {
            SkipIntroMovie = true;
        }
    }

    /// <summary>
    /// Passes through to the regime's EnableMainMenu, which re-enables the main menu unless
    /// starting has begun.
    /// </summary>
    public void DisableMenu()
    {
        sceneRegime.EnableMainMenu();
    }

    /// <summary>
    /// Back listener for single play.
    /// </summary>
    public void BackButtonClick()
    {
        if (!startGameClicked)
        {
            mainMenu.EnableMainMenu(true);
        }
    }

    /// <summary>
    /// Back listener for co-op.
    /// </summary>
    public void LeaveRoom()
    {
        PhotonConnection.instance.LeavePhotonServer();
    }

    /// <summary>
    /// A room property named after a character holds the index of the slot that owns it; characters
    /// without a changed entry are skipped.
    /// </summary>
    private void UpdatePersonageIcon(Hashtable propertiesThatChanged)
    {
        foreach (var charact in characters)
        {
            if (propertiesThatChanged[charact.name] == null)
                continue;
            UpdatePersonageicon(charact, (int)propertiesThatChanged[charact.name]);
        }
    }

    /// <summary>
    /// A negative slot means no owner. Otherwise the player ID stored under "RPSPI" + slot is
    /// compared with the local player's ID to pick the owner display.
    /// </summary>
    public void UpdatePersonageicon(CharacterDescription description, int ownerSlot)
    {
        CharactersSelectionPersonageIcon icon = PersonageIcon(description);
        if (icon == null)
            return;

        if (ownerSlot < 0)
        {
            icon.NoOwner();
        }
        else if (PhotonUtils.GetProperty<int>(PhotonNetwork.room, "RPSPI " + ownerSlot) == PhotonNetwork.player.ID)
        {
            icon.IAmOwner();
        }
        else
        {
            icon.OtherOwner();
        }
    }

    private void UpdateSelectedCharacters(Hashtable propertiesThatChanged)
    {
        foreach (var charact in characters)
        {
            object slot;
            if (propertiesThatChanged.TryGetValue(charact.name, out slot))
            {
                // Skips -1, which means unowned, and any index outside the built slots.
                if ((int)slot < 0 || (int)slot >= SlotInstances.Count)
                    continue;

                SlotInstances[(int)slot].UpdateSlotCharacter(charact.name);
            }
        }
    }

    /// <summary>
    /// Applies only the keys present in the table, so partial updates touch just those fields. Each
    /// slot has three keys: "RPSPI i" holds the Photon player ID, "RPSI i" the SDK ID string, and
    /// "RPSS i" the state code.
    /// </summary>
    private void UpdateSlots(Hashtable propertiesThatChanged)
    {
        for (int i = 0; i < SlotInstances.Count; i++)
        {
            object slotStateString;

            object slotOwnerPhoton;
            SlotInfo slotInfo = new SlotInfo();
            if (propertiesThatChanged.TryGetValue("RPSPI " + i, out slotOwnerPhoton))
            {
                // Array.Find gives null when no listed player has the ID, such as the -1 written
                // when a slot is cleared, and that null is passed to the slot.
                PhotonPlayer player = Array.Find(PhotonNetwork.playerList, x => x.ID == (int)slotOwnerPhoton);
                SlotInstances[i].UpdateSlotOwner(player);
            }

            object slotSDKID;
            if (propertiesThatChanged.TryGetValue("RPSI " + i, out slotSDKID))
            {
                SlotInstances[i].UpdateSlotOwner((string)slotSDKID);
            }

            if (propertiesThatChanged.TryGetValue("RPSS " + i, out slotStateString))
            {
                SlotInstances[i].UpdateSlotState((string)slotStateString);
            }
        }
    }

    /// <summary>
    /// Lists friends for inviting into a slot, leaving out those whose ID already appears on a
    /// slot. A null friends result is treated as an empty list.
    /// </summary>
    public void OpenInviteList(int fromSlot)
    {
        InvitePanelDetails invitePanelDetails = new InvitePanelDetails();

        var slotsID = SlotInstances.Select(x => x.networkSelector.playerInfoID);

        invitePanelDetails.friends = (SDK.Instance.FriendsInfo() ?? new FriendGUIDetails[0])
                                                 .Where(x => !slotsID.Contains(x.friendID))
                                                 .ToArray();

        Array.Sort(invitePanelDetails.friends, FriendGUIDetails.SortStatusReverseAlphabet());
        invitePanel.Open(invitePanelDetails, fromSlot);
    }

    #region PUN

    /// <summary>
    /// Slots are refreshed before UpdateStartButton, which counts occupied and ready slots.
    /// </summary>
    public override void OnPhotonCustomRoomPropertiesChanged(Hashtable propertiesThatChanged)
    {
        UpdatePersonageIcon(propertiesThatChanged);
        UpdateSelectedCharacters(propertiesThatChanged);
        UpdateSlots(propertiesThatChanged);
        UpdateStartButton();
    }

    public override void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
    {
    }

    public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        LogModule<LogModuleConfigs.Global>.i("Photon: Player Connected SDK ID: {0}, Photon ID: {1}",
                                    PhotonUtils.GetProperty<string>(newPlayer, "SMID"), newPlayer.ID);
        AddPlayer(newPlayer);
    }

    public override void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
        LogModule<LogModuleConfigs.Global>.i("Photon: Player Disconnected SDK ID: {0}, Photon ID: {1}",
                                    PhotonUtils.GetProperty<string>(otherPlayer, "SMID"), otherPlayer.ID);
        // In the continue regime the slot is held for the same player to rejoin; otherwise it is
        // freed.
        if (PhotonConnection.instance.IsContinueRegimeSelected)
        {
            HoldSlot(otherPlayer);
        }
        else
        {
            RemovePlayer(otherPlayer);
        }
    }

    private void OnPhotonEvents(byte eventcode, object content, int senderid)
    {
        // Event 2 is raised by PhotonStartNewGame to all receivers, including the sender. The
        // scene index it carries is not read here.
        if (eventcode == 2)
        {
            StartButtonClick();
        }
    }

    /// <summary>
    /// Check-and-set request. The room applies it only if the character's property is still -1, so
    /// when two players race for one character only one request takes effect. The slot state
    /// becomes "SLPL".
    /// </summary>
    public static void NewCharacter(CharacterDescription description, int slotIndex)
    {
        Hashtable SetPropsTable = new Hashtable();
        SetPropsTable.Add(description.name, slotIndex);
        SetPropsTable.Add("RPSS " + slotIndex, "SLPL");

        Hashtable CheckPropsTable = new Hashtable();
        CheckPropsTable.Add(description.name, -1);

        PhotonNetwork.room.SetCustomProperties(SetPropsTable, CheckPropsTable);
        LogModule<LogModuleConfigs.Global>.i("Request to Select New Personage: {0}, in slot {1}", description.name, slotIndex.ToString());
    }

    /// <summary>
    /// Only the host assigns slots; other clients ignore joins.
    /// </summary>
    void AddPlayer(PhotonPlayer newPlayer)
    {
        if (PhotonNetwork.player.IsMasterClient)
        {
            if (PhotonConnection.instance.IsContinueRegimeSelected)
            {
                // In the continue regime the slot comes from PhotonConnection by SDK ID. A slot
                // outside the built range closes the newcomer's connection.
                int slot = PhotonConnection.instance.GetSlot(PhotonUtils.GetProperty<string>(newPlayer, "SMID"));
                if (slot < 0 || (slot >= SlotInstances.Count))
                {
                    LogModule<LogModuleConfigs.Global>.i("Host Kick Player. Cause: Can't find slot: {2}. SDK ID {0}, Photon ID: {1}",
                        PhotonUtils.GetProperty<string>(newPlayer, "SMID"), newPlayer.ID, slot.ToString());
                    PhotonNetwork.CloseConnection(newPlayer);
                    return;
                }

                CharacterSelectionSlot vacantSlot = SlotInstances[slot];

                Hashtable propertiesToSet = new Hashtable();
                propertiesToSet.Add("RPSPI " + vacantSlot.index, newPlayer.ID);
                propertiesToSet.Add("RPSI " + vacantSlot.index, PhotonUtils.GetProperty<string>(newPlayer, "SMID"));
                // A rejoining player starts as "RDY".
                propertiesToSet.Add("RPSS " + vacantSlot.index, "RDY");
                PhotonNetwork.room.SetCustomProperties(propertiesToSet);
                LogModule<LogModuleConfigs.Global>.i("Host Added Player: SDK ID {0}, Photon ID: {1}, in slot {2}",
                                    PhotonUtils.GetProperty<string>(newPlayer, "SMID"), newPlayer.ID, vacantSlot.index.ToString());
            }
            else
            {
                // A new game uses the reserved slot in a private game, or otherwise the first
                // vacant one; with none, the newcomer is disconnected.
                CharacterSelectionSlot vacantSlot = GetSlot(newPlayer);
                if (vacantSlot == null)
                {
                    LogModule<LogModuleConfigs.Global>.i("Host Kick Player. Cause: Can't find slot. SDK ID {0}, Photon ID: {1}",
                        PhotonUtils.GetProperty<string>(newPlayer, "SMID"), newPlayer.ID);
                    PhotonNetwork.CloseConnection(newPlayer);
                    return;
                }

                Hashtable propertiesToSet = new Hashtable();
                propertiesToSet.Add("RPSPI " + vacantSlot.index, newPlayer.ID);
                propertiesToSet.Add("RPSI " + vacantSlot.index, PhotonUtils.GetProperty<string>(newPlayer, "SMID"));
                // A fresh player starts as "COPL".
                propertiesToSet.Add("RPSS " + vacantSlot.index, "COPL");
                PhotonNetwork.room.SetCustomProperties(propertiesToSet);
                LogModule<LogModuleConfigs.Global>.i("Host Added Player: SDK ID {0}, Photon ID: {1}, in slot {2}",
                                    PhotonUtils.GetProperty<string>(newPlayer, "SMID"), newPlayer.ID, vacantSlot.index.ToString());
            }
        }
    }

    /// <summary>
    /// Host only. Frees the leaver's character first, then resets the slot: owner -1, SDK ID "0",
    /// and state "CBI" in a private game or "EMT" otherwise.
    /// </summary>
    void RemovePlayer(PhotonPlayer otherPlayer)
    {
        if (PhotonNetwork.player.IsMasterClient)
        {
            CharacterSelectionSlot slot = SlotByPhotonID(otherPlayer.ID);
            if (slot == null)
                return;
            RemoveCharacterFromRoom(slot.index);
            Hashtable changePropertiesToSet = new Hashtable();
            string endState = PhotonConnection.instance.isPrivateGame ? "CBI" : "EMT";
            changePropertiesToSet.Add("RPSPI " + slot.index, -1);
            changePropertiesToSet.Add("RPSI " + slot.index, "0");
            changePropertiesToSet.Add("RPSS " + slot.index, endState);
            PhotonNetwork.room.SetCustomProperties(changePropertiesToSet);
            LogModule<LogModuleConfigs.Global>.i("Host Clear Slot: {0}", slot.index.ToString());
        }
    }

    /// <summary>
    /// Host only. Clears the owner but keeps the "RPSI" SDK ID, so AddPlayer can match the same
    /// player on rejoin. The state becomes "WI".
    /// </summary>
    void HoldSlot(PhotonPlayer otherPlayer)
    {
        if (PhotonNetwork.player.IsMasterClient)
        {
            CharacterSelectionSlot slot = SlotByPhotonID(otherPlayer.ID);
            if (slot == null)
                return;
            Hashtable changePropertiesToSet = new Hashtable();
            changePropertiesToSet.Add("RPSPI " + slot.index, -1);
            changePropertiesToSet.Add("RPSS " + slot.index, "WI");
            LogModule<LogModuleConfigs.Global>.i("Host Hold Slot: {0} for player {1}. Cause: Player disconnected", slot.index.ToString(), PhotonUtils.GetProperty<string>(otherPlayer, "SMID"));
            PhotonNetwork.room.SetCustomProperties(changePropertiesToSet);
        }
    }

    /// <summary>
    /// Releases the first character whose property equals slotIndex by setting it to -1. With no
    /// match the table stays empty. The current properties are passed as the expected values,
    /// making it a check-and-set.
    /// </summary>
    public void RemoveCharacterFromRoom(int slotIndex)
    {
        Hashtable changePropertiesToSet = new Hashtable();

        foreach (var characterDescription in B.ABC.characters.AllCharacters)
        {
            if (PhotonUtils.GetProperty<int>(PhotonNetwork.room, characterDescription.name) == slotIndex)
            {
                changePropertiesToSet.Add(characterDescription.name, -1);
                break;
            }
        }

        PhotonNetwork.room.SetCustomProperties(changePropertiesToSet, PhotonNetwork.room.CustomProperties);
    }

    /// <summary>
    /// Linear scan of the "RPSI" keys; null when no slot holds that SDK ID.
    /// </summary>
    public CharacterSelectionSlot SlotByPlayerSDKID(string ID)
    {
        for (int i = 0; i < SlotInstances.Count; i++)
        {
            if (PhotonUtils.GetProperty<string>(PhotonNetwork.room, "RPSI " + i) == ID)
            {
                return SlotInstances[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Linear scan of the "RPSPI" keys; null when no slot holds that player ID.
    /// </summary>
    public CharacterSelectionSlot SlotByPhotonID(int ID)
    {
        for (int i = 0; i < SlotInstances.Count; i++)
        {
            if (PhotonUtils.GetProperty<int>(PhotonNetwork.room, "RPSPI " + i) == ID)
            {
                return SlotInstances[i];
            }
        }
        return null;
    }

    /// <summary>
    /// In a private game only a slot whose stored SDK ID equals the newcomer's "SMID" qualifies,
    /// otherwise null; public games take the first vacant slot.
    /// </summary>
    public CharacterSelectionSlot GetSlot(PhotonPlayer newPlayer)
    {
        if (PhotonConnection.instance.isPrivateGame)
        {
            for (int i = 0; i < SlotInstances.Count; i++)
            {
                if (PhotonUtils.GetProperty<string>(PhotonNetwork.room, "RPSI " + i) == PhotonUtils.GetProperty<string>(newPlayer, "SMID"))
                {
                    return SlotInstances[i];
                }
            }
            return null;
        }
        return GetVacantSlot();
    }

    /// <summary>
    /// First slot whose network selector has no player, or null when all are taken.
    /// </summary>
    public CharacterSelectionSlot GetVacantSlot()
    {
        for (int i = 0; i < SlotInstances.Count; i++)
        {
            if (SlotInstances[i].networkSelector.player == null)
            {
                return SlotInstances[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Searches the icons under the first list, then the second.
    /// </summary>
    public CharactersSelectionPersonageIcon PersonageIcon(CharacterDescription description)
    {
        CharactersSelectionPersonageIcon[] icons = charactersList1.GetComponentsInChildren<CharactersSelectionPersonageIcon>();
        CharactersSelectionPersonageIcon icon = System.Array.Find(icons, x => x.currentCharacter == description);
        if (icon == null)
        {
            CharactersSelectionPersonageIcon[] icons2 = charactersList2.GetComponentsInChildren<CharactersSelectionPersonageIcon>();
            icon = System.Array.Find(icons2, x => x.currentCharacter == description);
        }
        return icon;
    }

    /// <summary>
    /// Same search matched by character name.
    /// </summary>
    public CharactersSelectionPersonageIcon PersonageIcon(string descriptionName)
    {
        CharactersSelectionPersonageIcon[] icons = charactersList1.GetComponentsInChildren<CharactersSelectionPersonageIcon>();
        CharactersSelectionPersonageIcon icon = System.Array.Find(icons, x => x.currentCharacter.name == descriptionName);
        if (icon == null)
        {
            CharactersSelectionPersonageIcon[] icons2 = charactersList2.GetComponentsInChildren<CharactersSelectionPersonageIcon>();
            icon = System.Array.Find(icons2, x => x.currentCharacter.name == descriptionName);
        }
        return icon;
    }

    /// <summary>
    /// Only the host sees the start button. In a new game it is enabled when every occupied slot is
    /// "RDY" and the ready count reaches minPlayersToStart. For example, 3 occupied and 3 ready
    /// with a minimum of 2 enables it, while 3 occupied and 2 ready does not. In the continue
    /// regime it stays enabled and the tip label is updated instead.
    /// </summary>
    void UpdateStartButton()
    {
        startButton.gameObject.SetActive(PhotonNetwork.player.IsMasterClient);

        bool startButtonEnabled = true;

        if (!PhotonConnection.instance.IsContinueRegimeSelected)
        {
            int readyCount = 0;
            int occupiedCount = 0;
            for (int i = 0; i < SlotInstances.Count; i++)
            {
                if (SlotInstances[i].Occupied)
                {
                    occupiedCount++;
                }
                if (PhotonUtils.GetProperty<string>(PhotonNetwork.room, "RPSS " + i) == "RDY")
                {
                    readyCount++;
                }
            }
            startButtonEnabled = (readyCount == occupiedCount) && !(readyCount < PhotonConnection.instance.minPlayersToStart);
        }
        else
        {
            UpdateStartButtonTipLabel();
        }

        EnableStartButton(startButtonEnabled);
    }

    /// <summary>
    /// Shown to the host while some slot is in a state other than "RDY" or "EMT".
    /// </summary>
    void UpdateStartButtonTipLabel()
    {
        if (startButtonTipLabel == null)
            return;
        bool enable = PhotonNetwork.player.IsMasterClient && AnyNonStatePerson ("RDY");
        startButtonTipLabel.SetActive (enable);
    }

    /// <summary>
    /// True when any slot's state is neither the given state nor "EMT".
    /// </summary>
    bool AnyNonStatePerson (string state)
    {
        for (int i = 0; i < SlotInstances.Count; i++)
        {
            var st = PhotonUtils.GetProperty<string> (PhotonNetwork.room, "RPSS " + i);
            if (st != state && st != "EMT")
                return true;
        }
        return false;
    }

    #endregion

    #region SDK
    /// <summary>
    /// Builds and returns a new empty dictionary on every read.
    /// </summary>
    public Dictionary<CharacterDescription, bool> Characters
    {
        get
        {
            var charactersDict = new Dictionary<CharacterDescription, bool>();

            return charactersDict;
        }
    }

    #endregion
    /// <summary>
    /// Shared behaviour of both regimes; scene is set by the subclass constructors.
    /// </summary>
    private abstract class SceneSelectionRegime
    {
        public SceneCharactersSelection scene;

        public virtual void UnlockFullIconAchievment() { }
        public virtual void FillDescription(CharacterDescription character, CharactersSelectionPersonageIcon icon) { }

        /// <summary>
        /// Hides the movie renderer, marks that play came through this scene, and builds the state
        /// map.
        /// </summary>
        public virtual void Awake()
        {
            scene.Movie.SetActive(false);
            SceneCharactersSelection.FromSceneCharactersSelection = true;
            scene.MapPropState();
        }
        public virtual void OnEnable(Button backButton) { }

        public virtual void Start() { }

        /// <summary>
        /// Dropping the regime lets the next enable choose again.
        /// </summary>
        public virtual void OnDisable()
        {
            scene.sceneRegime = null;
        }

        public virtual void EnableMainMenu()
        {
            if (!scene.startGameClicked)
            {
                scene.mainMenu.EnableMainMenu(true);
            }
        }

        /// <summary>
        /// Blocks further picks and back navigation, clears the button text, and triggers the click
        /// animation. The load then starts after the current clip length plus
        /// afterButoonClickDelay, or at once if the animator is inactive. For example, a 0.5 s clip
        /// gives a 0.6 s delay with the default 0.1 s.
        /// </summary>
        public virtual void StartButtonClick()
        {
            scene.startGameClicked = true;
			scene.disableWindow = true;

			if (scene.playClickSound != null)
			{
				SoundManager.StaticPlaySound(scene.playClickSound);
			}
			// The true argument also finds an Animator on an inactive child.
			Animator startButtonAnimator = scene.startButton.GetComponentInChildren<Animator>(true);
			scene.startButton.GetComponentInChildren<Text>().text = string.Empty;
			startButtonAnimator.SetBool("isClicked", true);
            LogModule<LogModuleConfigs.Global>.i("Start Button clicked in SceneCharactersSelection");

            // defines delay for event when start button clicked and before Fade out:
            float delayToFadeOutDuration = (startButtonAnimator.isActiveAndEnabled) ? (startButtonAnimator.GetCurrentAnimatorClipInfo(0)[0].clip.length + scene.afterButoonClickDelay) : 0f;

            scene.StartCoroutine(scene.DealyedStartNextScene(delayToFadeOutDuration));
        }
    }

    /// <summary>
    /// Local-only regime: picks go straight into slots and electedCharacters.
    /// </summary>
    private class SingleSceneSelection : SceneSelectionRegime
    {
        public SingleSceneSelection(SceneCharactersSelection scene)
        {
            this.scene = scene;
        }

        /// <summary>
        /// Hides co-op UI, switches to the single start button, which stays disabled until enough
        /// picks exist, and rebuilds slots and icons. startButton is assigned before
        /// EnableStartButton, which needs it.
        /// </summary>
        public override void OnEnable(Button backButton)
        {
            electedCharacters.Clear();

            scene.sceneChat.Close ();
            scene.invitePanel.Close();
            scene.coopRulesObj.SetActive(false);
            scene.startButtonTipLabel.SetActive(false);
            scene.rulesButton.gameObject.SetActive(false);

            scene.startButtonMulti.gameObject.SetActive(false);

            scene.startButton = scene.startButtonSingle;
            scene.startButton.gameObject.SetActive(true);
            scene.startButtonLabel = scene.startButtonLabelSingle;
            scene.images = scene.startButton.gameObject.GetComponentsInChildren<Image>();

            scene.startButtonAnimator = scene.startButton.gameObject.GetComponentInChildren<Animator>();
            scene.startButtonAnimator.SetBool("isClicked", false);

            scene.startGameClicked = false;

            scene.EnableStartButton(false);

            scene.characters = scene.charactersPreset.AllCharacters;

            scene.InsertFullLengthIcons(scene.singleFullLengthParent);
            scene.InsertIcons(scene.characters, scene.gameSettings.openedCharactersCount);
            LogModule<LogModuleConfigs.Global>.i("TeamSelectionScene  shown");

            // With no icons this returns before the default selection and before the back button
            // is rewired.
            if (scene.IconPlaceInstances.Count == 0) 
                return;

            foreach (var selectionSlot in scene.SlotInstances)
            {
                if (selectionSlot.currentCharacter != null)
                {
                    // Any slot still holding a character is cleared through PlusMinusClick, which
                    // also unelects its icon.
                    scene.PlusMinusClick(selectionSlot);
                }
            }
            scene.FillDescription(scene.IconPlaceInstances[0].currentCharacter, scene.IconPlaceInstances[0]);
            scene.IconPlaceInstances[0].IsSelected = true;
            backButton.onClick.RemoveAllListeners();
            backButton.onClick.AddListener(scene.BackButtonClick);
        }

        /// <summary>
        /// Applies only when achievements control unlocking. A completed first condition unlocks 3
        /// slots; otherwise 2, and the third-character unlock notice is reset.
        /// </summary>
        public override void UnlockFullIconAchievment()
        {
            if (!SingletonBalanceObject<GameSettings>.Instance.DontUnlockByAchievements)
            {
                if (scene.UnlockAchievement3rdCharacter.Conditions[0].IsCompleted(SDK.Instance))
                {
                    SingletonBalanceObject<GameSettings>.Instance.unlockedCharactersCount = 3;
                }
                else
                {
                    SingletonBalanceObject<GameSettings>.Instance.unlockedCharactersCount = 2;
                    PlayerProfile.ShownUnlock3rdPersonage = false;
                }
            }
        }
        /// <summary>
        /// Clicking a selected icon places its character in the first empty slot and marks the icon
        /// elected when FillSlot succeeds.
        /// </summary>
        public override void FillDescription(CharacterDescription character, CharactersSelectionPersonageIcon icon)
        {
            var icons = scene.IconPlaceInstances.FindAll(persIcon => persIcon != icon);
            foreach (var prevIcon in icons)
            {
                prevIcon.RemoveSelection();
            }

            scene.description.Ctor(character);
            if (icon.IsSelected)
            {
                if (scene.FillSlot(character, null))
                {
                    icon.Elect();
                }
            }
        }
    }

    /// <summary>
    /// Co-op regime: picks are requested through room properties and shown when the property change
    /// comes back.
    /// </summary>
    private class MultiSceneSelection : SceneSelectionRegime
    {

        public MultiSceneSelection(SceneCharactersSelection scene)
        {
            this.scene = scene;
        }

        /// <summary>
        /// The rules listener is also rewired in OnEnable.
        /// </summary>
        public override void Awake()
        {
            base.Awake();

            scene.rulesButton.onClick.RemoveAllListeners();
            scene.rulesButton.onClick.AddListener(ShowRules);
        }

        Transform fullLenghtCharactersIconsParent;
        /// <summary>
        /// Chooses UI parents by whether a saved game is being continued and rebuilds slots.
        /// Picking icons exist only in a new game. The back action leaves the room, the host claims
        /// a slot and sends continue invites, and the full room properties are applied.
        /// </summary>
        public override void OnEnable(Button backButton)
        {
            electedCharacters.Clear();

            scene.sceneChat.Show ();
            scene.invitePanel.Close();
            scene.coopRulesObj.SetActive(false);
            scene.startButtonTipLabel.SetActive(false);
            scene.rulesButton.gameObject.SetActive(true);
            scene.rulesButton.transform.localPosition = Vector3.zero;
            scene.rulesButton.onClick.RemoveAllListeners();
            scene.rulesButton.onClick.AddListener(ShowRules);

            scene.startButtonSingle.gameObject.SetActive(false);

            scene.startButton = scene.startButtonMulti;
            scene.startButton.SetActive(true);
            scene.startButtonLabel = scene.startButtonLabelMulti;
            scene.startButton.transform.localScale = Vector3.one;
            scene.startButton.transform.localPosition = Vector3.zero;
            scene.images = scene.startButton.gameObject.GetComponentsInChildren<Image>();

            scene.startButtonAnimator = scene.startButton.gameObject.GetComponentInChildren<Animator>();
            scene.startButtonAnimator.SetBool("isClicked", false);

            scene.startButton.onClick.RemoveAllListeners();
            scene.startButton.onClick.AddListener(PhotonStartNewGame);

            //parenting elements
            if (PhotonConnection.instance.IsContinueRegimeSelected)
            {
                scene.rulesButton.SetParent(scene.coopRulesButtonContinueGameParent.gameObject);
                scene.sceneChat.SetParent(scene.coopChatContinuGameParent);
                fullLenghtCharactersIconsParent = scene.coopFullLengthContinueGameParent;
                scene.startButton.SetParent(scene.coopStartButtonContinueGameParent.gameObject);
            }
            else
            {
                scene.sceneChat.SetParent(scene.coopChatNewGameParent);
                scene.rulesButton.SetParent(scene.coopRulesButtonNewGameParent.gameObject);
                fullLenghtCharactersIconsParent = scene.coopFullLengthNewGameParent;
                scene.startButton.SetParent(scene.coopStartButtonNewGameParent.gameObject);
            }

            scene.characters = scene.charactersPreset.AllCharacters;

            scene.InsertFullLengthIcons(fullLenghtCharactersIconsParent);

            // Clears the network state left on every slot under the selected list.
            var selecctors =
                scene.selectedCharactersList.transform.GetComponentsInChildren<CharacterSelectionSlot>();
            foreach (var slot in selecctors)
            {
                slot.networkSelector.Reset();
            }


            scene.startGameClicked = false;
            LogModule<LogModuleConfigs.Global>.i("TeamSelectionScene  shown");

            if (PhotonConnection.instance.IsContinueRegimeSelected)
            {
                // Continuing keeps the saved team, so no picking icons are built.
                scene.DeleteIcons();
            }
            else
            {
                scene.InsertIcons(scene.characters, scene.gameSettings.openedCharactersCount);
            }

            foreach (var selectionSlot in scene.SlotInstances)
            {
                if (selectionSlot.currentCharacter != null)
                {
                    scene.PlusMinusClick(selectionSlot);
                }
            }

            if (scene.IconPlaceInstances.Count > 0)
            {
                scene.FillDescription(scene.IconPlaceInstances[0].currentCharacter, scene.IconPlaceInstances[0]);
                scene.IconPlaceInstances[0].IsSelected = true;
            }

            backButton.onClick.RemoveAllListeners();
            backButton.onClick.AddListener(scene.LeaveRoom);
            
            InitMasterClient();
            InitContinueGame();
            // Reading the room's full property set shows state set before this client arrived.
            scene.UpdateSlots(PhotonNetwork.room.CustomProperties);
            scene.UpdateSelectedCharacters(PhotonNetwork.room.CustomProperties);
            scene.UpdatePersonageIcon(PhotonNetwork.room.CustomProperties);

            scene.UpdateStartButton();

            // Removed again in OnDisable so the handler is not registered twice.
            PhotonNetwork.OnEventCall += scene.OnPhotonEvents;
        }

        public override void OnDisable()
        {
            base.OnDisable();
            PhotonNetwork.OnEventCall -= scene.OnPhotonEvents;
        }

        /// <summary>
        /// The host takes the first vacant slot, as "RDY" when continuing or "COPL" otherwise.
        /// </summary>
        void InitMasterClient()
        {
            if (PhotonNetwork.player.IsMasterClient)
            {
                CharacterSelectionSlot vacantSlot = scene.GetVacantSlot();
                Hashtable propertiesToSet = new Hashtable();
                propertiesToSet.Add("RPSI " + vacantSlot.index, PhotonUtils.GetProperty<string>(PhotonNetwork.player, "SMID"));
                propertiesToSet.Add("RPSPI " + vacantSlot.index, PhotonNetwork.player.ID);
                propertiesToSet.Add("RPSS " + vacantSlot.index, PhotonConnection.instance.IsContinueRegimeSelected ? "RDY" : "COPL");
                PhotonNetwork.room.SetCustomProperties(propertiesToSet);
            }
        }

        /// <summary>
        /// Host in the continue regime only. Each slot from index 1 with a stored SDK ID other than
        /// empty or "0", the value RemovePlayer writes, is marked "WI" and its player is invited
        /// with the payload "&lt;room name&gt; continue".
        /// </summary>
        void InitContinueGame()
        {
            if (!PhotonNetwork.player.IsMasterClient || !PhotonConnection.instance.IsContinueRegimeSelected)
                return;

            Hashtable propertiesToSet = new Hashtable();

            for (int i = 1; i < scene.SlotInstances.Count; i++)
            {
                string slotSDKID = PhotonUtils.GetProperty<string>(PhotonNetwork.room, "RPSI " + i);
                if (String.IsNullOrEmpty(slotSDKID) || slotSDKID == "0")
                    continue;

                propertiesToSet.Add("RPSS " + i, "WI");

                string payload = string.Format("{0} {1}", PhotonNetwork.room.Name, "continue");
                SDK.Instance.InviteFriend(slotSDKID, payload);
            }
            PhotonNetwork.room.SetCustomProperties(propertiesToSet);
        }

        void ShowRules ()
        {
            scene.coopRulesObj.SetActive (true);
        }

        /// <summary>
        /// Co-op always unlocks three slots.
        /// </summary>
        public override void UnlockFullIconAchievment()
        {
            SingletonBalanceObject<GameSettings>.Instance.unlockedCharactersCount = 3;
        }
        /// <summary>
        /// Sends a pick request only when the icon is selected, the local player owns a slot with
        /// no character yet, and no other player has chosen that character.
        /// </summary>
        public override void FillDescription(CharacterDescription character, CharactersSelectionPersonageIcon icon)
        {
            var icons = scene.IconPlaceInstances.FindAll(persIcon => persIcon != icon);
            foreach (var prevIcon in icons)
            {
                prevIcon.RemoveSelection();
            }

            scene.description.Ctor(character);
            if (icon.IsSelected &&
               scene.SlotByPhotonID(PhotonNetwork.player.ID) != null && scene.SlotByPhotonID(PhotonNetwork.player.ID).currentCharacter == null &&
               !icon.SelectedByOther)
            {
                SceneCharactersSelection.NewCharacter(character, scene.SlotByPhotonID(PhotonNetwork.player.ID).index);
            }
        }

        public override void StartButtonClick()
        {
            // Closes the room before the shared start sequence runs.
            PhotonConnection.instance.RoomCloseStartSession();
            base.StartButtonClick();
        }

        void PhotonStartNewGame()
        {
            // Sends the active scene's build index as one byte, reliably and to all clients
            // including this one.
            byte[] scene_index = new byte[] { (byte)SceneManager.GetActiveScene().buildIndex };
            PhotonNetwork.RaiseEvent(2, scene_index, true, new RaiseEventOptions { Receivers = ReceiverGroup.All });
        }
    }
}
