/*
 * Runs the cooperative multiplayer lifecycle over Photon: it connects from the coop menu, a Steam
 * invite or command-line arguments, then rejoins a stored room, creates a private one, or retries
 * random joins until a countdown ends and a public room is created. Once in a room, the master
 * client writes the seed, the character-to-slot map and per-slot owner properties, and every
 * client reacts to room property changes by applying the seed, finishing a rejoin when a
 * compressed save arrives, and flagging that the save was received. While a game runs, a player
 * joining leads to task cancellation, a save upload and a wait for all players, and the pause time
 * is sent to everyone through event 3. Room names persist in PlayerPrefs so a session can be
 * continued, and a timer coroutine disconnects a rejoining client that does not finish loading in
 * time.
 */
using Balance;
using FullSerializer;
using Photon;
using Steamworks;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UE = UnityEngine;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Start publishes the component through the static instance field and keeps its GameObject across
/// scene loads, so one object receives every Photon callback for the whole run.
/// </summary>
public class PhotonConnection : PunBehaviour
{
    // Helper to know if room is created on first player connect to game
    [HideInInspector]
    public bool needToCreateRoom;
    // Can be changed on inspector
    public bool autoConnect;
    /// <summary>
    /// Copied into PhotonNetwork.autoJoinLobby in Start; when a lobby is joined, OnJoinedLobby runs
    /// the same connect actions as OnConnectedToMaster, and the fromCoopMenu guard lets only the
    /// first of them act.
    /// </summary>
    public bool autoJoinLobby;
    /// <summary>
    /// Set from the room's "RSD" property in LoadSeed: true when the master had no configured seed
    /// and rolled one.
    /// </summary>
    [HideInInspector]
    public bool isSeedRandom = true;

    // Used to distinguish between the 2 games
    const string roomToJoinOnStartConfigName = "photon_conection_room_to_join";
    /// <summary>
    /// Token looked for among invite or command-line words; when a room token is also present,
    /// finding this one turns on continue mode.
    /// </summary>
    public const string CONTINUE_COMMAND_ARGS = "continue";
    /// <summary>
    /// Leading word of every room name made by CreateRoom(string), so a name "Room &lt;guid&gt;"
    /// splits on its space into this token followed by the id, and CheckInviteMessage joins the two
    /// back together.
    /// </summary>
    public const string ROOM_PREFIX = "Room";
    const string sessionFileName = "";

    /// <summary>
    /// Assigned in Start, so it stays null until this component's Start has run.
    /// </summary>
    public static PhotonConnection instance;
    /// <summary>
    /// Reset to null in InitRoomProperties each time a room is joined.
    /// </summary>
    public List<CharacterEntity> entities;
    public double MasterStartTimeInPause;

    #region Private memebers
    /// <summary>
    /// Photon network time at which CheckFailedReconnection started; this and the next field are
    /// reset to 0 whenever the timer ends or is stopped.
    /// </summary>
    double startCheckFailConnection;
    double elapsedCheckFailedConnection;
    /// <summary>
    /// Handle of the running CheckFailedReconnection coroutine, or null when no timeout check is
    /// active; StopCheckFailConnection needs it to stop the coroutine.
    /// </summary>
    Coroutine checkReconnectionRoutine;
    /// <summary>
    /// Name of the scene that was active at the last level load; OnLevelWasLoaded and
    /// OnDisconnectActions compare it with "world".
    /// </summary>
    string previousScene;
    /// <summary>
    /// Cache for roomToJoinOnStart; an empty value means the property reads PlayerPrefs again.
    /// </summary>
    string _roomToJointOnStart = string.Empty;
    /// <summary>
    /// Saved session of the room being joined or played, or null for a fresh game;
    /// InitRoomProperties, HandleGameReconnect and FinishGameLoading branch on it.
    /// </summary>
    NetworkSessions.Session currentSession;
    /// <summary>
    /// Kept in a field so the Steam callback object stays referenced for as long as this component
    /// lives.
    /// </summary>
    Callback<GameRichPresenceJoinRequested_t> Callback_receiveInvite;
    /// <summary>
    /// Held open for the rest of the run; see InitSessions for how a failed open changes the save
    /// name.
    /// </summary>
    FileStream lockFile;
    /// <summary>
    /// Photon IDs of players joining a started game. WaitWhileAllPlayersWillBeReady keeps waiting
    /// while the list is non-empty, and a disconnect removes the ID.
    /// </summary>
    List<int> reconnectingPlayers = new List<int>();
    /// <summary>
    /// Guard for OnConnectActions: each user or invite entry point sets it and the first connect
    /// callback clears it, so OnConnectedToMaster and OnJoinedLobby do not both join or create
    /// rooms.
    /// </summary>
    bool fromCoopMenu;
    bool sessionInitialized;
    bool privateGame;
    /// <summary>
    /// Set only by ContinueGame; the next OnConnectActions then opens the list of continuable games
    /// instead of joining a room.
    /// </summary>
    bool continueGameClicked;
    bool isContinueRegimeSelected;
    /// <summary>
    /// Backing field for WaitingForJoin. JoinCountdown and CancelFindRandomRoom write it directly,
    /// which bypasses the setter's coroutine handling.
    /// </summary>
    bool waitingForJoin;
    /// <summary>
    /// Seconds left in the random-join countdown, counted down from maxJoinTime.
    /// </summary>
    int restTimeForJoin;
    SceneCharactersSelection sceneSelection;
    MainMenuScene mainMenuScene;
    /// <summary>
    /// True while a rejoining client waits for a "Save" room property; HandleGameReconnect consumes
    /// it once.
    /// </summary>
    bool WaitForGameSave;
    /// <summary>
    /// Non-null while WaitWhileAllPlayersWillBeReady runs; OnPhotonPlayerConnected ignores new
    /// joiners during that time.
    /// </summary>
    Coroutine ReconnectionCoroutine;

    /// <summary>
    /// Room name to rejoin, persisted in PlayerPrefs so it survives restarts; a non-empty value is
    /// what CanContinueGame reports.
    /// </summary>
    private string roomToJoinOnStart
    {
        get
        {
            // An empty cache falls back to the stored value; when that is empty too, the read
            // repeats on every access.
            if (string.IsNullOrEmpty(_roomToJointOnStart))
            {
                _roomToJointOnStart = PlayerPrefs.GetString(roomToJoinOnStartConfigName, string.Empty);
            }

            return _roomToJointOnStart;
        }
        set
        {
            _roomToJointOnStart = value;
            // Every assignment, the empty string included, is written and saved at once, so
            // clearing the property also removes the stored continue target.
            PlayerPrefs.SetString(roomToJoinOnStartConfigName, _roomToJointOnStart);
            PlayerPrefs.Save();
        }
    }
    #endregion

    #region Public memebers
    public bool CanContinueGame { get { return !string.IsNullOrEmpty(roomToJoinOnStart); } }

    [Header("Localization Keys")]
    public string keyDescOnPhotonJoinRoomFailed = "Coop_ConnectionError_General";
    public string keyYesOnPhotonJoinRoomFailed = "steam_failed_msg_ok";
    public string keyRetryConnectOnPhotonJoinRoomFailed = "Coop_ConnectionError_Retry_Connect_btn";
    public string keyDescOnPhotonFailedToConnect = "Coop_ConnectionError_General";
    public string keyYesOnPhotonFailedToConnect = "steam_failed_msg_ok";

