/*
 * Runs one networked character over Photon and keeps its state the same on every client. Most
 * public calls send an RPC with AllViaServer, so the sending client also runs the handler, in the
 * order the server relays it. Command handlers drop the RPC until the character has an entity and
 * while AllowHandleRPC is off. Task RPCs carrying a future invokeTime go into ScheduledActions,
 * which Update runs once game time reaches them. The owner also sends a SyncState snapshot every
 * syncCharacterState seconds; other clients extrapolate its stats and reconcile effects and items.
 * Pause toggles take effect at a shared PhotonNetwork.time one second after the request.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using Balance;
using HighlightingSystem;
using UnityEngine.SceneManagement;

public class HeroNetworkController : Photon.PunBehaviour, IPunObservable
{
    [HideInInspector]
    public string descriptionStr;
    [HideInInspector]
    public bool isFlyingAnomaly = false;
    /// <summary>
    /// Written and read in OnPhotonSerializeView, so remote copies follow the owner's value.
    /// </summary>
    public float publicAngleToHorizontal = 0.0f;

    /// <summary>
    /// Filled in Awake from the Photon owner, and only for Hero characters; it stays empty for
    /// NPCs.
    /// </summary>
    private string nickName = string.Empty;
    private bool isHost;
    /// <summary>
    /// Set once an entity is bound to the character; InitializeCharacter uses it to find
    /// controllers that still need binding.
    /// </summary>
    private bool inited;

    private Character character;
    private CharacterHighlight characterHighlight;
    private Highlighter highlighter;
    private PhotonTransformView photonTransformView;
    [SerializeField]
    private AllItemsList allItems;

    [SerializeField]
    int pauses = 3;
    [SerializeField]
    double pauseDelay = 1d;
    /// <summary>
    /// Non-null while a PauseDelay coroutine is waiting; SwitchActivePause rejects new toggles
    /// while it is set.
    /// </summary>
    Coroutine PauseDelayCoroutine;
    /// <summary>
    /// The PhotonNetwork.time at which the pending pause toggle applies; used to spot a handle that
    /// has outlived its coroutine.
    /// </summary>
    double TargetPauseTime;

    /// <summary>
    /// Description name taken from instantiationData[0]; InitializeCharacter matches it against
    /// entity description names.
    /// </summary>
    string photonViewInstantiationDataDescName;
    List<ItemSync> localItemsList = new List<ItemSync>();

    /// <summary>
    /// One slot per remote character: the Photon owner id and whether that character has a running
    /// task. An Id of -1 marks a free slot.
    /// </summary>
    private class TaskBusyIndicator
    {
        public int Id = -1;
        public bool HasTask = false;
    }
    /// <summary>
    /// Two slots, sent by OnPhotonSerializeView in a fixed order; SetActiveTask fills them and
    /// HasTaskOnOtherClients reads them.
    /// </summary>
    readonly TaskBusyIndicator[] CharactersTasks = { new TaskBusyIndicator(), new TaskBusyIndicator() };
    /// <summary>
    /// Owner ids of players whose character holds a task that cannot be cancelled; only the master
    /// client maintains it, to close the room.
    /// </summary>
    readonly HashSet<int> CharactersWithNotCancableTasks = new HashSet<int>();

    /// <summary>
    /// Stat values from the last UpdateStatsChangeSpeed call; null until the first call, which then
    /// reports zero rates.
    /// </summary>
    Dictionary<StatType, double> StatsValues = null;

    /// <summary>
    /// Per-second change rate of each stat on the owner, clamped to stateMaxChangeInSec; sent in
    /// SyncState so receivers can extrapolate.
    /// </summary>
    Dictionary<StatType, double> StatsChangeSpeed = new Dictionary<StatType, double>();
    /// <summary>
    /// Two lists that swap roles on each RPCSyncState; an effect is added or removed only if the
    /// previous sync also saw the same difference.
    /// </summary>
    readonly List<Effect> EffectBuffer1 = new List<Effect>();
    readonly List<Effect> EffectBuffer2 = new List<Effect>();
    List<Effect> CurrentEffectBuffer;
    List<Effect> NextEffectBuffer;

    public bool IsHost { get { return isHost; } }
    public string NickName { get { return nickName; } }
    /// <summary>
    /// The local player's Hero, assigned in Awake when the view belongs to this client.
    /// </summary>
    public static Hero MyCharacter { get; private set; }

    /// <summary>
    /// Reads component references and owner data; when no game is running yet, the character
    /// components stay off until InitializeCharacter or FinishLoading turns them on.
    /// </summary>
    private void Awake()
    {
        character = GetComponent<Character>();
        characterHighlight = GetComponent<CharacterHighlight>();
        highlighter = GetComponent<Highlighter>();
        photonTransformView = GetComponent<PhotonTransformView>();

        if (photonView && photonView.owner != null)
        {
            if (character is Hero)
            {
                nickName = photonView.owner.NickName;
                isHost = photonView.owner.IsMasterClient;
                if (photonView.isMine)
                {
                    MyCharacter = (Hero)character;
                }
            }
        }

        if (R.game == null)// не создавать юнита, если инициализация не производилась 
            CharacterEnable(false);
    }

    /// <summary>
    /// Turns the character, highlight, highlighter and any NPC component on or off together; a
    /// component that is missing is skipped.
    /// </summary>
    void CharacterEnable(bool enable)
    {
        if (character)
            character.enabled = enable;
        if (characterHighlight)
            characterHighlight.enabled = enable;
        if (highlighter)
            highlighter.enabled = enable;
        var npc = GetComponent<NPC>();
        if (npc)
            npc.enabled = enable;
    }

    /// <summary>
    /// Stops every coroutine on this component, including the stat sync loop, pause delays and
    /// input unlocks.
    /// </summary>
    private void OnDisable()
    {
        StopAllCoroutines();
    }

    /// <summary>
    /// Uses AllViaServer, so every client, the caller included, builds the NPC through
    /// RPCCreateNPC.
    /// </summary>
    public void CreateNPC(string descriptionStr, Vector3 position, string entityID = "")
    {
        photonView.RPC("RPCCreateNPC", PhotonTargets.AllViaServer, descriptionStr, position, entityID);
        NetworkLog.NetLog(string.Format("Reported to the server: creating an anomaly. {0}",descriptionStr));
    }

    [PunRPC]
    private void RPCCreateNPC(string descriptionStr, Vector3 position, string entityID)
    {
        // Single throws unless exactly one anomaly description has this name.
        var desc = B.ABC.characters.AllAnomalies.Single(d => d.name == descriptionStr);

        // The NavMeshAgent is switched off before Init, as InitializeCharacter also does.
        character.GetComponent<NavMeshAgent>().enabled = false;

        CharacterEntity entity;
        // An empty entityID builds a new entity whose NpcID comes from instantiationData[0];
        // otherwise the existing squad entity with that NpcID is rebound, which is the path
        // InitializeNPC takes after a reconnect.
        if (entityID == String.Empty)
        {
            entity = new CharacterEntity(desc, position, Vector3.zero, R.game.world);
            entity.NpcID = (string)photonView.instantiationData[0];
            character.Init(entity);
        }
        else
        {
            entity = R.game.world.squad.AllCharacters.FirstOrDefault(c => c.NpcID == entityID);
            if (entity == null)
                return;
            character.Init(entity, false);
            character.Entity.ConnectedEntity();
        }
        if (entity == null)
        {
            return;
        }
        inited = true;

        // True for an NPC of any description other than "Anomaly_3.1"; SetTargetPoint then sends
        // nothing for it.
        isFlyingAnomaly = GetComponent<NPC>() != null && desc.name != "Anomaly_3.1";

        NetworkLog.NetLog(string.Format("{0} initialize", desc.name ));
    }

    public void SetPursuitHero(string heroName)
    {
        // Sent to Others only, so the calling client does not run RPCSetPursuitHero itself.
        photonView.RPC("RPCSetPursuitHero", PhotonTargets.Others, heroName);
        NetworkLog.NetLog(string.Format("Reported to the server: {0} SetPursuitHero {1}", character.Entity.name, heroName));
    }

    [PunRPC]
    private void RPCSetPursuitHero(string heroName)
    {
        // Only NPC characters react; a Hero that receives this ignores it.
        if (character is NPC)
            StartCoroutine(SetPursuitHeroCor(heroName));
    }

    IEnumerator SetPursuitHeroCor(string heroName)
    {
        // The RPC may arrive before the NPC's entity is bound, so the coroutine waits one frame at
        // a time until it is.
        while (character.Entity == null)
            yield return null;

        NetworkLog.NetLog(string.Format("Received to the server: {0} SetPursuitHero {1}", character.Entity.name, heroName));

        ((NPC)character).SetPursuitHero(heroName);
    }

    public void SetAnabiosisState()
    {
        // Sent to Others, so only remote copies of this character switch to anabiosis.
        photonView.RPC("RPCSetAnabiosisState", PhotonTargets.Others);
    }

    [PunRPC]
    public void RPCSetAnabiosisState()
    {
        if (character == null || character.Entity == null)
        {
            LogModule<LogModuleConfigs.Global>.e("Skip RPC because character not ready");
            return;
        }

        if (!AllowHandleRPC)
        {
            LogModule<LogModuleConfigs.Global>.e("RPCHanding disabled");
            return;
        }

        // Ignored when the character is already in anabiosis, busy with a task, or currently
        // targeted.
        if (character.Entity.AnabiosisEntity != null || character.Entity.ActiveTask != null || character.Holder.IsTarget)
            return;

        // Health is set to zero before the anabiosis entity is created and the state is entered.
        character.Entity.stats[StatType.Health].value = 0;
        character.Entity.AnabiosisEntity = character.CreateAnabiosis();
        character.Anabiosis();
    }

    public void SetTargetPoint(MoveData netData)
    {
        if (isFlyingAnomaly)
            return;
        // AllViaServer makes the caller move its own character only when the relayed RPC comes
        // back, the same way every other client does.
        photonView.RPC("RPCSetTargetPoint", PhotonTargets.AllViaServer, netData);
        NetworkLog.NetLog(string.Format("Reported to the server: {0} SetTargetPoint to {1}", character.Entity.name, netData.mousePos));
    }

    [PunRPC]
    private void RPCSetTargetPoint(object netData)
    {
        // Every command handler starts with these two guards: without a bound entity the command
        // is dropped, and after PauseAllRPC(true) it is dropped too.
        if (character == null || character.Entity == null)
        {
            LogModule<LogModuleConfigs.Global>.e("Skip RPC because character not ready");
            return;
        }

        if (!AllowHandleRPC)
        {
            LogModule<LogModuleConfigs.Global>.e("RPCHanding disabled");
            return;
        }

        var moveData = (MoveData)netData;
        character.SetTargetPoint(moveData);
        NetworkLog.NetLog(string.Format("Received command: {0} SetTargetPoint to {1}", character.Entity.name, moveData.mousePos));
    }

    public void StartTaskItem()
    {

    }

    public void StartIntercom(TaskData netData, string message)
    {
        photonView.RPC("RPCStartIntercomTask", PhotonTargets.AllViaServer, netData, message);
    }

    /// <summary>
    /// Two separate parts: on the master, track non-cancellable tasks to open or close the room; on
    /// a non-owner, record in CharactersTasks whether this hero has a task.
    /// </summary>
    public void SetActiveTask(TaskInstance task)
    {
        if (PhotonNetwork.isMasterClient)
        {
            if (B.gameSettings.networkSettings.closeRoomIfNotCancelableTask)
            {
                if (photonView != null && photonView.owner != null)
                {
                    // A null task or a cancellable one clears the owner's id; any other task adds
                    // it, and a second add does nothing since the set has no duplicates.
                    if (task == null || task.task.CanCancel)
                        CharactersWithNotCancableTasks.Remove(photonView.owner.ID);
                    else
                        CharactersWithNotCancableTasks.Add(photonView.owner.ID);
                }
                // Removes ids of players no longer in the room, one per pass, because the HashSet
                // cannot change while it is being enumerated; removeId starts at 0 only so the
                // loop runs once, and it ends after a pass that finds none.
                int removeId = 0;
                while (removeId >= 0)
                {
                    removeId = -1;
                    foreach (var id in CharactersWithNotCancableTasks)
                    {
                        if (!PhotonNetwork.playerList.Any(p => p.ID == id))
                        {
                            removeId = id;
                            break;
                        }
                    }

                    if (removeId >= 0)
                        CharactersWithNotCancableTasks.Remove(removeId);
                }

                // The room stays open and listed only while nobody holds a non-cancellable task.
                PhotonNetwork.room.IsOpen = CharactersWithNotCancableTasks.Count == 0;
                PhotonNetwork.room.IsVisible = CharactersWithNotCancableTasks.Count == 0;
            }
        }

        // Only non-owner clients with the feature on record this, and only for heroes (empty
        // NpcID); the first slot that is free or already holds this owner's id is used, and
        // nothing is recorded when both slots hold other ids.
        if (B.gameSettings.networkSettings.enableWaitingRemoteTaskFinish && !photonView.isMine)
        {
            if (string.IsNullOrEmpty(character.Entity.NpcID))
                foreach (var id in CharactersTasks)
                {
                    if (id.Id == -1 || id.Id == photonView.ownerId)
                    {
                        id.Id = photonView.ownerId;
                        id.HasTask = task != null;
                        break;
                    }
                }
        }
    }

    /// <summary>
    /// Returns false for NPCs or when the feature is off; otherwise returns true as soon as some
    /// hero in the squad is not owned locally and the slot holding this view's owner id has HasTask
    /// set.
    /// </summary>
    public bool HasTaskOnOtherClients()
    {
        if (B.gameSettings.networkSettings.enableWaitingRemoteTaskFinish)
        {
            if (!string.IsNullOrEmpty(character.Entity.NpcID))
                return false;
            foreach (var c in R.game.world.squad.Heroes)
            {
                if (!c.Instance.NetCtrl.photonView.isMine)
                    foreach (var id in CharactersTasks)
                    {
                        if (id.Id == photonView.ownerId)
                        {
                            if (id.HasTask)
                                return true;
                            break;
                        }
                    }
            }
        }
        return false;
    }

    public void StartTask(TaskData netData)
    {
        // When the task is scheduled for later, clicks are locked and released taksStartDelay
        // seconds of game time from now.
        if (netData.invokeTime > R.game.env.TimeSinceStartInSec)
        {
            StartCoroutine(UnlockInput(R.game.env.TimeSinceStartInSec + B.gameSettings.networkSettings.taksStartDelay));
            GamePanel.SceneInstance.LockedClick = true;
        }
        photonView.RPC("RPCStartTask", PhotonTargets.AllViaServer, netData);
        NetworkLog.NetLog(string.Format("Reported to the server: {0} StartTask {1} on props {2}", character.Entity.name, netData.taskName, netData.propsName));
    }

    /// <summary>
    /// Polls game time each frame and releases the click lock once it reaches the given time.
    /// </summary>
    IEnumerator UnlockInput(double time)
    {
        while (R.game.env.TimeSinceStartInSec < time)
            yield return null;
        GamePanel.SceneInstance.LockedClick = false;
    }

    [PunRPC]
    private void RPCStartTask(object netData)
    {
        if (character == null || character.Entity == null)
        {
            LogModule<LogModuleConfigs.Global>.e("Skip RPC because character not ready");
            return;
        }

        if (!AllowHandleRPC)
        {
            LogModule<LogModuleConfigs.Global>.e("RPCHanding disabled");
            return;
        }

        TaskData data = (TaskData)netData;

        // The task body runs between SelectDeselect(true) and SelectDeselect(false). When an item
        // task arrives but the item is missing or empty, one copy from allItems is added first so
        // the task still starts on every client.
        Action signal = () =>
        {
            SelectDeselect(true);
            if (data.useItem)
            {
                ItemInstance itemInstance = character.Entity.Items.FindItem(data.taskName);
                if (itemInstance == null || itemInstance.Amount == 0)
                {
                    LogModule<LogModuleConfigs.Global>.w("Item {0} not found but we need to use it, because it is RPC", data.taskName);

                    var item = allItems.allItems.Find(i => i.name == data.taskName);
                    if (item != null)
                        character.Entity.Items.AddItems(new ItemInstance(item, 1));
                    else
						LogModule<LogModuleConfigs.Global>.e("Can't find item {0}", data.taskName);
                }
            }

            character.StartTask(data);
            SelectDeselect(false);
		};

        // A future invokeTime is queued when it is at most maxUnsyncTaskTime ahead and run at once
        // when further ahead; a past or zero time runs at once. Example: now 100, invokeTime
        // 100.3, max 1 queues it until the first Update at or after 100.3; invokeTime 105 runs
        // now.
        if (data.invokeTime > 0 && data.invokeTime > R.game.env.TimeSinceStartInSec)
        {
            if (data.invokeTime - R.game.env.TimeSinceStartInSec > B.gameSettings.networkSettings.maxUnsyncTaskTime)
            {
                LogModule<LogModuleConfigs.Global>.e("Invalid task time scheduling {0} {1}. Delta time {2}. Invoke action right now", data.taskName, data.propsName, data.invokeTime - R.game.env.TimeSinceStartInSec);
                signal();
            }
            else
                AddScheduledAction(signal, data.invokeTime);
        }
        else
            signal();

        NetworkLog.NetLog(string.Format("Received command: {0} StartTask {1} on props {2}", character.Entity.name, data.taskName, data.propsName));
    }


    [PunRPC]
    private void RPCStartIntercomTask(object netData, object customMessage)
    {
        if (character == null || character.Entity == null)
        {
            LogModule<LogModuleConfigs.Global>.e("Skip RPC because character not ready");
            return;
        }

        if (!AllowHandleRPC)
        {
            LogModule<LogModuleConfigs.Global>.e("RPCHanding disabled");
            return;
        }

        TaskData data = (TaskData)netData;
        string message = (string)customMessage;

        Action signal = () => character.StartIntercom(data, message);

        // Only invokeTime > 0 is checked, so an invokeTime already in the past is still queued,
        // and the next Update runs it.
        if (data.invokeTime > 0)
        {
            if (data.invokeTime - R.game.env.TimeSinceStartInSec > B.gameSettings.networkSettings.maxUnsyncTaskTime)
            {
                LogModule<LogModuleConfigs.Global>.e("Invalid task time scheduling {0} {1}. Delta time {2}. Invoke action right now", data.taskName, data.propsName, data.invokeTime - R.game.env.TimeSinceStartInSec);
                signal();
            }
            else
                AddScheduledAction(signal, data.invokeTime);
        }
        else
            signal();
    }

    /// <summary>
    /// Runs only on clients that do not own the view: each active effect's selected or deselected
    /// action is applied to the entity.
    /// </summary>
    private void SelectDeselect(bool enable)
    {
        if (photonView.isMine)
            return;
        foreach (EffectInstance e in character.Entity.Effects)
        {
            ICharacterModifyAction action = enable ? e.effect.HeroSelectedAction : e.effect.HeroDeselectedAction;
            character.Entity.HandleAction(action);
        }
    }

    /// <summary>
    /// AllViaServer, like the other item commands, so the owner repairs only when the RPC comes
    /// back, together with everyone else.
    /// </summary>
    public void RepairItem(ItemData netData)
    {
        photonView.RPC("RPCRepairItem", PhotonTargets.AllViaServer, netData);
        NetworkLog.NetLog(string.Format("Reported to the server: {0} RepairItem {1}", character.Entity.name, netData.itemName));
    }

    [PunRPC]
    private void RPCRepairItem(object netData)
    {
        if (character == null || character.Entity == null)
        {
            LogModule<LogModuleConfigs.Global>.e("Skip RPC because character not ready");
            return;
        }

        if (!AllowHandleRPC)
        {
            LogModule<LogModuleConfigs.Global>.e("RPCHanding disabled");
            return;
        }

        ItemData data = (ItemData)netData;
        character.RepairItem(data);
        NetworkLog.NetLog(string.Format("Received command: {0} RepairItem {1}", character.Entity.name, data.itemName));
    }

    public void AttachOuterwear(TaskData netData)
    {
        photonView.RPC("RPCAttachOuterwear", PhotonTargets.AllViaServer, netData);
        NetworkLog.NetLog(string.Format("Reported to the server: {0} AttachOuterwear {1}", character.Entity.name, netData.taskName));
    }

    [PunRPC]
    private void RPCAttachOuterwear(object netData)
    {
        if (character == null || character.Entity == null)
        {
            LogModule<LogModuleConfigs.Global>.e("Skip RPC because character not ready");
            return;
        }

        if (!AllowHandleRPC)
        {
            LogModule<LogModuleConfigs.Global>.e("RPCHanding disabled");
            return;
        }

        TaskData data = (TaskData)netData;
        character.AttachOuterwear(data);
        NetworkLog.NetLog(string.Format("Received command: {0} AttachOuterwear {1}", character.Entity.name, data.taskName));
    }

    public void DetachOuterwear()
    {
        photonView.RPC("RPCDetachOuterwear", PhotonTargets.AllViaServer);
        NetworkLog.NetLog(string.Format("Reported to the server: {0} DetachOuterwear", character.Entity.name));
    }

    [PunRPC]
    private void RPCDetachOuterwear()
    {
        if (character == null || character.Entity == null)
        {
            LogModule<LogModuleConfigs.Global>.e("Skip RPC because character not ready");
            return;
        }

        if (!AllowHandleRPC)
        {
            LogModule<LogModuleConfigs.Global>.e("RPCHanding disabled");
            return;
        }

        // Passes null to StartDetachOuterwear; the received RPC carries no data.
        character.Ammo.StartDetachOuterwear(null);
        NetworkLog.NetLog(string.Format("Received command: {0} DetachOuterwear", character.Entity.name));
    }

    public void PutInPouch(ItemData netData)
    {
        photonView.RPC("RPCPutInPouch", PhotonTargets.AllViaServer, netData);
        NetworkLog.NetLog(string.Format("Reported to the server: {0} PutInPouch {1}", character.Entity.name, netData.itemName));
    }

    [PunRPC]
    private void RPCPutInPouch(object netData)
    {
        if (character == null || character.Entity == null)
        {
            LogModule<LogModuleConfigs.Global>.e("Skip RPC because character not ready");
            return;
        }

        if (!AllowHandleRPC)
        {
            LogModule<LogModuleConfigs.Global>.e("RPCHanding disabled");
            return;
        }

        ItemData data = (ItemData)netData;
        // The pool is looked up on the character's object and passed to the static
        // StartPutInPouch.
        var pool = character.GetComponent<ItemsPoolComponent>();
        ItemsPoolComponent.StartPutInPouch(pool, data);
        NetworkLog.NetLog(string.Format("Received command: {0} PutInPouch {1}", character.Entity.name, data.itemName));
    }

    public void SwitchActivePause()
    {
        // No toggle is sent while the connecting-player panel is shown.
        if (GamePanel.SceneInstance.connectingPlayerParent.activeInHierarchy)
            return;

        // While a toggle is pending, a new request within 0.5 s after its target time is rejected.
        // After that the handle is treated as left over and cleared, but this call still returns,
        // so only the next call goes through.
        if (PauseDelayCoroutine != null)
        {
            if (this.TargetPauseTime + 0.5 > PhotonNetwork.time)
                LogModule<LogModuleConfigs.Global>.e("[SwitchActivePause] invalid usage of pause switching");
            else
            {
                LogModule<LogModuleConfigs.Global>.e("[SwitchActivePause] reset PauseDelayCoroutine");
                PauseDelayCoroutine = null;
            }
            return; // запущено действующее переключение паузы.
        }

        // Only switching pause on uses up a pause; with none left the player can still end a
        // pause.
        if (!GamePanel.ActivePause)
        {
            if (pauses <= 0)
                return;
            pauses--;
        }

        // The target is one second ahead on the shared Photon clock so all clients change pause
        // state together; the double travels as a byte array.
        var time = PhotonNetwork.time + 1;
        var timeBytes = PhotonConnection.ObjectToByteArray(time);

        // The new state, the caller's nickname and the remaining pause count go to everyone, the
        // caller included.
        photonView.RPC("RPCSwitchActivePause", PhotonTargets.AllViaServer,
                       !GamePanel.ActivePause, NickName, pauses, timeBytes);
    }

    [PunRPC]
    private void RPCSwitchActivePause(object[] data)
    {
        bool pauseEnable = (bool)data[0];
        string nickName = (string)data[1];
        int pauses = (int)data[2];
        double targetTime = (double)PhotonConnection.ByteArrayToObject((byte[])data[3]);

        // Each receiving client sets the pending handle that SwitchActivePause checks before it
        // sends another toggle.
        TargetPauseTime = targetTime;
        PauseDelayCoroutine = StartCoroutine(PauseDelay(targetTime, pauseEnable));
        GlobalTextTooltip.Show(pauseEnable
                               ? LC.T("Coop_Player_Set_Pause", nickName, pauses)
                               : LC.T("Coop_Player_Unset_Pause", nickName));
        //  синхронизирует время для расчетов во время паузы
        if (PhotonNetwork.isMasterClient)
        {
            // The master stores the pause start time; on unpause it passes the elapsed pause
            // length, for example 230 - 200 = 30 seconds.
            if (pauseEnable)
            {
                PhotonConnection.instance.MasterStartTimeInPause = targetTime;
            }
            else
            {
                PhotonConnection.UpdateTimeInPause(targetTime - PhotonConnection.instance.MasterStartTimeInPause);
            }
        }
    }

    /// <summary>
    /// Waits on the Photon clock, then applies the pause only if the scheduler's stopped state
    /// differs from the requested one, so an unchanged state is left alone.
    /// </summary>
    IEnumerator PauseDelay(double targetTime, bool pause)
    {
        while (PhotonNetwork.time < targetTime)
            yield return null;
        if (R.game != null && R.game.scheduler.IsStopped() != pause)
            GamePanel.SceneInstance.SetPauseState(pause);
        PauseDelayCoroutine = null;
    }

    public void StopTask()
    {
        photonView.RPC("RPCStopTask", PhotonTargets.AllViaServer);
        NetworkLog.NetLog(string.Format("Reported to the server: {0} StopTask", character.Entity.name));
    }

    [PunRPC]
    private void RPCStopTask()
    {
        if (character == null || character.Entity == null)
        {
            LogModule<LogModuleConfigs.Global>.e("Skip RPC because character not ready");
            return;
        }

        if (!AllowHandleRPC)
        {
            LogModule<LogModuleConfigs.Global>.e("RPCHanding disabled");
            return;
        }

        // Passes false to CancelTask on every client that receives the RPC.
        character.Entity.CancelTask(false);
        NetworkLog.NetLog(string.Format("Received command: {0} StopTask", character.Entity.name));
    }

    public void ButtonPressed(bool yesButton)
    {
        photonView.RPC("RPCButtonPressed", PhotonTargets.AllViaServer, yesButton);
        NetworkLog.NetLog(string.Format("Reported to the server: {0} QTE {1} ButtonPressed", character.Entity.name, !yesButton ? "No" : "Yes"));
    }

    [PunRPC]
    private void RPCButtonPressed(object yesButton)
    {
        if (character == null || character.Entity == null)
        {
            LogModule<LogModuleConfigs.Global>.e("Skip RPC because character not ready");
            return;
        }

        if (!AllowHandleRPC)
        {
            LogModule<LogModuleConfigs.Global>.e("RPCHanding disabled");
            return;
        }

        // Only a character with an open decision dialog forwards the answer; otherwise the press
        // is logged and dropped.
        if (character.MakingDecision)
            character.MakingDecision.NetButtonPressed((bool)yesButton);
        else
            LogModule<LogModuleConfigs.Global>.e("[RPCButtonPressed] character hasn't maeking decision dialog");
        NetworkLog.NetLog(string.Format("Received command: {0} QTE {1} ButtonPressed", character.Entity.name, !(bool)yesButton ? "No" : "Yes"));
    }

    /// <summary>
    /// Sends this player's id to Others; each of them replies only to this player with its zipped
    /// world state, which RPCReportWorldState adds to NetworkWorldState.
    /// </summary>
    public void RequestWorldState()
    {
        photonView.RPC("RPCRequestWorldState", PhotonTargets.Others, PhotonNetwork.player.ID);
    }

    [PunRPC]
    private void RPCRequestWorldState(object ID)
    {
        int playerID = (int)ID;
        // Looks up the requesting player so the reply can be sent to that one client.
        PhotonPlayer player = PhotonNetwork.playerList.Find(p => p.ID == playerID);


        var state = NetworkWorldState.Instance.GetWorldState();
        var zipState = state.Zip();
        photonView.RPC("RPCReportWorldState", player, zipState);
    }

    [PunRPC]
    private void RPCReportWorldState(object worldStateStr)
    {
        var zipState = (byte[])worldStateStr;
        // Unzips the reply and hands it to NetworkWorldState, which gets one entry per replying
        // client.
        var state = zipState.Unzip();

        NetworkWorldState.Instance.AddPlayerWorldState(state);
    }

    /// <summary>
    /// Handles a spawn in three ways: an entity already bound is marked inited; a hero is bound now
    /// if the game is ready; otherwise the object is kept across scene loads until FinishLoading or
    /// a later InitializeCharacter binds it.
    /// </summary>
    public override void OnPhotonInstantiate(PhotonMessageInfo info)
    {
        LogModule<LogModuleConfigs.Global>.i("Phont Instantiate on scene" + SceneManager.GetActiveScene().name);
        if (character.Entity != null) // персонажи добавленные в сцене при инициализации включаю
        {
            // An NPC that already has an entity but arrives before the game is ready survives the
            // scene load.
            if (GetComponent<NPC>() && !ReadyToInitializeCharacter())
            {
				LogModule<LogModuleConfigs.Global>.w("Save anomaly life between reconections");
                DontDestroyOnLoad(gameObject);
            }
            inited = true;
            return;
        }

        photonViewInstantiationDataDescName = (string)photonView.instantiationData[0];

        LogModule<LogModuleConfigs.Global>.w("OnPhotonInstantiate " + photonViewInstantiationDataDescName);
        // NPC views are not bound here; they are bound through RPCCreateNPC or by FinishLoading.
        if (ReadyToInitializeCharacter())
        {
            if (GetComponent<NPC>() == null)
            {
                InitializeCharacter();
            }
        }
        else
            DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Ready means a game exists and PhotonConnection already holds at least one character entity.
    /// </summary>
    public bool ReadyToInitializeCharacter()
    {
        List<CharacterEntity> entities = PhotonConnection.instance.entities;
        return R.game != null && entities != null && entities.Count > 0;
    }

    /// <summary>
    /// Binds the first entity whose description name matches the spawn data, turns the character on
    /// and marks it connected. It then retries every controller in the scene that is not yet
    /// inited; inited is set before that loop, so a controller is not bound twice.
    /// </summary>
    void InitializeCharacter()
    {
        LogModule<LogModuleConfigs.Global>.i("InitializeCharacter {0}", photonViewInstantiationDataDescName);


        List<CharacterEntity> entities = PhotonConnection.instance.entities;
        var entity = entities.FirstOrDefault(e => e.Description.name == photonViewInstantiationDataDescName);
        if (entity == null)
        {
            LogModule<LogModuleConfigs.Global>.e("[InitializeCharacter] Failed to find entity for descr {0}", photonViewInstantiationDataDescName);
            return;
        }

        GetComponent<NavMeshAgent>().enabled = false;
        character.Init(entity, false);
        CharacterEnable(true);
        entity.ConnectedEntity();

        inited = true;

        var heroes = GameObject.FindObjectsOfType<HeroNetworkController>();
        foreach (var hero in heroes)
        {
            if (!hero.inited)
            {
                hero.InitializeCharacter();
            }
        }
    }

    /// <summary>
    /// Rebinds an existing squad entity by NpcID through RPCCreateNPC's path for an existing
    /// entity; an unknown id is ignored.
    /// </summary>
    void InitializeNPC(string npcID)
    {
        var entity = R.game.world.squad.AllCharacters.FirstOrDefault(c => c.NpcID == npcID);
        if (entity == null)
            return;
        RPCCreateNPC(entity.Description.name, entity.StartPos, entity.NpcID);
    }

    /// <summary>
    /// After a reconnect, walks every NPC controller in the scene: one that kept its entity is
    /// switched back on, and one without an entity is rebuilt from its NpcID in
    /// instantiationData[0].
    /// </summary>
    public static void FinishLoading(bool reconnecting)
    {
        if (reconnecting)
        {
            LogModule<LogModuleConfigs.Global>.i("Try to reanimate anomalies");

            var controllers = (GameObject.FindObjectsOfType<HeroNetworkController>()).ToList();
            foreach (var controller in controllers)
            {
                if (controller.GetComponent<NPC>() != null)
                    if (controller.character && controller.character.Entity != null)
                    {
                        LogModule<LogModuleConfigs.Global>.w("Enable anomaly");
                        controller.CharacterEnable(true);
                    }
                    else if (controller.character && controller.character.Entity == null)
                    {
                        controller.InitializeNPC((string)controller.photonView.instantiationData[0]);
                    }
                    else
                    {
                        LogModule<LogModuleConfigs.Global>.e("Failed enable anomaly because can't find entity");
                    }
            }
        }
    }

    /// <summary>
    /// Only the owning client starts the periodic state broadcast.
    /// </summary>
    public void StartStateSyncronization()
    {
        if (photonView.isMine)
            StartCoroutine(SyncState());
    }

    public void SetPublicAngleToHorizontal(float angle)
    {
        publicAngleToHorizontal = angle;
    }

    /// <summary>
    /// Loops until the coroutine is stopped. Each pass waits syncCharacterState seconds and skips
    /// characters without an entity or in a state listed in ingoreCharacterStateForSync.
    /// </summary>
    IEnumerator SyncState()
    {
        while (true)
        {
            yield return new WaitForSeconds(B.gameSettings.networkSettings.syncCharacterState);
            if (character == null || character.Entity == null ||
                (B.gameSettings.networkSettings.ingoreCharacterStateForSync != null && B.gameSettings.networkSettings.ingoreCharacterStateForSync.Contains(character.CurrentState)))
            {
                LogModule<LogModuleConfigs.Global>.i("Skip sync in invalid state");
                continue;
            }
            localItemsList = GetLocalItemsList();

            // Items and effects are sent as indexes into allItems. ignoreEffects lists effects
            // whose remaining lifetime is shorter than one sync interval, so receivers do not add
            // an effect about to expire.
            SyncState syncState = new SyncState
            {
                items = localItemsList,
                effects = character.Entity.Effects.ConvertAll(x => allItems.GetEffectIndex(x.effect)),
                ignoreEffects = character.Entity.Effects.FindAll(e => e.lifeTime != null && !e.lifeTime.Infinite && e.lifeTime.remainTime < B.gameSettings.networkSettings.syncCharacterState)
                .ConvertAll(x => allItems.GetEffectIndex(x.effect))
            };

            // During anabiosis or while carried, null lists tell receivers to leave items or
            // effects as they are.
            if (B.gameSettings.networkSettings.skipSyncItemsInAnabiosys)
                if (character.CurrentState == CharacterState.StateType.Anabiosis || character.CurrentState == CharacterState.StateType.Carried)
                    syncState.items = null;

            if (B.gameSettings.networkSettings.skipSyncEffectInAnabiosys)
                if (character.CurrentState == CharacterState.StateType.Anabiosis || character.CurrentState == CharacterState.StateType.Carried)
                {
                    syncState.effects = null;
                    syncState.ignoreEffects = null;
                }

            // The stats carry the sender's game time and per-second rates so the receiver can
            // extrapolate over the delivery delay.
            syncState.stats.currentTime = R.game.env.TimeSinceStartInSec;
            syncState.stats.health = character.Entity.stats[StatType.Health].value;
            syncState.stats.food = character.Entity.stats[StatType.Food].value;
            syncState.stats.stamina = character.Entity.stats[StatType.Stamina].value;
            syncState.stats.warmth = character.Entity.stats[StatType.Warmth].value;
            syncState.stats.healthDt = StatsChangeSpeed[StatType.Health];
            syncState.stats.foodDt = StatsChangeSpeed[StatType.Food];
            syncState.stats.staminaDt = StatsChangeSpeed[StatType.Stamina];
            syncState.stats.warmthDt = StatsChangeSpeed[StatType.Warmth];

            byte[] bytes = PhotonConnection.ObjectToByteArray(syncState);
            photonView.RPC("RPCSyncState", PhotonTargets.Others, (object)bytes);
        }
    }
    /// <summary>
    /// Update StatsChangeSpeed dictionary
    /// </summary>
    void UpdateStatsChangeSpeed(CharacterEntity entity, double elapsedTime)
    {
        
        // Computes each stat's rate as (new - old) / elapsedTime, clamped to ±stateMaxChangeInSec.
        // Example: health 80 to 74 over 0.5 s is -12/s, which a limit of 5 turns into -5/s.
        Dictionary<StatType, double> NewStatsChangeSpeed = new Dictionary<StatType, double>();
        Dictionary<StatType, double> NewStatsValues = new Dictionary<StatType, double>();

        foreach (Stat s in entity.stats.Values)
        {
            NewStatsValues.Add((StatType)s.type.name, s.value);
        }

        if (StatsValues != null)
        {
            double StatsMaxChange = B.gameSettings.networkSettings.stateMaxChangeInSec;
                    
            foreach (Stat s in entity.stats.Values)
            {
                double oldVal = StatsValues[s.type];
                double newVal = NewStatsValues[s.type];
                NewStatsChangeSpeed.Add(s.type, MathfExt.Clamp((newVal - oldVal) / elapsedTime, -StatsMaxChange, StatsMaxChange));
            }
        }
        else // dictinary is null first time
        {
            // On the first call there is no earlier snapshot, so every rate starts at zero.
            foreach (Stat s in entity.stats.Values)
            {
                NewStatsChangeSpeed.Add(s.type, 0);
            }
        }

        StatsValues = NewStatsValues;
        StatsChangeSpeed = NewStatsChangeSpeed;
    }

    /// <summary>
    /// Unscaled seconds since the last rate update; Update adds to it and resets it.
    /// </summary>
    float StatsSyncTime = 0;

    [PunRPC]
    private void RPCSyncState(byte[] bytes)
    {
        if (R.game == null || character == null || character.Entity == null)
            return;
        if (!AllowHandleRPC)
        {
            LogModule<LogModuleConfigs.Global>.e("RPCHanding disabled");
            return;
        }

        var data = PhotonConnection.ByteArrayToObject(bytes);
        SyncState syncState = (SyncState)data;

        double elapsedTime = R.game.env.TimeSinceStartInSec - syncState.stats.currentTime; // вычисляем сколько времени ушло на пересылку данных

        // A negative delay or one longer than a sync interval is treated as zero, so the received
        // values are used as sent.
        if (elapsedTime < 0 || elapsedTime > B.gameSettings.networkSettings.syncCharacterState)
        {
            LogModule<LogModuleConfigs.Global>.w("[RPCSyncState] Invalid elapsed time. Set it to zero");
            elapsedTime = 0;
        }

        // Value plus rate times delay, for example health 50 with rate -2/s after 0.25 s gives
        // 49.5.
        double newvalue = syncState.stats.health + syncState.stats.healthDt * elapsedTime;
        character.Entity.stats[StatType.Health].value = newvalue;

        newvalue = syncState.stats.food + syncState.stats.foodDt * elapsedTime;
        character.Entity.stats[StatType.Food].value = newvalue;

        newvalue = syncState.stats.stamina + syncState.stats.staminaDt * elapsedTime;
        character.Entity.stats[StatType.Stamina].value = newvalue;

        newvalue = syncState.stats.warmth + syncState.stats.warmthDt * elapsedTime;
        character.Entity.stats[StatType.Warmth].value = newvalue;

        if (syncState.effects != null)
        {
            // Swaps roles: the buffer filled by the previous sync becomes Current, and the other
            // is cleared and refilled below.
            if (EffectBuffer1 == CurrentEffectBuffer) //swap
            {
                CurrentEffectBuffer = EffectBuffer2;
                NextEffectBuffer = EffectBuffer1;
            }
            else
            {
                CurrentEffectBuffer = EffectBuffer1;
                NextEffectBuffer = EffectBuffer2;
            }

            NextEffectBuffer.Clear();

            // The indexes are read with the same allItems table the sender used to write them.
            List<Effect> remoteEffect = syncState.effects.ConvertAll(i => allItems.allEffects[i]);

            List<EffectInstance> removedEffects;
            // Local effects missing from the remote list, except ones about to expire on their
            // own, are removal candidates.
            removedEffects = character.Entity.Effects.FindAll(x => !remoteEffect.Any(e => e.name == x.effect.name));
            removedEffects.RemoveAll(e => e.lifeTime != null && !e.lifeTime.Infinite && e.lifeTime.remainTime < B.gameSettings.networkSettings.syncCharacterState);
            removedEffects.ForEach(e => NextEffectBuffer.Add(e.effect));


            List<Effect> addedEffects = remoteEffect.FindAll(x => !character.Entity.Effects.Any(e => e.effect.name == x.name));
            // откладываем добавление эффектов на одно обноление
            NextEffectBuffer.AddRange(addedEffects);

            if (removedEffects.Count > 0)
                LogModule<LogModuleConfigs.Global>.w("[RPCSyncState] remove effects count {0}", removedEffects.Count);

            // A candidate is removed only if it was also recorded by the previous sync, so a
            // difference seen in one snapshot alone does nothing.
            foreach (EffectInstance e in removedEffects)
            {
                if (CurrentEffectBuffer.Contains(e.effect))
                {
                    LogModule<LogModuleConfigs.Global>.w("[RPCSyncState] remove effect {0}", e.effect.name);
                    character.Entity.HandleAction(new RemoveEffect(e.effect));
                }
            }

            foreach (Effect e in addedEffects)
            {
                if (syncState.ignoreEffects.Any(x => allItems.allEffects[x] == e))
                    continue;//не выполняем, что бы два раза item удалить не отправить

                // The same two-sync rule applies to additions.
                if (CurrentEffectBuffer.Contains(e))
                {
                    LogModule<LogModuleConfigs.Global>.w("[RPCSyncState] add effect {0}", e.name);
                    character.Entity.HandleAction(new AddEffect(e));
                }
            }
        }

        if (syncState.items != null)
        {
            localItemsList = GetLocalItemsList();
            List<ItemSync> syncItems = syncState.items;

            // Any local item index absent from the remote list is removed, unless the item is
            // locked.
            foreach (ItemSync item in localItemsList)
            {
                if (!syncItems.Any(i => i.itemIndex == item.itemIndex))
                {
                    ItemInstance itemToRemove = new ItemInstance();
                    itemToRemove = character.Entity.Items.FindItem(allItems.allItems[item.itemIndex].name);
                    if (!itemToRemove.IsLocked)
                    {
                        character.Entity.Items.RemoveItem(itemToRemove);
                        LogModule<LogModuleConfigs.Global>.w("Remove item {0} amount {1}", itemToRemove.item.name, itemToRemove.Amount);
                    }
                    else
                    {
						LogModule<LogModuleConfigs.Global>.e("Try remove locked item {0} amount {1}", itemToRemove.item.name, itemToRemove.Amount);
                    }
                }
            }
            // Processes the remote list one item index per pass and removes every entry with that
            // index afterwards, so the loop ends when the list is empty; this empties
            // syncState.items.
            for (; ; )
            {
                if (syncItems.Count == 0)
                    break;

                var item = syncItems[0];
                var itemToFind = allItems.allItems[item.itemIndex];
                if (character.Ammo.ToolItem == null || character.Ammo.ToolItem.item != itemToFind) //! Repair теперь активный item
                {
                    var currentSyncItems = syncItems.FindAll(i => i.itemIndex == item.itemIndex);
                    var localItems = character.Entity.Items.ReadableItems.ToList().FindAll(i => itemToFind == i.item);

                    if (!localItems.Any(i => i.IsLocked)) // если добавляемы предмет не залочен.
                    {
                        // Pairs the k-th remote entry with the k-th local stack, and adds extra
                        // remote entries as new stacks. Example: remote stacks 5 and 3 against one
                        // local stack of 4 set it to 5 and add a stack of 3. Local stacks beyond
                        // the remote count stay unchanged.
                        for (int i = 0; i <= currentSyncItems.Count - 1; i++)
                        {
                            if (i > localItems.Count - 1)
                            {
                                AddItem(currentSyncItems[i]);
                            }
                            else
                            {
                                // Equipment and ToolWeapon values are durability; other items get
                                // a count converted to Int16.
                                if (localItems[i].item is Equipment || localItems[i].item is ToolWeapon)
                                    localItems[i].Durability = currentSyncItems[i].itemAmountOrDurability;
                                else
                                    localItems[i].Amount = Convert.ToInt16(currentSyncItems[i].itemAmountOrDurability);
                            }
                        }
                    }
                    else
						LogModule<LogModuleConfigs.Global>.w("Skip sync item {0}", itemToFind.name);
                }
                else
					LogModule<LogModuleConfigs.Global>.w("Skip sync active tool {0}", itemToFind.name);

                syncItems.RemoveAll(i => i.itemIndex == item.itemIndex);
            }
        }
    }

    private void AddItem(ItemSync item)
    {
        // Builds a stack from the remote entry, using durability or amount by item type as
        // GetLocalItemsList does.
        ItemInstance itemInstance = new ItemInstance();
        itemInstance.item = allItems.allItems[item.itemIndex];

        if (itemInstance.item is Balance.Equipment || itemInstance.item is ToolWeapon)
            itemInstance.Durability = item.itemAmountOrDurability;
        else
            itemInstance.Amount = Convert.ToInt16(item.itemAmountOrDurability);

        character.Entity.Items.AddItems(itemInstance);
		LogModule<LogModuleConfigs.Global>.w("Discrepancies in inventory. The inventory is synchronized. Add item {0}: {1}", itemInstance.item.name, item.itemAmountOrDurability);
    }

    /// <summary>
    /// One entry per stack with an amount above zero; empty stacks are left out, so receivers
    /// remove them.
    /// </summary>
    public List<ItemSync> GetLocalItemsList()
    {
        List<ItemSync> localItems = new List<ItemSync>();
        var items = character.Entity.Items.ReadableItems;
        foreach (var item in items)
        {
            ItemSync localItem = new ItemSync();
            if (item.Amount > 0)
            {
                localItem.itemIndex = allItems.GetItemIndex(item.item);
                if (item.item is Equipment || item.item is ToolWeapon)
                    localItem.itemAmountOrDurability = item.Durability;
                else
                    localItem.itemAmountOrDurability = (float)item.Amount;
                localItems.Add(localItem);
            }
        }
        return localItems;
    }

    /// <summary>
    /// The read order must match the write order exactly: angle, then Id and HasTask of slot 0,
    /// then of slot 1.
    /// </summary>
    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            stream.SendNext(publicAngleToHorizontal);

            stream.SendNext(this.CharactersTasks[0].Id);
            stream.SendNext(this.CharactersTasks[0].HasTask);

            stream.SendNext(this.CharactersTasks[1].Id);
            stream.SendNext(this.CharactersTasks[1].HasTask);
        }
        else
        {
            publicAngleToHorizontal = (float)stream.ReceiveNext();

            this.CharactersTasks[0].Id = (int)stream.ReceiveNext();
            this.CharactersTasks[0].HasTask = (bool)stream.ReceiveNext();

            this.CharactersTasks[1].Id = (int)stream.ReceiveNext();
            this.CharactersTasks[1].HasTask = (bool)stream.ReceiveNext();
        }
    }

    /// <summary>
    /// Master only: picks one active or disabled Madness effect with the shared host random and
    /// tells every client to remove it by name.
    /// </summary>
    public void RequestRemoveMadness()
    {
        if (!PhotonNetwork.isMasterClient)
            return;

        var madnesses = character.Entity.Effects.Concat(character.Entity.DisabledEffects(false)).Where(e => e.effect is Madness);
        EffectInstance res = madnesses.ToList().RandomChoice(R.game.world.HostRandom);
        if (res == null)
            return;

        photonView.RPC("RemoveMadness", PhotonTargets.AllViaServer, res.effect.name);
    }

    /// <summary>
    /// Master only: below the description's MaxMadnessCount, picks a madness valid for the current
    /// count and falls back to the full list if none fits. At the limit it sends an empty name,
    /// which HandleMadness ignores.
    /// </summary>
    public void RequestMadness()
    {
        if (!PhotonNetwork.isMasterClient)
            return;

        string result = string.Empty;

        var entity = character.Entity;
        int currentMadnessesCount = entity.Effects.Count(e => e.effect is Madness);
        int limit = entity.Description.MaxMadnessCount;

        if (currentMadnessesCount < limit)
        {
            var madnesses = R.game.regime.Config.Madnesses;
            var validMadnesses = madnesses.MadListForCount(currentMadnessesCount);
            var chosenMadness = madnesses.ChooseMadness(validMadnesses, entity, true);
            if(chosenMadness == null)
            {
                chosenMadness = madnesses.ChooseMadness(madnesses.AllMadnesses, entity, true);
                LogModule<LogModuleConfigs.Global>.e("No suitable madnesses found. Current madCount = {0}, used random madness {1}", currentMadnessesCount, chosenMadness == null ? "null" : chosenMadness.madness.name);
            }
            result = chosenMadness.madness.name;
        }

        photonView.RPC("HandleMadness", PhotonTargets.AllViaServer, result);
    }

    [PunRPC]
    private void HandleMadness(object result)
    {
        if (character == null || character.Entity == null)
        {
            LogModule<LogModuleConfigs.Global>.e("Skip RPC because character not ready");
            return;
        }

        if (!AllowHandleRPC)
        {
            LogModule<LogModuleConfigs.Global>.e("RPCHanding disabled");
            return;
        }

        string resultMadness = (string)result;
        if (!string.IsNullOrEmpty(resultMadness))
        {
            // Single requires exactly one configured madness with this name.
            var madness = R.game.regime.Config.Madnesses.AllMadnesses.Single(x => x.madness.name == resultMadness);
            character.Entity.HandleAction(new AddEffect(madness.madness));
            LogModule<LogModuleConfigs.Global>.i("Chacter {0}, Add Madness {1}", character.Entity.name, madness.madness.name);
        }
    }

    [PunRPC]
    private void RemoveMadness(object result)
    {
        if (character == null || character.Entity == null)
        {
            LogModule<LogModuleConfigs.Global>.e("Skip RPC because character not ready");
            return;
        }

        if (!AllowHandleRPC)
        {
            LogModule<LogModuleConfigs.Global>.e("RPCHanding disabled");
            return;
        }

        string resultMadness = (string)result;
        if (!string.IsNullOrEmpty(resultMadness))
        {
            // Searches disabled effects too, so a madness that is switched off can still be
            // removed; an unknown name does nothing.
            var madness = character.Entity.Effects.Concat(character.Entity.DisabledEffects(false)).FirstOrDefault(x => x.effect.name == resultMadness);
            if (madness != null)
            {
                character.Entity.HandleAction(new RemoveEffect(madness.effect));
                LogModule<LogModuleConfigs.Global>.i("Chacter {0}, Remove Madness {1}", character.Entity.name, madness.effect.name);
            }
        }
    }

    /// <summary>
    /// A deferred command and the game time from which Update runs it.
    /// </summary>
    private class ScheduledAction
    {
        public Action Action;
        public double ActivationTime;
    }

    private void AddScheduledAction(Action action, double invokeTime)
    {
        ScheduledActions.Add(new ScheduledAction { ActivationTime = invokeTime, Action = action });
    }

    /// <summary>
    /// Clears queued actions as well, so tasks scheduled before the pause never run; calling with
    /// false lets RPCs through again.
    /// </summary>
    public void PauseAllRPC(bool pause = true)
    {
        ClearSchedulingActions();
        AllowHandleRPC = !pause;
    }

    public void ClearSchedulingActions()
    {
        ScheduledActions.Clear();
    }

    /// <summary>
    /// Holds finished actions during the Update loop, because ScheduledActions cannot change while
    /// it is being enumerated.
    /// </summary>
    List<ScheduledAction> ToRemoveActions = new List<ScheduledAction>();
    List<ScheduledAction> ScheduledActions = new List<ScheduledAction>();

    private bool AllowHandleRPC = true;

    void Update()
    {
        if (photonView && character && character.Entity != null)
        {
            if (photonView.isMine)
            {
                // On the owner, rates are recalculated once more than
                // updateCharacterStatsSpeedTime has passed, using the real elapsed time, for
                // example 0.52 s against a 0.5 s setting.
                StatsSyncTime += Time.unscaledDeltaTime;
                if (StatsSyncTime > B.gameSettings.networkSettings.updateCharacterStatsSpeedTime)
                {
                    UpdateStatsChangeSpeed(character.Entity, StatsSyncTime);
                    StatsSyncTime = 0;
                }
            }
            else if (photonTransformView)
                photonTransformView.enabled = character.CurrentState != CharacterState.StateType.Carried;
        }
        else
        {
            // Without a bound character, transform sync stays on and the stat timer is held at
            // zero.
            if (photonTransformView)
                photonTransformView.enabled = true;

            StatsSyncTime = 0;
        }

        // A due action runs once, its delegate is cleared, and it is removed after the loop.
        foreach (ScheduledAction action in ScheduledActions)
        {
            if (action.ActivationTime <= R.game.env.TimeSinceStartInSec)
            {
                if (action.Action != null)
                {
                    action.Action();
                    action.Action = null;
                }
                ToRemoveActions.Add(action);
            }
        }
        foreach (ScheduledAction action in ToRemoveActions)
            ScheduledActions.Remove(action);
        ToRemoveActions.Clear();
    }

    public override void OnPhotonPlayerDisconnected(PhotonPlayer player)
    {
        // Every controller receives this for any player leaving; only a non-NPC character owned by
        // that player is marked disconnected.
        if (player.ID == photonView.ownerId && !(character.Entity.Instance is NPC))
            character.Entity.DisconnectedEntity(nickName);
    }
}