    /// <summary>
    /// maxJoinTime is the length of the random-join countdown in seconds; with 1, JoinCountdown
    /// waits one second before needToCreateRoom is set.
    /// </summary>
    [Header("Settings")]
    public int maxJoinTime = 1;
    public int minPlayersToStart = 2;
    /// <summary>
    /// Number of slots written to the room and scanned by the slot lookups; CreateRoom(string) sets
    /// the room's Photon player limit to 3 on its own.
    /// </summary>
    public int maxPlayers = 3;
    public bool isPrivateGame { get { return privateGame; } }
    public bool IsContinueRegimeSelected { get { return isContinueRegimeSelected; } set { isContinueRegimeSelected = value; } }
    public bool WaitingForJoin
    {
        get
        {
            return waitingForJoin;
        }
        private set
        {
            // Turning the flag on starts JoinCountdown. Turning it off calls StopAllCoroutines,
            // which halts every coroutine on this behaviour, including a running timeout check or
            // reconnection wait, not only the countdown.
            if (value && !waitingForJoin)
            {
                StartCoroutine(JoinCountdown());
            }
            else
            if (!value && waitingForJoin)
            {
                StopAllCoroutines();
            }

            waitingForJoin = value;
        }
    }
    public int RestTimeForJoin { get { return restTimeForJoin; } }
    /// <summary>
    /// True from joining a room whose game is already running until FinishGameLoading, which passes
    /// it to HeroNetworkController.FinishLoading.
    /// </summary>
    public bool HandlingReconection { get; private set; }
    /// <summary>
    /// Found lazily and cached. A destroyed Unity object compares equal to null, so the search runs
    /// again after a scene change; when no instance exists it logs a warning and returns null.
    /// </summary>
    SceneCharactersSelection SceneSelection
    {
        get
        {
            if (sceneSelection == null)
            {
                sceneSelection = FindObjectOfType<SceneCharactersSelection>();
                if (sceneSelection == null)
                {
                    Logger.w("Can't find {1} on scene: {0}", SceneManager.GetActiveScene().name, typeof(SceneCharactersSelection).ToString());
                }
            }
            return sceneSelection;
        }
    }
    /// <summary>
    /// Same lazy lookup, caching and warning as SceneSelection, for the main menu scene.
    /// </summary>
    MainMenuScene MainMenuScene
    {
        get
        {
            if (mainMenuScene == null)
            {
                mainMenuScene = FindObjectOfType<MainMenuScene>();
                if (mainMenuScene == null)
                {
                    Logger.w("Can't find {1} on scene: {0}", SceneManager.GetActiveScene().name, typeof(MainMenuScene).ToString());
                }
            }
            return mainMenuScene;
        }
    }
    #endregion
    /// <summary>
    /// True while any player in the room has not set "DFZS" to true; HandleSave and SendRoomSave
    /// set it for the local player.
    /// </summary>
    public bool IsWaitingForOthersDonwloadFinal
    {
        get
        {
            return PhotonNetwork.playerList.Any(p => !p.GetProperty<bool>("DFZS"));
        }
    }

    /// <summary>
    /// Going from the "world" scene to the main menu disconnects from Photon. The scene name is
    /// remembered so OnDisconnectActions can tell whether the game scene was the last one loaded.
    /// </summary>
    void OnLevelWasLoaded(int level)
    {
        var nextScene = SceneManager.GetActiveScene().name;
        if (previousScene == "world" && nextScene == "MainMenuScene")
        {
            LeavePhotonServer();
        }
        previousScene = nextScene;
    }

    /// <summary>
    /// Listens for Photon events only while the component is enabled; OnPhotonEvents handles only
    /// event code 3.
    /// </summary>
    void OnEnable()
    {
        PhotonNetwork.OnEventCall += OnPhotonEvents;
    }

    void OnDisable()
    {
        PhotonNetwork.OnEventCall -= OnPhotonEvents;
    }

    void Start()
    {
        // The connection outlives scene loads, so callbacks arriving during or after a load still
        // reach this object.
        DontDestroyOnLoad(gameObject);
        PhotonNetwork.autoJoinLobby = autoJoinLobby;
        // Scene changes are driven locally, for example HandleGameReconnect loading "world"
        // itself.
        PhotonNetwork.automaticallySyncScene = false;

        // A room found in the command line replaces the inspector value and forces a private game,
        // because such a start joins a known room.
        autoConnect = CheckCommandLineArguments();
        privateGame = autoConnect;

        // Steam events
        Callback_receiveInvite = Callback<GameRichPresenceJoinRequested_t>.Create(OnReceiveInvite);

        instance = this;

        Logger.i("Photon connection started: autoJoinLobby:{0}, autoConnect:{1}, roomToJoinOnStart: {2}", autoJoinLobby, autoConnect, roomToJoinOnStart);

        // On a logged exception, when the setting is on, the game is multiplayer and the room's
        // "GS" flag is set, this flags a disconnect error, locks clicks, freezes time, saves, and
        // loads the main menu. Coming from "world", that load makes OnLevelWasLoaded leave the
        // server.
        Application.logMessageReceived += (string condition, string stackTrace, LogType type) =>
        {
            if (R.game != null && B.gameSettings.networkSettings.disconectIfExceptionOccurs && R.game.IsMultiPlayer && type == LogType.Exception)
            {
                if (PhotonUtils.GetProperty<bool>(PhotonNetwork.room, "GS"))
                {
                    MainMenuScene.needToShowDisconnectError = true;
                    GamePanel.SceneInstance.LockedClick = true; // To lock click on DisconectButton
                    Time.timeScale = 0; // To stop all game logic and freeze current state for better error resolve
                    GameSessionControllersAggregator.Save(); // To save current state for better error resolve
                    SceneManager.LoadScene("MainMenuScene");
                }
            }
        };
    }

    void Update()
    {
        // Waits until the main menu is active so the connection panel exists before connecting.
        // The flag is cleared first, so this runs once.
        if (autoConnect && MainMenuScene.activeNow)
        {
            autoConnect = false; // only run once
            fromCoopMenu = true; // This is called only from coop menu
            ConnectToPhoton();
        }
    }

    /// <summary>
    /// Event 3 carries the total pause time raised by UpdateTimeInPause: a double serialized with
    /// ObjectToByteArray and read back through the type-restricting binder.
    /// </summary>
    void OnPhotonEvents(byte eventcode, object content, int senderid)
    {
        if (eventcode == 3)
        {
            if (R.game != null)
            {
                R.game.regime.UpdatePauseTime((double)ByteArrayToObject((byte[])content));
            }
        }
    }

    #region Steam events
    void OnReceiveInvite(GameRichPresenceJoinRequested_t info)
    {
        Logger.i("Friend SteamID: {0} ask you to connect with message {1}", info.m_steamIDFriend, info.m_rgchConnect);

        // The invite's connect string is split on spaces; for example "Room 1a2b continue" yields
        // the room "Room 1a2b" with continue mode on.
        string[] messageArgs = info.m_rgchConnect.Split(' ');
        if (CheckInviteMessage(messageArgs))
        {
            fromCoopMenu = true; // Needed for GameOverClick confirmation when MainMenuScene is otherScene
            privateGame = true;  // Can't join random rooms from invites
            ConnectToPhoton();
        }
    }
    #endregion let friend join my game

    /// <summary>
    /// Lets the game be launched straight into a room; for example the arguments [exe, "Room",
    /// "abc"] store "Room abc" as the room to join.
    /// </summary>
    bool CheckCommandLineArguments()
    {
        string[] commandLineArgs = System.Environment.GetCommandLineArgs();
        return CheckInviteMessage(commandLineArgs);
    }

    /// <summary>
    /// Looks for the exact "Room" token and takes the element after it as the room id, so the token
    /// must not be the last element. Continue mode and the persisted room are set only when a room
    /// token is found; otherwise the method returns false without changing any state.
    /// </summary>
    bool CheckInviteMessage(string[] messageArgs)
    {
        var roomIndex = messageArgs.FindIndex(a => a == ROOM_PREFIX);
        bool continue_ = messageArgs.FindIndex(a => a == CONTINUE_COMMAND_ARGS) >= 0;
        if (roomIndex != -1)
        {
            isContinueRegimeSelected = continue_;
            // The pre-increment makes the second index point at the element after the token; for
            // example, a token at index 1 joins elements 1 and 2.
            roomToJoinOnStart = string.Format("{0} {1}", messageArgs[roomIndex], messageArgs[++roomIndex]);
            return true;
        }
        return false;
    }

    /// <summary>
    /// With autoJoinLobby on, this and OnJoinedLobby can both fire; OnConnectActions returns early
    /// for every call after the first.
    /// </summary>
    public override void OnConnectedToMaster()
    {
        Logger.i("Photon: connected to master server");
        OnConnectActions();
    }

    public override void OnJoinedLobby()
    {
        Logger.i("Photon: joined lobby");
        // Reaching the lobby while character selection is showing means this client has left its
        // room, so it disconnects and runs the disconnect actions, which press the selection
        // screen's back button.
        if (SceneSelection != null && sceneSelection.isActiveAndEnabled)
        {
            LeavePhotonServer();
            OnDisconnectActions();
        }
        else
        {
            OnConnectActions();
        }
    }

    public override void OnJoinedRoom()
    {
        Logger.i("Photon: joined room name:{0}", PhotonNetwork.room.Name);
        // Persisting the name here makes CanContinueGame true and lets JoinInvitedRoom rejoin this
        // room after a restart.
        roomToJoinOnStart = PhotonNetwork.room.Name;
        needToCreateRoom = false;
        WaitingForJoin = false;
        // Resets this player's per-game flags to false before anything reads them; the
        // reconnection code sets them true later while waiting.
        PhotonUtils.SetProperty(PhotonNetwork.player, "R", false);
        PhotonUtils.SetProperty(PhotonNetwork.player, "RTSG", false);
        PhotonUtils.SetProperty(PhotonNetwork.player, "CSCRD", false);
        PhotonUtils.SetProperty(PhotonNetwork.player, "CSYNC", false);
        PhotonUtils.SetProperty(PhotonNetwork.player, "CRFG", false);
        PhotonUtils.SetProperty(PhotonNetwork.player, "DFZS", false);
        HandlingReconection = false;
        // Only the master writes room properties there, but every client clears entities.
        InitRoomProperties();

        // "GS" is set by FinishGameLoading, so finding it here means this is a rejoin into a
        // running game: mark "R", wait for a save to arrive, and start the timeout check that
        // FinishGameLoading stops.
        if (PhotonUtils.GetProperty<bool>(PhotonNetwork.room, "GS"))
        {
            PhotonUtils.SetProperty(PhotonNetwork.player, "R", true);
            HandlingReconection = true;
            WaitForGameSave = true;
            StartCheckFailConnection();
        }
        else if (MainMenuScene != null)
        {
            MainMenuScene.StartGame(true);
        }
        var sdkID = PhotonUtils.GetProperty<string>(PhotonNetwork.player, "SMID");
        // The master's chat nick is the localized host label followed by its SDK id; other players
        // use the SDK id alone.
        var nick = PhotonNetwork.player.IsMasterClient ? LC.T("Coop_HostLabel") + sdkID : sdkID;
        PhotonChat.instance.Connect(nick);
    }

    /// <summary>
    /// Runs on every room property change but acts only on the first change containing "Save" while
    /// a rejoin is waiting. It claims this player's slot by writing its Photon ID, SDK id and "RDY"
    /// status, then reloads into the game.
    /// </summary>
    void HandleGameReconnect(ExitGames.Client.Photon.Hashtable propertiesThatChanged)
    {
        if (WaitForGameSave)
        {
            if (propertiesThatChanged.ContainsKey("Save"))
            {
                WaitForGameSave = false;
                var customProps = new ExitGames.Client.Photon.Hashtable();
                // Without a local session (an invite to a started game), the slot is found by this player's SDK id.
                int slotIndex = currentSession != null ? PhotonUtils.GetProperty<int>(PhotonNetwork.room, currentSession.myCharacter) : GetMySlot();
                if (slotIndex <= 0)
                {
                    Logger.e("HandleGameReconnect failed to find slotindex for character {0}", currentSession != null ? currentSession.myCharacter : GetMyCharacterName());
                }
                // Keys take the form "<prefix> <slot>"; slot 2, for example, gives "RPSPI 2",
                // "RPSI 2" and "RPSS 2", the same keys that InitRoomProperties and
                // OnPhotonPlayerDisconnected use.
                customProps.Add(string.Format("{0} {1}", "RPSPI", slotIndex), PhotonNetwork.player.ID);
                customProps.Add(string.Format("{0} {1}", "RPSI", slotIndex), PhotonUtils.GetProperty<string>(PhotonNetwork.player, "SMID"));
                customProps.Add(string.Format("{0} {1}", "RPSS", slotIndex), "RDY");

                PhotonNetwork.room.SetCustomProperties(customProps, null, false);

                // Uses UnityEngine.Object's boolean conversion on the lazily found menu; when no
                // menu exists, the game scene is loaded directly behind the loading screen.
                if (MainMenuScene)
                    MainMenuScene.ReconnectMultiplayer();
                else
                {
                    LoadingScreen.Show(); // Important! If not loading screen is not shown
                    SceneManager.LoadSceneAsync("world");
                }
            }
        }
    }

    /// <summary>
    /// Called when loading ends. The master reopens the room, sets "GS" so later joiners are
    /// handled as reconnects and, for a new game, asks every client through the server to record a
    /// session. Each client then finishes hero loading, clears its "R" flag and stops the rejoin
    /// timeout.
    /// </summary>
    public void FinishGameLoading()
    {
        if (PhotonNetwork.isMasterClient)
        {
            PhotonNetwork.room.IsOpen = true;
            PhotonUtils.SetProperty(PhotonNetwork.room, "GS", true);
            if (currentSession == null)
            { // If master create new session
                Logger.i("Request to Create sesstion at time: {0}", DateTime.Now.ToString());
                // NewSession parses the room's "TimeCreated", which RoomCloseStartSession writes,
                // so that call is expected to have happened before this RPC arrives.
                photonView.RPC("NewSession", PhotonTargets.AllViaServer);
            }
        }
        HeroNetworkController.FinishLoading(HandlingReconection);
        PhotonUtils.SetProperty(PhotonNetwork.player, "R", false);
        HandlingReconection = false;

        StopCheckFailConnection();
    }

    /// <summary>
    /// While a game runs, a newcomer counts as a reconnect. Once "GO" is set, the master kicks
    /// them. A local rejoin or an active reconnection wait makes this return. Otherwise every squad
    /// task is cancelled, queued network actions are cleared and disconnected characters' tasks are
    /// dropped before the method waits for uncancellable tasks to end.
    /// </summary>
    public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        if (PhotonUtils.GetProperty<bool>(PhotonNetwork.room, "GS"))
        {
            if (PhotonUtils.GetProperty<bool>(PhotonNetwork.room, "GO"))
            {
                if (PhotonNetwork.isMasterClient)
                {
                    PhotonNetwork.CloseConnection(newPlayer);
                }
                Logger.e("Game over not handing reconnections");
                return;
            }

            if (PhotonUtils.GetProperty<bool>(PhotonNetwork.player, "R"))
            {
                Logger.e("Player in recconectin process ignore wating other players");
                return;
            }

            if (ReconnectionCoroutine != null)
            {
                Logger.e("Reconnection in progress");
                return;
            }

            foreach (var c in R.game.env.squad.Characters)
            {
                if (!c.CancelTask(false))
                {
                    Logger.e("Failed to stop task {0} character {1}", c.ActiveTask != null ? c.ActiveTask.task.name : string.Empty, c.name);
                }

                if (c.Instance && c.Instance.NetCtrl)
                {
                    c.Instance.NetCtrl.ClearSchedulingActions();
                }
            }

            foreach (var c in R.game.env.squad.DisconectedCharacters)
            {
                if (c.ActiveTask != null)
                {
                    Logger.w("Disconected character {0} has task {1}", c.name, c.ActiveTask.task.name);
                    c.ActiveTask = null;
                }
            }

            // The completion lambda runs once WaitWhileCompleteNotCancelableTasks finishes, so at
            // that point no character should hold a task that cannot be cancelled.
            this.StartCoroutineWithCompletion(WaitWhileCompleteNotCancelableTasks(), () =>
            {
                bool hasCancelableTasks = R.game.env.squad.Characters.Any(c => c.ActiveTask != null && !c.ActiveTask.task.CanCancel);
                if (hasCancelableTasks)
                {
                    Logger.e("hasCancelableTasks imposible situation");
                }

                // && binds tighter than ||, so reload is (uncancellable tasks and their setting)
                // or the force setting or (final zone and its setting); for example, force off, in
                // the final zone with that setting on, gives true.
                var reload = hasCancelableTasks &&
                    B.gameSettings.networkSettings.reloadGameIfNotCacelableTaskWhenReconnect
                    || B.gameSettings.networkSettings.forceReloadWhenReconnect
                    || R.game.IsFinalZone && B.gameSettings.networkSettings.forceReloadWhenReconnectInFinalZone;

                if (reload)
                {
                    // A reload clears the readiness flags and, like a fresh rejoin, waits for the
                    // next "Save".
                    PhotonUtils.SetProperty(PhotonNetwork.player, "CRFG", false);
                    PhotonUtils.SetProperty(PhotonNetwork.player, "CSYNC", false);
                    PhotonUtils.SetProperty(PhotonNetwork.player, "CSCRD", false);
                    PhotonUtils.SetProperty(PhotonNetwork.player, "RTSG", false);
                    WaitForGameSave = true;
                }

                // Game time when the pause starts; the completion later adds the pause length to
                // the room total, so pausing at 120.0 and resuming at 127.5 adds 7.5 seconds.
                double currentTime = R.game.env.TimeSinceStartInSec;

                // Time stops and the state is saved on every client; only the master uploads the
                // save, which reaches the joiner as a "Save" property change.
                R.game.regime.StopTime();
                GameSessionControllersAggregator.Save();
                if (PhotonNetwork.isMasterClient)
                {
                    // The master resets the joiner's "RTSG" flag to false before uploading the
                    // save.
                    if (newPlayer.GetProperty<bool>("RTSG"))
                    {
                        newPlayer.SetProperty("RTSG", false);
                    }

                    SetRoomSaveFromFile(GameSessionControllersAggregator.GetFullSavePath(NetworkSessions.GetSaveForRoom(PhotonNetwork.room.Name)));
                }

                // No wait is started when the local player is the one joining or when the game
                // reloads.
                if (PhotonNetwork.player != newPlayer && !reload)
                {
                    reconnectingPlayers.Add(newPlayer.ID);
                    ReconnectionCoroutine = StartCoroutine(WaitWhileAllPlayersWillBeReady(() =>
                    {
                        reconnectingPlayers.Remove(newPlayer.ID);
                        UpdateTimeInPause(R.game.env.TimeSinceStartInSec - currentTime);
                        // ContinueTime is called until the scheduler reports that it is running,
                        // so every pending stop is undone.
                        while (R.game.scheduler.IsStopped())
                        {
                            R.game.regime.ContinueTime();
                        }
                    }, newPlayer, true));
                }
            });
        }
    }

    /// <summary>
    /// Polls once per frame until no squad character holds a task whose CanCancel is false; the
    /// wait flag only serves to leave the loop.
    /// </summary>
    IEnumerator WaitWhileCompleteNotCancelableTasks()
    {
        bool wait = true;
        while (wait)
        {
            var hasNotCancelableTasks = R.game.env.squad.Characters.Any(c => c.ActiveTask != null && !c.ActiveTask.task.CanCancel);
            if (!hasNotCancelableTasks)
            {
                wait = false;
                yield break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Only the master changes the total. It adds elapsed to the room's "TP", stores the result and
    /// raises event 3 reliably to all players, itself included, so OnPhotonEvents applies the same
    /// total everywhere; for example, "TP" 12.5 plus 3.0 sends 15.5.
    /// </summary>
    static public void UpdateTimeInPause(double elapsed)
    {
        if (!PhotonNetwork.isMasterClient)
        {
            return;
        }
        var time = PhotonUtils.GetProperty<double>(PhotonNetwork.room, "TP");
        time += elapsed;
        PhotonUtils.SetProperty(PhotonNetwork.room, "TP", time);
        PhotonNetwork.RaiseEvent(3, ObjectToByteArray(time), true, new RaiseEventOptions { Receivers = ReceiverGroup.All });
    }

    /// <summary>
    /// The master marks its own "DFZS" true, since it holds the save it uploads, then sends the
    /// room's save file.
    /// </summary>
    public void SendRoomSave()
    {
        if (PhotonNetwork.player.IsMasterClient)
        {
            PhotonUtils.SetProperty(PhotonNetwork.player, "DFZS", true);
            SetRoomSaveFromFile(GameSessionControllersAggregator.GetFullSavePath(NetworkSessions.GetSaveForRoom(PhotonNetwork.room.Name)));
        }
    }

    /// <summary>
    /// Shows the waiting indicator and, if the setting is on, pauses RPC handling on every
    /// character, then marks this player's four readiness flags true. It then waits frame by frame
    /// while the regime still waits for players and a joiner is pending. Afterwards it clears
    /// ReconnectionCoroutine, resumes RPCs, runs onCompleted and hides the indicator; these last
    /// steps are skipped when R.game is null.
    /// </summary>
    IEnumerator WaitWhileAllPlayersWillBeReady(Action onCompleted, PhotonPlayer connectingPlayer, bool reconnectingPlayer = false)
    {
        if (R.game != null)
        {
            GamePanel.SceneInstance.ShowWaitConnectingPlayer(connectingPlayer, true);
            if (B.gameSettings.networkSettings.pauseAllRPCWhenReconecting)
            {
                foreach (var team in R.game.env.squad.AllCharacters)
                {
                    if (team.Instance && team.Instance.NetCtrl)
                    {
                        team.Instance.NetCtrl.PauseAllRPC();
                    }
                }
            }
        }

        PhotonUtils.SetProperty(PhotonNetwork.player, "CRFG", true);
        PhotonUtils.SetProperty(PhotonNetwork.player, "CSYNC", true);
        PhotonUtils.SetProperty(PhotonNetwork.player, "CSCRD", true);
        PhotonUtils.SetProperty(PhotonNetwork.player, "RTSG", true);

        // Counts players whose "RTSG" is not yet true; three players with one still loading gives
        // 1. The count is only logged.
        int remainPlayers = PhotonNetwork.playerList.Count(p => !p.GetProperty<bool>("RTSG"));

        Logger.i("Remain players {0}", remainPlayers);

        // The loop also ends when reconnectingPlayers empties, which OnPhotonPlayerDisconnected
        // does when the joiner leaves again.
        while (R.game != null && R.game.regime.IsWatingOtherPlayersForStartGame && reconnectingPlayers.Count > 0)
        {
            if (PhotonNetwork.isMasterClient)
            {
                var reamin = PhotonNetwork.playerList.Count(p => !p.GetProperty<bool>("RTSG"));
                if (reamin != remainPlayers)
                {
                    remainPlayers = reamin;
                    Logger.i("Remain players {0}", remainPlayers);
                }
            }
            yield return null;
        }

        // Cleared before the completion runs, so OnPhotonPlayerConnected no longer ignores the
        // next joiner.
        ReconnectionCoroutine = null;

        if (R.game != null)
        {
            if (B.gameSettings.networkSettings.pauseAllRPCWhenReconecting)
            {
                foreach (var team in R.game.env.squad.AllCharacters)
                {
                    if (team.Instance && team.Instance.NetCtrl)
                    {
                        team.Instance.NetCtrl.PauseAllRPC(false);
                    }
                }
            }

            onCompleted();
            GamePanel.SceneInstance.ShowWaitConnectingPlayer(connectingPlayer, false);
        }
    }

    /// <summary>
    /// Removes the player from the pending reconnects on every client; the master of a started game
    /// then empties the slot that held the player's Photon ID.
    /// </summary>
    public override void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
        reconnectingPlayers.Remove(otherPlayer.ID);
        if (PhotonNetwork.isMasterClient && PhotonUtils.GetProperty<bool>(PhotonNetwork.room, "GS"))
        {
            int disconnectedSlotIndex = -1; // Find slot index by PhotonPlayer.ID
            // If several slots match, the last slot whose "RPSPI" equals the ID wins; no match
            // leaves -1, and the method returns without changes.
            for (int i = 0; i < B.gameSettings.unlockedCharactersCount; i++)
                if (otherPlayer.ID == PhotonUtils.GetProperty<int>(PhotonNetwork.room, string.Format("{0} {1}", "RPSPI", i.ToString())))
                    disconnectedSlotIndex = i;

            if (disconnectedSlotIndex == -1)
            {
                Logger.e("OnPhotonPlayerDisconnected failed to find slotIndex for disconnecte player");
                return;
            }

            var customProps = new ExitGames.Client.Photon.Hashtable();
            // Writes the same empty values InitRoomProperties uses: no Photon player, SDK id "0"
            // and status "EMT".
            customProps.Add(string.Format("{0} {1}", "RPSPI", disconnectedSlotIndex), -1);
            customProps.Add(string.Format("{0} {1}", "RPSI", disconnectedSlotIndex), "0");
            customProps.Add(string.Format("{0} {1}", "RPSS", disconnectedSlotIndex), "EMT");

            PhotonNetwork.room.SetCustomProperties(customProps, null, false);
        }

        // With the setting on, a drop in the final zone also ends the session for the remaining
        // players.
        if (B.gameSettings.networkSettings.disconnectAllifSomeoneDisconnected && R.game != null && R.game.IsFinalZone)
        {
            MainMenuScene.needToShowDisconnectError = true;
            LeavePhotonServer();
        }
    }

    /// <summary>
    /// Also reached after LeavePhotonServer, so every deliberate leave runs the disconnect actions
    /// too.
    /// </summary>
    public override void OnDisconnectedFromPhoton()
    {
        OnDisconnectActions();
        Logger.i("Photon: Disconnected from Photon");
    }

    public override void OnPhotonCreateRoomFailed(object[] codeAndMsg)
    {
        if (MainMenuScene != null)
        {
            MainMenuScene.WaitConnectionPanel(false, ConnectingOnPhotonStatus.connectingPrivateRoom);
        }
    }

    /// <summary>
    /// Hides the panel, shows an OK-only message built from the configured localization keys, and
    /// logs Photon's error code and message from the first two array elements.
    /// </summary>
    public override void OnPhotonJoinRoomFailed(object[] codeAndMsg)
    {
        if (MainMenuScene != null)
        {
            MainMenuScene.WaitConnectionPanel(false, ConnectingOnPhotonStatus.connectingPrivateRoom);
        }

        Canvas dialogCanvas = FindObjectOfType<Canvas>();
        YesNoMessageBox.Show(keyDescOnPhotonJoinRoomFailed, keyYesOnPhotonJoinRoomFailed, string.Empty,
            null, null, null, true, true);

        Logger.e("Can't join to room Cause:{0}/{1}", codeAndMsg[0].ToString(), codeAndMsg[1].ToString());
    }

    /// <summary>
    /// Clears both random-join flags through the fields rather than the WaitingForJoin setter, then
    /// disconnects.
    /// </summary>
    public void CancelFindRandomRoom()
    {
        waitingForJoin = false;
        needToCreateRoom = false;
        LeavePhotonServer();
        StopCoroutine(JoinCountdown());
    }

    /// <summary>
    /// After the countdown (needToCreateRoom set, waiting off), a failed random join creates a room
    /// with the current privateGame setting. While the countdown runs, it retries the join;
    /// otherwise it only hides the panel. With maxJoinTime 1, for example, joins are retried for
    /// about a second.
    /// </summary>
    public void OnPhotonRandomJoinFailed()
    {
        if (!waitingForJoin && needToCreateRoom)
        {
            CreateRoom();
            return;
        }
        else if (waitingForJoin)
        {
            JoinRandomRoom();
            return;
        }
        MainMenuScene.WaitConnectionPanel(false, ConnectingOnPhotonStatus.connectingPrivateRoom);
    }

    /// <summary>
    /// Same panel and message handling as a failed room join, with the disconnect cause logged.
    /// </summary>
    public override void OnFailedToConnectToPhoton(DisconnectCause cause)
    {
        if (MainMenuScene != null)
        {
            MainMenuScene.WaitConnectionPanel(false, ConnectingOnPhotonStatus.connectingPrivateRoom);
        }

        Canvas dialogCanvas = FindObjectOfType<Canvas>();
        YesNoMessageBox.Show(keyDescOnPhotonFailedToConnect, keyYesOnPhotonFailedToConnect, string.Empty,
            null, null, null, true, true);

        Logger.e("Photon: Failed to connect to Photon. Cause: {0}", cause.ToString());
    }

    /// <summary>
    /// Any change of master ends the session: the menu is flagged to show the error, then the
    /// client disconnects.
    /// </summary>
    public override void OnMasterClientSwitched(PhotonPlayer newMasterClient)
    {
        Logger.i("Master client switched. New master: {0}", newMasterClient.ID);
        MainMenuScene.needToShowMasterSwitchError = true;
        LeavePhotonServer();
    }

    /// <summary>
    /// Order matters: the seed is applied before HandleGameReconnect may load the world from the
    /// same change, and HandleSave then sees the same "Save".
    /// </summary>
    public override void OnPhotonCustomRoomPropertiesChanged(ExitGames.Client.Photon.Hashtable propertiesThatChanged)
    {
        LoadSeed(propertiesThatChanged);
        HandleGameReconnect(propertiesThatChanged);
        HandleSave(propertiesThatChanged);
    }

    /// <summary>
    /// When a "Save" arrives during a game and local game time is past the "LST" time sent with it,
    /// this player marks "DFZS" true. "LST" is read from the room and deserialized as a double
    /// through ByteArrayToObject.
    /// </summary>
    void HandleSave(ExitGames.Client.Photon.Hashtable propertiesThatChanged)
    {
        if (R.game == null || R.game.env == null)
        {
            // Only good game could have save data
            return;
        }
        object value;
        if (propertiesThatChanged.TryGetValue("Save", out value))
        {
            if (R.game.env.TimeSinceStartInSec > (double)ByteArrayToObject(
                PhotonUtils.GetProperty<byte[]>(PhotonNetwork.room, "LST")))
            {
                PhotonUtils.SetProperty(PhotonNetwork.player, "DFZS", true);
            }
        }
    }

    /// <summary>
    /// Runs once. File.Open with only a mode opens the lock file for exclusive read-write, so when
    /// another process already holds it, the open fails and this process switches to an alternate
    /// save file name and a nickname prefix ending in "1". Session storage is then initialised with
    /// that prefix.
    /// </summary>
    void InitSessions()
    {
        if (sessionInitialized)
        {
            return;
        }
        string prefix = SDK.Instance.NickName();
        try
        {
            lockFile = File.Open(Path.Combine(Paths.privateDataPath, "lockFile.txt"), FileMode.OpenOrCreate);
        }
        catch (Exception)
        {
            GameSessionControllersAggregator.saveFileName = "save_2_0.json";
            prefix += "1";
        }

        NetworkSessions.Instance.Init(prefix);
        sessionInitialized = true;
    }

    /// <summary>
    /// "SD" travels as a decimal string and is parsed back to uint, for example "1073741823";
    /// uint.Parse throws on a non-numeric value. "RSD" set to 1 marks a rolled seed.
    /// </summary>
    void LoadSeed(ExitGames.Client.Photon.Hashtable propertiesThatChanged)
    {
        object value;
        if (propertiesThatChanged.TryGetValue("SD", out value))
        {
            R.Seed = uint.Parse((string)value);
            Logger.i("Coop Seed loaded {0}", value);
        }
        object value1;
        if (propertiesThatChanged.TryGetValue("RSD", out value1))
        {
            isSeedRandom = (int)value1 == 1;
        }
    }

    /// <summary>
    /// Master only. A fresh game gets the seed mode, the seed, every character unassigned (-1) and
    /// maxPlayers empty slots. A continued session copies character and slot owners from the
    /// session, publishes the save's "timeSinceStart" as "TSS" and uploads the save. All properties
    /// go out in one SetCustomProperties call.
    /// </summary>
    public void InitRoomProperties()
    {
        if (PhotonNetwork.player.IsMasterClient)
        {
            var customProps = new ExitGames.Client.Photon.Hashtable();
            if (currentSession == null)
            {
                var uniqueSeed = B.ABC.Seed; // For multiplier not forced seeds
                // Inform other players about seed mode
                customProps.Add("RSD", uniqueSeed == 0 ? 1 : 0);
                if (uniqueSeed == 0)
                {
                    // With a UnityRandom.value of 0.5, the seed is 0.5 × 2147483647 truncated to
                    // 1073741823.
                    uniqueSeed = (uint)(UnityRandom.value * Int32.MaxValue); // If seed is 0 we generate it before choose base
                }
                Logger.i("Multiplier seed generated before selecting base: {0}", uniqueSeed);
                customProps.Add("SD", uniqueSeed.ToString());

                // Set character -> slot pair to null
                foreach (var characterDescription in B.ABC.characters.AllCharacters)
                {
                    customProps.Add(characterDescription.name, -1);
                }

                // Set slots to empty
                for (int i = 0; i < maxPlayers; i++)
                {
                    customProps.Add(string.Format("{0} {1}", "RPSI", i.ToString()), "0");
                    customProps.Add(string.Format("{0} {1}", "RPSPI", i.ToString()), -1);
                    // Private games start each slot with status "CBI", random games with "EMT".
                    customProps.Add(string.Format("{0} {1}", "RPSS", i.ToString()), privateGame ? "CBI" : "EMT");
                }
            }
            else
            {
                foreach (var characterDescription in B.ABC.characters.AllCharacters)
                {
                    customProps.Add(characterDescription.name, currentSession.characterOwner[characterDescription.name]);
                }
                // Set slots owners
                for (int i = 0; i < maxPlayers; i++)
                {
                    customProps.Add(string.Format("{0} {1}", "RPSI", i.ToString()), currentSession.slotOwner[i]);
                    // Owners come from the session, but no Photon player is bound yet and every
                    // status starts as "EMT"; rejoining players fill in their slot.
                    customProps.Add(string.Format("{0} {1}", "RPSPI", i.ToString()), -1);
                    customProps.Add(string.Format("{0} {1}", "RPSS", i.ToString()), "EMT");
                }

                var fileName = GameSessionControllersAggregator.GetFullSavePath(currentSession.gameSave);
                string output = File.ReadAllText(fileName);
                fsData data = fsJsonParser.Parse(output);
                // The save's "timeSinceStart" number is published to the room as "TSS".
                double timeInPause = data.AsDictionary["timeSinceStart"].AsDouble;
                customProps.Add("TSS", timeInPause);

                SetRoomSaveFromFile(fileName);
            }

            PhotonNetwork.room.SetCustomProperties(customProps, null, false);
        }

        entities = null;

        Logger.i("Room properties initialized");
    }

    /// <summary>
    /// Returns null when no character maps to this player's slot.
    /// </summary>
    public string GetMyCharacterName()
    {
        var desc = GetMyCharacter();
        if (desc == null)
        {
            return null;
        }

        return desc.name;
    }

    /// <summary>
    /// Finds this player's slot by SDK id, then returns the first character whose room property
    /// equals that slot index.
    /// </summary>
    public CharacterDescription GetMyCharacter()
    {
        var index = GetMySlot();
        foreach (var characterDescription in B.ABC.characters.AllCharacters)
        {
            if (PhotonUtils.GetProperty<int>(PhotonNetwork.room, characterDescription.name) == index)
            {

                return characterDescription;
            }
        }

        return null;
    }

    /// <summary>
    /// Linear search over all characters in their configured order, returning the first whose room
    /// property equals slotIndex, or null.
    /// </summary>
    public CharacterDescription GetChosenCharacter(int slotIndex)
    {
        foreach (var characterDescription in B.ABC.characters.AllCharacters)
        {
            if (PhotonUtils.GetProperty<int>(PhotonNetwork.room, characterDescription.name) == slotIndex)
            {
                return characterDescription;
            }
        }

        return null;
    }

    /// <summary>
    /// Get character using passed sdkID
    /// </summary>
    /// <param name="sdkID">SDKID, which possible have character selected</param>
    /// <returns></returns>
    public CharacterDescription GetChosenCharacter(string sdkID)
    {
        int slotIndex = GetSlot(sdkID);
        return GetChosenCharacter(slotIndex);
    }

    /// <summary>
    /// Scans "RPSI 0" through "RPSI {maxPlayers-1}" for the id and returns the first matching index
    /// or -1; an id stored under "RPSI 1", for example, gives 1.
    /// </summary>
    public int GetSlot(string sdkID)
    {
        int index = -1;
        for (int i = 0; i < maxPlayers; i++)
        {
            if (PhotonUtils.GetProperty<string>(PhotonNetwork.room, string.Format("{0} {1}", "RPSI", i.ToString())) == sdkID)
            {
                index = i;
                break;
            }
        }
        return index;
    }

    /// <summary>
    /// Relies on the "SMID" that MapSDKPhoton sets.
    /// </summary>
    public int GetMySlot()
    {
        return GetSlot(PhotonNetwork.player.GetProperty<string>("SMID"));
    }

    /// <summary>
    /// For each slot, returns the stored SDK id if a player with that "SMID" is currently in the
    /// room, otherwise "0"; a slot whose owner has left therefore reads "0".
    /// </summary>
    public string[] GetSlowOwners(ExitGames.Client.Photon.Hashtable roomProperties)
    {
        string[] slots = new string[maxPlayers];
        for (int i = 0; i < maxPlayers; i++)
        {
            slots[i] = "0";
            string possibleOwner = PhotonNetwork.room.GetProperty<string>(string.Format("{0} {1}", "RPSI", i.ToString()));
            var owner = PhotonNetwork.playerList.Find(x => x.GetProperty<string>(string.Format("SMID")) == possibleOwner);
            if (owner != null)
            {
                slots[i] = possibleOwner;
            }
        }
        return slots;
    }

    /// <summary>
    /// Returns nicknames per slot, with "[unknown]" for empty slots or owners not in the room.
    /// </summary>
    public string[] GetSlotOnwerNicks()
    {
        string[] slots = new string[maxPlayers];
        for (int i = 0; i < maxPlayers; i++)
        {
            slots[i] = "[unknown]";
            string slotOwner = PhotonNetwork.room.GetProperty<string>(string.Format("{0} {1}", "RPSI", i.ToString()));
            if (slotOwner != "0")
            {
                var owner = PhotonNetwork.playerList.Find(x => x.GetProperty<string>(string.Format("SMID")) == slotOwner);
                if (owner != null)
                {
                    slots[i] = owner.NickName;
                }
            }
        }
        return slots;
    }

    /// <summary>
    /// Every character name must be a key in roomProperties holding an int; a missing key makes the
    /// unboxing cast fail.
    /// </summary>
    public Dictionary<string, int> GetCharacterOwner(ExitGames.Client.Photon.Hashtable roomProperties)
    {
        Dictionary<string, int> characterOwner = new Dictionary<string, int>();
        foreach (CharacterDescription baseCharacterDescription in B.ABC.characters.AllCharacters)
        {
            characterOwner.Add(baseCharacterDescription.name, (int)roomProperties[baseCharacterDescription.name]);
        }
        return characterOwner;
    }

    /// <summary>
    /// Looks the player up by "SMID" and returns "Unknown", with an error log, when no player
    /// matches.
    /// </summary>
    public string GetNickName(string sdkID)
    {
        var owner = PhotonNetwork.playerList.Find(x => x.GetProperty<string>("SMID") == sdkID);
        if (owner == null)
        {
            Logger.e("Player not found by sdkID {0}", sdkID);
            return "Unknown";
        }
        return owner.NickName;
    }

    /// <summary>
    /// Creates a new room.
    /// </summary>
    public void CreateRoom()
    {
        // A fresh GUID keeps room names unique; the resulting name is "Room " followed by the
        // GUID.
        string guid = Guid.NewGuid().ToString();
        CreateRoom(guid);
    }

    public void CreateRoom(string roomName)
    {
        string guidRoomName = string.Format("{0} {1}", ROOM_PREFIX, roomName);
        RoomOptions roomOptions = new RoomOptions()
        {
            IsVisible = true,
            MaxPlayers = 3,
        };
        // "RRR" is 1 only for random games and is listed for the lobby so random-join filters can
        // see it; RoomCloseStartSession later sets it to 0.
        ExitGames.Client.Photon.Hashtable gameProperties = new ExitGames.Client.Photon.Hashtable
        {
            { "RRR",  privateGame ? 0 : 1}
        };
        roomOptions.CustomRoomPropertiesForLobby = new string[] { "RRR" };
        roomOptions.CustomRoomProperties = gameProperties;

        PhotonNetwork.CreateRoom(guidRoomName, roomOptions, null);
        Logger.i("Photon: Send request to create Room: {0}, Private game: {1}", guidRoomName, privateGame);
        // A newly created room never continues a saved session.
        currentSession = null;
    }

    /// <summary>
    /// Joins the persisted room whenever a name is stored, even without a matching saved session;
    /// in that case the room is handled as a fresh game. Returns whether a join was requested.
    /// </summary>
    bool JoinInvitedRoom()
    {
        if (!String.IsNullOrEmpty(roomToJoinOnStart))
        {
            Logger.i("Photon: Send Request to join invited room {0}", roomToJoinOnStart);
            currentSession = NetworkSessions.Instance.FindSession(roomToJoinOnStart);
            if (currentSession == null)
            {
                Logger.e("Can't find session by name {0}", roomToJoinOnStart);
            }
            PhotonNetwork.JoinRoom(roomToJoinOnStart);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Recreates a saved session's room under its stored name, with maxPlayers as the limit.
    /// </summary>
    public void CreateRoom(NetworkSessions.Session session)
    {
        currentSession = session;
        var options = new RoomOptions()
        {
            IsVisible = true,
            MaxPlayers = (byte)maxPlayers,
        };
        PhotonNetwork.CreateRoom(session.room, options, null);
    }

    /// <summary>
    /// Setting WaitingForJoin starts the countdown only on the first call; later retries from
    /// OnPhotonRandomJoinFailed leave it running.
    /// </summary>
    public void JoinRandomRoom()
    {
        WaitingForJoin = true;
        currentSession = null;
        // Only rooms made for a random game (not private or continued ones) take a random player.
        PhotonNetwork.JoinRandomRoom(new ExitGames.Client.Photon.Hashtable { { RoomProperties.RANDOM_ROOM_READY, 1 } }, 0);
    }

    /// <summary>
    /// Clearing roomToJoinOnStart, in PlayerPrefs too, makes OnConnectActions skip the stored-room
    /// path.
    /// </summary>
    public void JoinOrCreateRandomGame()
    {
        privateGame = false;
        isContinueRegimeSelected = false; // Not supporting continue with random
        continueGameClicked = false;
        fromCoopMenu = true; // Needed for GameOverClick confirmation when MainMenuScene is otherScene
        roomToJoinOnStart = string.Empty;
        ConnectToPhoton();
    }

    public void CreatePrivateGame()
    {
        privateGame = true;
        isContinueRegimeSelected = false;
        continueGameClicked = false;
        fromCoopMenu = true; // Needed for GameOverClick confirmation when MainMenuScene is otherScene
        roomToJoinOnStart = string.Empty;
        ConnectToPhoton();
    }
    /// <summary>
    /// Keeps the stored room; continueGameClicked routes the connect actions to the continue list.
    /// </summary>
    public void ContinueGame()
    {
        privateGame = true;
        isContinueRegimeSelected = continueGameClicked = true;
        fromCoopMenu = true; // Needed for GameOverClick confirmation when MainMenuScene is otherScene
        ConnectToPhoton();
    }

    public void CoopClicked()
    {
        InitSessions();
    }

    /// <summary>
    /// Acts only after an entry point has set fromCoopMenu, and only once per entry. It publishes
    /// the SDK identity and prepares sessions, then either opens the continue list, rejoins the
    /// stored room, creates a private room or starts random joining, in that order of priority.
    /// </summary>
    private void OnConnectActions()
    {
        if (!fromCoopMenu)
        {
            return; // Not our business
        }

        fromCoopMenu = false; // We should exeute this only once

        // "SMID" has to be set before any room is joined, since slot lookups and OnJoinedRoom read
        // it.
        MapSDKPhoton();
        InitSessions();

        if (continueGameClicked)
        {
            continueGameClicked = false;
            if (MainMenuScene != null)
            {
                MainMenuScene.WaitConnectionPanel(false, ConnectingOnPhotonStatus.connectingPrivateRoom);
                MainMenuScene.ContinueCoopGameList(true);
            }
            return;
        }

        // At first try to recreate/join existing  room
        if (!JoinInvitedRoom())
        {
            if (privateGame)
            {
                CreateRoom();
            }
            else
            {
                JoinRandomRoom();
            }
        }
    }

    /// <summary>
    /// Resets the menu state, stops the rejoin timeout, closes the waiting panel and continue list,
    /// backs out of character selection, and returns to the main menu when "world" was the last
    /// scene loaded.
    /// </summary>
    private void OnDisconnectActions()
    {
        autoConnect = false; // Trick to connect after exit from scene when connected to photon, but not into room. postcondition - start game was not selected
        MainMenuScene.MultiplayerSelected = false;
        StopCheckFailConnection();
        if (MainMenuScene != null)
        {
            MainMenuScene.WaitConnectionPanel(false, ConnectingOnPhotonStatus.connectingPrivateRoom);
            MainMenuScene.ContinueCoopGameList(false);
        }
        if (SceneSelection != null)
        {
            sceneSelection.BackButtonClick();
        }
        if (previousScene == "world")
        {
            SceneManager.LoadScene("MainMenuScene");
        }
    }

    public void SetZoneInCurrentSession(int ZoneIndex)
    {
        NetworkSessions.Instance.ChangeCurrentZoneIndex(currentSession, ZoneIndex);
    }

    public void RemoveCurrentSession()
    {
        NetworkSessions.Instance.RemoveSession(currentSession);
    }

    /// <summary>
    /// The panel shows the private status for private or continue starts. When already connected,
    /// the connect actions run at once, since no new connect callback would follow.
    /// </summary>
    private void ConnectToPhoton()
    {
        if (MainMenuScene != null)
        {
            ConnectingOnPhotonStatus cnpm = (continueGameClicked || privateGame) ?
                                            ConnectingOnPhotonStatus.connectingPrivateRoom :
                                            ConnectingOnPhotonStatus.connectingRandomRoom;
            MainMenuScene.WaitConnectionPanel(true, cnpm);
        }
        if (PhotonNetwork.connected) // Reconnect after failed connection
        {
            OnConnectActions();
            return;
        }
        Logger.i("Request to connect to Photon. Game Version:{0}", B.WG.Editor.versionCoop);
        PhotonNetwork.ConnectUsingSettings(B.WG.Editor.versionCoop);
    }

    /// <summary>
    /// Clearing WaitingForJoin through its setter stops the countdown before a named join.
    /// </summary>
    public void JoinRoom(string roomName)
    {
        WaitingForJoin = false;
        PhotonNetwork.JoinRoom(roomName);
    }

    public void JoinRoom(NetworkSessions.Session session)
    {
        currentSession = session;
        JoinRoom(session.room);
    }

    /// <summary>
    /// currentSession is cleared now; the disconnect callback later runs OnDisconnectActions.
    /// </summary>
    public void LeavePhotonServer()
    {
        Logger.i("Request to disconnect from Photon");
        PhotonNetwork.Disconnect();
        currentSession = null;
    }

    /// <summary>
    /// Setting each key to null removes it from the player in Photon, after which the SDK identity
    /// is set again.
    /// </summary>
    private void ClearPlayerCustomProperties()
    {
        ExitGames.Client.Photon.Hashtable playerProperties = new ExitGames.Client.Photon.Hashtable();
        foreach (object key in PhotonNetwork.player.CustomProperties.Keys)
        {
            playerProperties.Add(key, null);
        }
        PhotonNetwork.player.SetCustomProperties(playerProperties, null, false);
        MapSDKPhoton();
    }

    private void MapSDKPhoton()
    {
        PhotonNetwork.player.NickName = SDK.Instance.NickName();
        PhotonUtils.SetProperty(PhotonNetwork.player, "SMID", SDK.Instance.ID());
        Logger.i("Initialized player SDK ID: {0}, Nickname: {1}", SDK.Instance.ID(), PhotonNetwork.player.NickName);
    }

    /// <summary>
    /// Master only. Closes the room to new players, takes it out of random matching with "RRR" 0,
    /// and stores the close time in invariant culture for NewSession to parse, along with Photon
    /// time and the player count.
    /// </summary>
    public void RoomCloseStartSession()
    {
        if (!PhotonNetwork.isMasterClient)
            return;

        var timeCreated = DateTime.Now.ToString(CultureInfo.InvariantCulture);
        Logger.i("Room was closed at: {0}", timeCreated);

        PhotonNetwork.room.IsOpen = false;
        ExitGames.Client.Photon.Hashtable roomSetTOneGames = new ExitGames.Client.Photon.Hashtable()
        {
                {"RRR", 0},
                {"TimeCreated", timeCreated},
                {"ST", PhotonNetwork.time}, // sync time
                {"PC", PhotonNetwork.playerList.Length} // player count
        };
        PhotonNetwork.room.SetCustomProperties(roomSetTOneGames, null, false);
    }

    /// <summary>
    /// Runs on each client: it records a session for this room with the local character, the master
    /// flag, the parsed close time and the current room properties; a missing character name is
    /// only logged.
    /// </summary>
    [PunRPC]
    void NewSession()
    {
        string characterName = GetMyCharacterName();
        if (string.IsNullOrEmpty(characterName))
        {
            Logger.e("NewSession failed to set charcter name for player");
        }
        currentSession = NetworkSessions.Instance.NewSession(PhotonNetwork.room.Name, characterName,
            1, PhotonNetwork.isMasterClient, DateTime.Parse((string)PhotonNetwork.room.CustomProperties["TimeCreated"], CultureInfo.InvariantCulture), PhotonNetwork.room.CustomProperties);
    }

    /// <summary>
    /// Lowers restTimeForJoin once a second from maxJoinTime; at zero it clears waitingForJoin
    /// without the setter and sets needToCreateRoom, so the next failed random join creates a room.
    /// maxJoinTime 3, for example, counts 3, 2, 1, 0 over three seconds.
    /// </summary>
    IEnumerator JoinCountdown()
    {
        restTimeForJoin = maxJoinTime;
        while (restTimeForJoin > 0)
        {
            yield return new WaitForSeconds(1f);
            restTimeForJoin--;
        }
        waitingForJoin = false;
        needToCreateRoom = true;
    }

    /// <summary>
    /// Polls once per frame until the elapsed Photon time reaches waitReconnectingPlayerTime.
    /// </summary>
    IEnumerator CheckFailedReconnection()
    {
        // Setup timer for failed connection
        startCheckFailConnection = PhotonNetwork.time;                                           // Photon network time is not skiping on pause or minimize
        Logger.i("Start Timer CheckFailedReconnection at: {0}", startCheckFailConnection.ToString());
        elapsedCheckFailedConnection = startCheckFailConnection;
        while (elapsedCheckFailedConnection - startCheckFailConnection < B.gameSettings.networkSettings.waitReconnectingPlayerTime)
        { // Timeout long waiting disconnect player yoou and we are waiting after him loaded the game exceded
            yield return null;
            elapsedCheckFailedConnection = PhotonNetwork.time;
            // A reading below the start is treated as wraparound and UInt32.MaxValue / 1000.0,
            // about 4294967.3 seconds, is added; a start of 4294960.0 and a reading of 3.0, for
            // example, give about 4294970.3, a delta near 10.3.
            if (elapsedCheckFailedConnection < startCheckFailConnection)
            {
                elapsedCheckFailedConnection += UInt32.MaxValue / 1000.0;
            }
        }
        // Reached only on timeout, because StopCheckFailConnection stops the coroutine otherwise:
        // the session is recorded as failed and the client leaves.
        Logger.e("Waiting Recconection Timeout Exceed. Should disconnect. Elapsed Time: {0}. StartTime: {1}. Delta: {2}",
                                    elapsedCheckFailedConnection.ToString(), startCheckFailConnection.ToString(), (elapsedCheckFailedConnection - startCheckFailConnection).ToString());
        MainMenuScene.needToShowTimeoutExceed = true;
        NetworkSessions.Instance.AddFailedConnection(currentSession);
        elapsedCheckFailedConnection = startCheckFailConnection = 0;
        LeavePhotonServer();
        checkReconnectionRoutine = null;
    }

    /// <summary>
    /// Governed by the checkFailedConnections setting; when it is off, neither start nor stop does
    /// anything.
    /// </summary>
    public void StartCheckFailConnection()
    {
        if (!B.gameSettings.networkSettings.checkFailedConnections)
        {
            return;
        }

        checkReconnectionRoutine = StartCoroutine(CheckFailedReconnection());
    }

    public void StopCheckFailConnection()
    {
        if (!B.gameSettings.networkSettings.checkFailedConnections)
        {
            return;
        }

        if (checkReconnectionRoutine == null)
        {
            Logger.w("Try to stop StopCheckFailConnection, but coroutine was not initialized");
            return;
        }
        Logger.i("StopCheckFailConnection Invoked. Elapsed Time: {0}. StartTime: {1}. Delta: {2}",
                                elapsedCheckFailedConnection.ToString(), startCheckFailConnection.ToString(), (elapsedCheckFailedConnection - startCheckFailConnection).ToString());
        elapsedCheckFailedConnection = startCheckFailConnection = 0;
        StopCoroutine(checkReconnectionRoutine);
        checkReconnectionRoutine = null;
    }

    /// <summary>
    /// Orders players by ascending Photon ID, in the shape of a Comparison for sorting player
    /// arrays.
    /// </summary>
    public static int CompareByID(PhotonPlayer a, PhotonPlayer b)
    {
        return (a.ID).CompareTo(b.ID);
    }

    /// <summary>
    /// Reads the whole file, zips it and sends it as "Save". During a game it adds "LST" with the
    /// current game time so receivers' HandleSave can compare against it. Compression and upload
    /// times are logged; a missing file throws from File.ReadAllText.
    /// </summary>
    public void SetRoomSaveFromFile(string filename)
    {
        string data = File.ReadAllText(filename);
        float beforeTime = Time.realtimeSinceStartup;
        var compressed = StringUtils.Zip(data);
        var roomProp = new ExitGames.Client.Photon.Hashtable
        {
            {"Save", compressed},
        };
        if (R.game != null && R.game.env != null)
        {
            roomProp.Add("LST", ObjectToByteArray(R.game.env.TimeSinceStartInSec));
        }
        Logger.i("Compress took {0} size {1}", Time.realtimeSinceStartup - beforeTime, compressed.Length);
        beforeTime = Time.realtimeSinceStartup;
        PhotonNetwork.room.SetCustomProperties(roomProp, null, false);
        Logger.i("Upload took {0}", Time.realtimeSinceStartup - beforeTime);
    }

    /// <summary>
    /// Reverses SetRoomSaveFromFile and expects "Save" to be present in the room.
    /// </summary>
    public static string GetSaveData()
    {
        byte[] compressedData = (byte[])PhotonNetwork.room.CustomProperties["Save"];
        Logger.i("GetSaveData compressed size {0}", compressedData.Length);
        return StringUtils.Unzip(compressedData);
    }

    /// <summary>
    /// Returns null for null; otherwise the BinaryFormatter byte image of the object.
    /// </summary>
    public static byte[] ObjectToByteArray(object obj)
    {
        if (obj == null)
            return null;
        BinaryFormatter bf = new BinaryFormatter();
        MemoryStream ms = new MemoryStream();
        bf.Serialize(ms, obj);
        return ms.ToArray();
    }

    /// <summary>
    /// Copies the bytes into a stream, rewinds it and deserializes through PrimitiveTypesBinder;
    /// any type in the payload that the binder refuses makes Deserialize throw
    /// SerializationException.
    /// </summary>
    public static object ByteArrayToObject(byte[] arrBytes)
    {
        MemoryStream memStream = new MemoryStream();
        BinaryFormatter binForm = new BinaryFormatter();
        binForm.Binder = new PrimitiveTypesBinder();
        memStream.Write(arrBytes, 0, arrBytes.Length);
        memStream.Seek(0, SeekOrigin.Begin);
        object obj = (object)binForm.Deserialize(memStream);
        return obj;
    }

    // Only simple value types may come from other players, and a hero's synced state (HeroNetworkController.RPCSyncState)
    sealed class PrimitiveTypesBinder : SerializationBinder
    {
        /// <summary>
        /// Types accepted besides the simple ones; each must match exactly, so subclasses or other
        /// generic instantiations are refused.
        /// </summary>
        static readonly Type[] syncStateTypes = { typeof(SyncState), typeof(ItemSync), typeof(CharacterStats), typeof(List<ItemSync>), typeof(List<int>) };

        /// <summary>
        /// Resolves "type, assembly" through Type.GetType. Unresolvable names, and types other than
        /// primitives, string, decimal, DateTime or the listed ones, throw; a double, for example,
        /// passes as a primitive.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            Type type = Type.GetType(string.Format("{0}, {1}", typeName, assemblyName));
            if (type == null || !(type.IsPrimitive || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime) || Array.IndexOf(syncStateTypes, type) >= 0))
            {
                throw new SerializationException("Type not allowed: " + typeName);
            }
            return type;
        }
    }
}
