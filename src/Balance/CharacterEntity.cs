/*
 * Holds the saved and per-tick simulation state of one character: stats, effects, tasks, items,
 * room, temperature and position. The constructor builds stats, items and states from a
 * CharacterDescription, but the scene Character is bound later by SetCharacter. That call applies
 * the start perks and actions once and registers the entity with the scheduler and the squad,
 * after which IUpdatable.UpdateTime advances it every tick. SaveFields copies live scene state
 * back into the serialized fields, and LoadFields replays the saved state onto the scene object.
 * Every change to the character goes through HandleAction, which also handles any follow-up
 * actions each action returns.
 */
namespace Balance
{
  using System;
  using System.Collections.Generic;
  using UniLinq;
  using UnityEngine;
  using System.Collections.ObjectModel;
  using System.Collections;

  public class CharacterEntity : IHeatEmitter, IUpdatable, ITaskHolder
  {
    public CharacterEntity HeroToPursuit { get; set; }
    public Character Instance { get { return character; } }

    /// <summary>
    /// Built from the stored position and Euler rotation with unit scale, so it shows the live
    /// transform only after SaveFields or SetEntityPos have updated those fields.
    /// </summary>
    public Matrix4x4 Transform
    {
      get { return Matrix4x4.TRS(position, Quaternion.Euler(rotation), Vector3.one); }
    }
    public CharacterDescription Description { get; private set; }
    public Ammunition Ammo { get { return character.Ammo; } }
    public ArcticBaseEntity ArcticBase { get; set; }
    public Character.AnabiosisEntity AnabiosisEntity { get; set; }

    public Balance.Stats stats { get; private set; }
    public string NickName { get; private set; }
    public string NpcID { 
      get{ return npcID;}
      set{npcID = value;}
    }
    public bool IsInSquad { get; set; }
    public bool IsFhashlightOn { get; set; }

    /// <summary>
    /// Null means no state has been saved, and LoadFields then calls AliveOnStart. After a load it
    /// is always set to Idle.
    /// </summary>
    [SerializeField]
    private CharacterState.StateType? stateType = null;
    [SerializeField]
    private Vector3 position;
    [SerializeField]
    private Vector3 rotation;
    [SerializeField]
    private TaskInstance task = null;
    [SerializeField]
    private TaskInstance potentialTask = null;
    [SerializeField]
    private RoomEntity currentRoom = null;
    /// <summary>
    /// These two lists are assigned from the scene effects applier in SaveFields. The matching
    /// properties recreate them when they come back null.
    /// </summary>
    [SerializeField]
    private List<CharacterEntity> heroesUnderEffects = new List<CharacterEntity>();
    [SerializeField]
    private List<CharacterEntity> heroesUnderAttackEffects = new List<CharacterEntity>();
    [SerializeField]
    private List<EffectInstance> effects = new List<EffectInstance>();
    [SerializeField]
    private Dictionary<Effect, int> effectAppliedTimes = new Dictionary<Effect, int>();
    [SerializeField]
    private EffectApplier effectApplier = null;
    /// <summary>
    /// Only the presence of a key matters to CanUseItem: any item listed here is refused.
    /// </summary>
    [SerializeField]
    private Dictionary<Item, ItemRestrictionInfo> restrictedItems = new Dictionary<Item, ItemRestrictionInfo>();
    /// <summary>
    /// Each entry gives an effect, a time limit and a message. UpdateTime applies the effect when
    /// that much time passes without the item being used.
    /// </summary>
    [SerializeField]
    private Dictionary<Item, ItemAddictionInfo> addictionItems = new Dictionary<Item, ItemAddictionInfo>();
    /// <summary>
    /// Time since last use for each addictive item. OnUseItem and a triggered effect reset it, and
    /// UpdateTime drops entries whose item is no longer addictive.
    /// </summary>
    [SerializeField]
    private Dictionary<Item, double> addictionTimeSinceLastUse = new Dictionary<Item, double>();
    /// <summary>
    /// Locks stay here until released, and released ones are pruned only when GetLockContexts runs.
    /// </summary>
    public List<ItemLock> lockedItems = new List<ItemLock>();
    /// <summary>
    /// One entry per task with a stack of text keys, so several sources can restrict the same task.
    /// The key added last is the one shown to the player.
    /// </summary>
    [SerializeField]
    private Dictionary<Task, List<string>> restrictedTasks = new Dictionary<Task, List<string>>();
    [SerializeField]
    private Dictionary<Task, List<string>> allowedTasks = new Dictionary<Task, List<string>>();
    /// <summary>
    /// Optional per-task list of holders. When a task has no entry, IsTaskAllowed accepts any
    /// holder for it.
    /// </summary>
    [SerializeField]
    private Dictionary<Task, List<ITaskHolder>> allowedTaskHolders = new Dictionary<Task, List<ITaskHolder>>();
    /// <summary>
    /// Health from the previous tick, used to pass the change in health to HealthChanged.
    /// </summary>
    [SerializeField]
    private float healthOnLastTick;
    [SerializeField]
    private string npcID;

    /// <summary>
    /// Once MarkAsReloaded sets this, UpdateTime returns at once on every later call.
    /// </summary>
    private bool markAsReloaded;
    /// <summary>
    /// Both are applied once in SetCharacter and then set to null, so binding a new Character does
    /// not apply them again.
    /// </summary>
    private Perk[] startPerks;
    private ICharacterModifyAction[] startActions;

    public List<EffectInstance> Effects { get { return effects; } }
    public List<CharacterEntity> HeroesUnderEffects {
      get {
        // Recreated lazily because serialized data may leave the list null.
        heroesUnderEffects = heroesUnderEffects ?? new List<CharacterEntity>();
        return heroesUnderEffects;
      }
    }
    public List<CharacterEntity> HeroesUnderAttackEffects {
      get {
        heroesUnderAttackEffects = heroesUnderAttackEffects ?? new List<CharacterEntity>();
        return heroesUnderAttackEffects;
      }
    }
    public Dictionary<Effect, int> EffectAppliedTimes { get { return effectAppliedTimes; } }
    public Dictionary<Item, ItemRestrictionInfo> RestrictedItems { get { return restrictedItems; } }
    public Dictionary<Item, ItemAddictionInfo> AddictionItems { get { return addictionItems; } }

    public Dictionary<CharacterState.StateType, CharStateConfig> StateDesc { get; private set; }
    /// <summary>
    /// Looks only at active effects, whereas HasEffect also counts disabled ones.
    /// </summary>
    public bool IsSleep  { get { return effects.Any(x => x.effect == B.gameSettings.SleepEffect); } }
    public bool IsThisSelected { get; private set;}
    [FullInspector.NotSerialized]
    public bool Appearing { get; set; }
    [FullInspector.NotSerialized]
    public TaskSoundEntity TaskSound { get; set; }
    public Vector3 StartPos { get { return position; } }
    public Vector2Int GridPosition { get { return (Vector2Int)TilePosition; } }

    /// <summary>
    /// Returns a new read-only list on each call, so it does not follow later changes to
    /// restrictedTasks.
    /// </summary>
    public ReadOnlyCollection<Task> RestrictedTasks { get { return restrictedTasks.Select(x => x.Key).ToList().AsReadOnly(); } }

    /// <summary>
    /// Keys are appended without a duplicate check, so adding the same key twice stores it twice.
    /// </summary>
    public void AddRestrictedTask(Task task, string textKey) {
      if (restrictedTasks.ContainsKey(task))
        restrictedTasks[task].Add(textKey);
      else
        restrictedTasks.Add(task, new List<string>() { textKey });
    }

    /// <summary>
    /// With more than one key, only textKey is removed. With one key or none, the whole entry is
    /// dropped whatever textKey is. Example: [a, b] minus a gives [b]; removing c from [b] then
    /// removes the task entirely.
    /// </summary>
    public void RemoveRestrictedTask(Task task, string textKey) {
      if (restrictedTasks.ContainsKey(task) && restrictedTasks[task].Count > 1)
        restrictedTasks[task].Remove(textKey);
      else
        restrictedTasks.Remove(task);
    }

    /// <summary>
    /// The task must be restricted, or the dictionary indexer throws. Returns the most recently
    /// added key.
    /// </summary>
    public string GetRestrictedTaskKey(Task task) {
      return restrictedTasks[task].LastOrDefault();
    }

    public ReadOnlyCollection<Task> AllowedTasks { get { return allowedTasks.Select(x => x.Key).ToList().AsReadOnly(); } }

    /// <summary>
    /// Holder lists build up across calls. A null th leaves them unchanged, so a task added only
    /// with null holders accepts any holder.
    /// </summary>
    public void AddAllowedTask(Task task, string textKey, List<ITaskHolder> th) {
      if (allowedTasks.ContainsKey(task))
        allowedTasks[task].Add(textKey);
      else
        allowedTasks.Add(task, new List<string>() { textKey });

      if (th != null) {
        if (!allowedTaskHolders.ContainsKey(task))
          allowedTaskHolders[task] = new List<ITaskHolder>();
        allowedTaskHolders[task].AddRange(th);
      }
    }

    /// <summary>
    /// Unlike the text keys, the holder list for the task is dropped on any removal, even when
    /// other keys remain.
    /// </summary>
    public void RemoveAllowedTask(Task task, string textKey) {
      if (allowedTasks.ContainsKey(task) && allowedTasks[task].Count > 1)
        allowedTasks[task].Remove(textKey);
      else
        allowedTasks.Remove(task);

      if (allowedTaskHolders.ContainsKey(task))
        allowedTaskHolders.Remove(task);
    }

    public string GetAllowedTaskKey(Task task) {
      return allowedTasks[task].LastOrDefault();
    }

    /// <summary>
    /// The character field stays null until SetCharacter. Members that go through Instance,
    /// character or Ammo must not be used before then.
    /// </summary>
    public CharacterEntity(Balance.CharacterDescription description, Vector3 startPos, 
      Vector3 startRotate, ArcticBaseEntity arcticBase)
    {
      Description = description;
      ArcticBase = arcticBase;
      CanRun = true;

      startActions = description.startEffects;
      startPerks = description.perks;
      stats = Description.CreateStats(this);

      InitStates(description);
      CurrentOuterwear = description.ActiveOuterwear;

      if (description.toolWeapon != null)
        CurrentToolWeapon = new ItemInstance(description.toolWeapon, 1);

      CurrentAccessory = description.accessory;

      position = startPos;
      rotation = startRotate;

      // Built from the description's introducers, and run each tick from UpdateTime unless a
      // god-mode cheat is on.
      effectApplier = new EffectApplier(Description.effectManagerSettings.Introducers);

      Tasks = new List<TaskInstance>();

      Items = new ItemsPool(int.MaxValue, true);
      // Each start entry becomes one ItemInstance carrying that entry's amount.
      if (Description.startItems != null) {
        foreach (var instance in Description.startItems)
          Items.AddItems(new ItemInstance(instance.item, instance.amount), false);
      }

      audioEffect = new ComponentEffectApplier();
      cameraEffect = new ComponentEffectApplier();
    }

    /// <summary>
    /// Runs one simulation step: addiction timers, effects, task progress, effect applier,
    /// temperature, task stopping, item-task progress and the Character's own update, in that
    /// order.
    /// </summary>
    void IUpdatable.UpdateTime(double time)
    {
      if (entityIsDisconected || markAsReloaded)
        return;

      // With delayHeroUpdate set to N, the update runs only on frames where frameCount % N is 0,
      // or on every frame on the coop server. Example: N = 3 runs on frames 3, 6 and 9.
      if (B.gameSettings.Coop.delayHeroUpdate != 0) {
        bool reliable = entityIsDisconected || (Time.frameCount % B.gameSettings.Coop.delayHeroUpdate) == 0;
        if (R.game != null && R.game.coop != null)
          reliable = reliable || R.game.coop.isServer;
        if (!reliable)
          return;
      }

      if (AnabiosisEntity != null)
        AnabiosisEntity.Update(time);
      // Example: health 80 now and 90 last tick passes a change of -10. The stored value is
      // refreshed only while time is positive and soft god mode is off.
      if (time > 0 && !B.gameSettings.cheats.softGodMode) {
        var currentHealth = (float)stats[StatType.Health].value;
        Instance.HealthChanged(currentHealth, currentHealth - healthOnLastTick);
        healthOnLastTick = currentHealth;
      }

      // The timer keeps growing even while the effect is present, because the check comes after
      // the increment. So if the effect is removed after the limit has already passed, it is
      // applied again on the next tick.
      foreach (var pair in addictionItems) {
        if (!addictionTimeSinceLastUse.ContainsKey(pair.Key))
          addictionTimeSinceLastUse[pair.Key] = 0;
        addictionTimeSinceLastUse[pair.Key] += time;
        if (HasEffect(pair.Value.effectToApply))
          continue;
        if (addictionTimeSinceLastUse[pair.Key] > pair.Value.time) {
          HandleAction(new AddEffect(pair.Value.effectToApply));
          GlobalTextTooltip.ShowLocal(pair.Value.Message, Instance.IsLocalPlayer);
          addictionTimeSinceLastUse[pair.Key] = 0;
        }
      }

      // The addiction items are used as a filter here, so the item timers never outlive their
      // addiction entry.
      addictionTimeSinceLastUse = addictionTimeSinceLastUse.Where(item => addictionItems.ContainsKey(item.Key)).ToDictionary(x => x.Key, x => x.Value);

      // Iterates a copy because handling an effect's actions may add or remove effects and change
      // Effects during the loop.
      var effectsList = new List<EffectInstance>(Effects);
      foreach (var effect in effectsList)
      {
        var actions = effect.Update(time);
        foreach (var action in actions)
          HandleAction(action);
      }

      // Captured first so that a task which finishes and is cleared during this tick can still be
      // restarted at the end.
      var currentTask = task;
      if (task != null)
        UpdateTaskTime(time);

      // A decision object that has been deactivated is treated as finished.
      if (Instance.MakingDecision != null && !Instance.MakingDecision.isActiveAndEnabled)
        Instance.DecisionCompleted();

      // God mode wipes all effects. Soft god mode leaves effects but skips the applier and
      // temperature.
      if (time > 0) {
        if (B.gameSettings.cheats.isGodMode) {
          if (Effects.Count > 0)
            Effects.Clear();
        } else if (!B.gameSettings.cheats.softGodMode) {
          effectApplier.Update(this);
          UpdateTemperature(time);
        }
      }

      StopTaskIfNeeded();
      UpdateItemTask();
      Instance.UpdateTime(time);

      // A completed task restarts only when no decision is active.
      if (currentTask != null && currentTask.IsCompleted &&
          (Instance.MakingDecision == null || !Instance.MakingDecision.isActiveAndEnabled))
        currentTask.TryRestartTask();
    }

    /// <summary>
    /// The fast-task cheat advances the task by its whole lifetime in one step. Otherwise progress
    /// is real time scaled by the character's speciality stat for the task.
    /// </summary>
    void UpdateTaskTime(double time) {
      if (B.gameSettings.cheats.isFastTasks) {
        UpdateTask(task.lifeTime.time);
        return;
      }
      double taskTime = stats.GetSpeciality(task.task.Speciality) * time;

      // TaskAddTime is a delay paid in raw time first. Example: TaskAddTime 0.3 and time 0.5 give
      // 0.2 of progress, unscaled, and the delay drops to 0. With TaskAddTime 1 and time 0.5, the
      // delay becomes 0.5 and there is no progress.
      if (TaskAddTime > 0) {
        TaskAddTime -= time;
        if (TaskAddTime < 0) {
          taskTime = -TaskAddTime;
          TaskAddTime = 0;
        } else
          taskTime = 0;
      }

      UpdateTask(taskTime);
    }

    void UpdateTask(double taskTime) {
      // The task makes no progress while a decision is active.
      if (Instance.MakingDecision == null || !Instance.MakingDecision.isActiveAndEnabled) {
        foreach (var action in task.Update(taskTime)) {
          HandleAction(action);
        }
      }
    }

    void UpdateItemTask() {
      if (ActiveTask != null)
        Items.UpdateItemTask(this, (float)(ActiveTask.lifeTime.remainTime / ActiveTask.lifeTime.time));
    }

    /// <summary>
    /// If the character is walking, the task is stopped through an action. If the task's conditions
    /// fail, the reason is logged and movement is stopped instead.
    /// </summary>
    void StopTaskIfNeeded() {
      if (ActiveTask == null)
        return;
      if (character.Goes) {
      //если персонаж идёт - то всегда отменяем таск
        HandleAction(new StopTaskAction());
      } else if (!ActiveTask.CanContinue(this)) {
        GamePanelLog.PrintLocal(Instance.IsLocalPlayer, task.task.GetConditionsMessage(this, ActiveTask.TaskHolder));
        character.StopMoving();
      }

    }

    /// <summary>
    /// An item reserved for this entity's task goes back to the pool as a single unit, so it is not
    /// lost from the save.
    /// </summary>
    void ReturnItemIfNeeded() {
      ItemInstance item;
      if (Items.ItemTasks.TryGetValue(this, out item)) {
        Items.ItemTasks.Remove(this);
        Items.AddItems(new ItemInstance(item.item, 1), false);
      }
    }

    /// <summary>
    /// Either disconnect call makes UpdateTime skip this entity until ConnectedEntity clears the
    /// flag. Only DisconnectedEntity stores the nick and notifies the game panel.
    /// </summary>
    public bool entityIsDisconected { get; private set; }
    public void DisconnectedEntity(string nick) {
      NickName = nick;
      var game = SceneObj<GamePanel>.SceneInstance;
      game.Drum.Disconnected((Hero)Instance);
      game.ShowDialog(this, Description, LC.T("Coop_PlayerLeft_2"), 5f, 0f, DialogStatus.PlayerDisconnected);
      entityIsDisconected = true;
    }
    public void SilentDisconect() {
      entityIsDisconected = true;
    }
    public void ConnectedEntity() {
      entityIsDisconected = false;
    }

    /// <summary>
    /// The reserved item is returned before anything is saved, so the saved pool includes it.
    /// </summary>
    public void SaveFields()
    {      
      ReturnItemIfNeeded();
      position = character.transform.position;
      rotation = character.transform.eulerAngles;
      CurrentOuterwear = character.Ammo.CurrentOuterwear;
      // An accessory held as the tool item is not stored as the tool weapon.
      if (character.Ammo.ToolItem == null)
        CurrentToolWeapon = null;
      else
          CurrentToolWeapon = character.Ammo.ToolItem.item is Accessory ? null : character.Ammo.ToolItem;

      CurrentAccessory = character.Ammo.CurrentAccessory;
      stateType = character.CurrentState;
      // In multiplayer, a carried character is saved as Anabiosis so it does not load as carried.
      if (R.game != null && R.game.IsMultiPlayer && stateType == CharacterState.StateType.Carried) {
        LogModule<LogModuleConfigs.Global>.e("Ignore carried state for saving. Replate to Anabiosis");
        stateType = CharacterState.StateType.Anabiosis;
      }
      // Selection is kept only for characters that are not dead.
      IsThisSelected = character.IsThisSelected && 
        stateType != CharacterState.StateType.Dead;
      // Without an applier, the lists are emptied rather than left holding earlier references.
      if (Instance.EffectsApplier == null) {
        HeroesUnderEffects.Clear();
        HeroesUnderAttackEffects.Clear();
        return;
      }
      heroesUnderEffects = Instance.EffectsApplier.HeroesUnderEffects;
      heroesUnderAttackEffects = Instance.EffectsApplier.HeroesUnderAttackEffects;
    }

    /// <summary>
    /// The forced cancel ignores the task's CanCancel flag.
    /// </summary>
    public void LoadFields()
    {
      CancelTask(true);
      if (MainMenuScene.TutorialSelected)
        stateType = CharacterState.StateType.Idle;
      // Animator.Play with normalized time 1 jumps to the end of the clip, so the saved pose shows
      // at once.
      if (stateType.HasValue) {
        switch (stateType.Value) {
          case CharacterState.StateType.Anabiosis:
          case CharacterState.StateType.Carried:
            Instance.Animator.Play("Anabiosis", -1, 1);
            break;
          case CharacterState.StateType.Disappear:
            Instance.Animator.Play("AnomalyKills", -1, 1);
            if (!character.Animator.GetBool("anomalyKills"))
              character.Animator.SetTrigger("anomalyDied");
            break;
          case CharacterState.StateType.Dead:
            Instance.Disappear(0, false);
            break;
        }
      } else
        Instance.AliveOnStart();
      // Setting Idle here means a later LoadFields without a new save will not call AliveOnStart
      // again, because stateType now has a value.
      stateType = CharacterState.StateType.Idle;
      Instance.IsSelectable = currentRoom == null || currentRoom.IsAvailable;
    }
    /// <summary>
    /// Counts disabled effects as present as well.
    /// </summary>
    public bool HasEffect(Effect ef)
    {
      return (Effects.Any(x => x.effect == ef) || DisabledEffects().Any(x => x.effect == ef));
    }
    public bool HasEffects(IEnumerable<Effect> efts) {
      return Effects.Concat(DisabledEffects()).Select(x => x.effect).ContainsRange(efts);
    }

    /// <summary>
    /// Handles the action depth first: each action's follow-ups, and their own follow-ups, finish
    /// before the next sibling. The squad-progress notification runs after every call, nested ones
    /// included. A null action is ignored.
    /// </summary>
    public void HandleAction(ICharacterModifyAction action) {
      if (action == null) return;
      foreach (var act in action.Handle(this)) {
        HandleAction(act);
      }
      R.game.progress.OnSquadChaned();
    }
    /// <summary>
    /// A null sequence is ignored, and each element goes through HandleAction in order.
    /// </summary>
    public void HandleActions(IEnumerable<ICharacterModifyAction> actions) {
      if (actions == null)
        return;

      foreach (var act in actions) {
        HandleAction(act);
      }
    }

    /// <summary>
    /// Refuses when the character is dead and the effect can't apply to the dead. It also refuses a
    /// second copy of an effect that neither substitutes nor stacks.
    /// </summary>
    public bool CanAddEffect(Effect effect) {
      if (Instance.CurrentState == CharacterState.StateType.Dead && !effect.CanApplyOnDead)
        return false;

      if (effect.DontSubstituteTheSame && HasEffect(effect) && !effect.CanStack)
        return false;

      // An existing effect blocks the new one only if the block is one-way. When both restrict
      // each other, the new effect is allowed.
      foreach (var curEffect in Effects) {
        if (curEffect.IsRestrict(effect, this) && !effect.IsRestrict(curEffect.effect, this))
          return false;
      }
      // The active task's task definition can also restrict effects.
      if (ActiveTask != null && ActiveTask.task.IsRestrict(effect, this))
        return false;

      return true;
    }

    public bool CanUseItem(Item item) {
      return !RestrictedItems.ContainsKey(item);
    }

    /// <summary>
    /// The returned lock stays in lockedItems until it reports Released.
    /// </summary>
    public IItemLock AddLockContext(ItemInstance item) {
      var lockInstance = new ItemLock(item);

      lockedItems.Add(lockInstance);

      return lockInstance;
    }

    /// <summary>
    /// Matches by item definition, not by instance, so locks taken through any instance of the same
    /// item are returned.
    /// </summary>
    public IEnumerable<ItemLock> GetLockContexts(ItemInstance item) {
      lockedItems.RemoveAll(x => x.Released);
      return lockedItems.FindAll(x => x.item == item.item).AsEnumerable();
    }

    public void SetEntityPos(Vector3 newPos)
    {
      position = newPos;
    }

    /// <summary>
    /// Copies the description's entries into a fresh dictionary, so later edits to StateDesc leave
    /// the description alone.
    /// </summary>
    public void InitStates(CharacterDescription description)
    {
      StateDesc = new Dictionary<CharacterState.StateType, CharStateConfig>();
      description.StateDesc.ForEach(pair => {StateDesc.Add(pair.Key, pair.Value);});

    }

    /// <summary>
    /// Pairs an effect with whether it should still show in the UI while disabled.
    /// </summary>
    [System.Serializable]
    class DisabledEffectDescription {
      public EffectInstance effect;
      public bool affectUI;
      public DisabledEffectDescription(EffectInstance effect, bool affectUI) {
        this.effect = effect; this.affectUI = affectUI;
      }
    }

    [SerializeField]
    List<DisabledEffectDescription> disabledEffects = new List<DisabledEffectDescription>();
    public bool FreezeCriticalHealth { get; set; }

    public IEnumerable<EffectInstance> DisabledEffects(bool forUI = false) {
      if (forUI)
        return disabledEffects.Where(x => x.affectUI).Select(x => x.effect);
      else
        return disabledEffects.Select(x => x.effect);
    }
    public void AddDisabledEffect(EffectInstance effect, bool isAffectUI) {
      disabledEffects.Add(new DisabledEffectDescription(effect, isAffectUI));
    }
    /// <summary>
    /// Removes only the first matching entry.
    /// </summary>
    public void RemoveDisabledEffect(EffectInstance effect) {
      disabledEffects.RemoveAt(disabledEffects.FindIndex(x => x.effect == effect));
    }

    /// <summary>
    /// The setter always resets the current task first, which sends its scheduled-stop action, and
    /// it does so even when the same instance is assigned again.
    /// </summary>
    public TaskInstance PotentialTask {
      get { return potentialTask; }
      set {
        ResetPotentialTask();
        SetPotentialTask(value);
      }
    }

    [FullInspector.NotSerialized]
    public InteractionPointEntity InteractionEntity { get; set; }

    /// <summary>
    /// Clearing a task also clears the interaction animation. The navigation agent is on only when
    /// there is no task and no decision, and a present net controller is told about every change.
    /// </summary>
    public TaskInstance ActiveTask {
      get { return task; }
      set {
        if (task != null && value == null && character)
          character.TaskAnimationType = CharacterInteractionAnimationsType.none;
        task = value;
        if (character) {
          character.Agent.enabled = value == null && Instance.MakingDecision == null;
          if (character.NetCtrl)
            character.NetCtrl.SetActiveTask(task);
        }
      }
    }

    /// <summary>
    /// spendItemsAnyway is passed into the scheduled-stop action.
    /// </summary>
    public void ResetPotentialTask(bool spendItemsAnyway = false) {
      if (potentialTask != null) {
        HandleAction(new OnScheduledStopTaskAction(potentialTask, spendItemsAnyway));
        potentialTask.PotenialInProgress = false;
      }
      potentialTask = null;
    }

    /// <summary>
    /// The task is marked in progress and its lifetime bound only after the scheduled-task action
    /// has been handled.
    /// </summary>
    public void SetPotentialTask(TaskInstance value) {
      potentialTask = value;
      if (potentialTask != null) {
        HandleAction(new OnScheduledTaskAction(potentialTask));
        potentialTask.PotenialInProgress = true;
        potentialTask.BindLifeTime();
      }
    }

    /// <summary>
    /// An empty allow list permits every task. Otherwise the task must be listed, and a given
    /// holder must appear in its holder list if one exists. Example: task allowed with holders [h1]
    /// accepts h1 or null but refuses h2.
    /// </summary>
    public bool IsTaskAllowed(Task task, ITaskHolder th) {
      return AllowedTasks.Count == 0 || (AllowedTasks.Contains(task) &&
        (th == null || !allowedTaskHolders.ContainsKey(task) || allowedTaskHolders[task].Contains(th)));
    }

    public void SetActiveAgent(bool isActive) {
      Instance.Agent.enabled = isActive;
    }

    /// <summary>
    /// CancelTask runs before the allow and restrict checks, so movement is stopped even when a
    /// later check refuses the item.
    /// </summary>
    public bool CanStartItemTask(ItemInstance newItem) {
      if (ActiveTask != null) {
        if (ActiveTask.task == newItem.item.UseTask || Instance.MakingDecision != null) {
          GlobalTextTooltip.ShowLocal(LC.T("task_in_progress_message"), Instance.IsLocalPlayer);
          return false;
        }
      }
      if (!CancelTask())
        return false;
      if (!IsTaskAllowed(newItem.item.UseTask, null))
        return false;
      if (RestrictedTasks.Contains(newItem.item.UseTask)) {
        // Shows the most recently added restriction message for the item's use task.
        GlobalTextTooltip.ShowLocal(LC.T(restrictedTasks[newItem.item.UseTask].Last()), Instance.IsLocalPlayer);
        return false;
      }
      return true;
    }

    /// <summary>
    /// All icon variants take the item's icon, and the epic icon is cleared. The task is added to
    /// Tasks and the locator rebuilt before the task is started.
    /// </summary>
    public bool StartItemTask(ItemInstance newItem) {
      if (!CanStartItemTask(newItem))
        return false;

      var itemTask = new TaskInstance(newItem.item.UseTask, this);
      itemTask.Icon = newItem.item.Icon;
      itemTask.InvertedIcon = newItem.item.Icon;
      itemTask.DisabledIcon = newItem.item.Icon;
      itemTask.EpicIcon = null;
      Tasks.Add(itemTask);
      Instance.Locator.RebuildTasks(Tasks);
      Instance.Locator.StartTask(itemTask, (Hero)Instance);
      return true;
    }

    public float speedModifier = 1f;

    public float criticalHealthModifier = 1f;
    public float coolingRateModifier = 1f;
    public ComponentEffectApplier audioEffect;
    public ComponentEffectApplier cameraEffect;

    /// <summary>
    /// Compares floats approximately, so running means current speed is within rounding of the
    /// description's run speed.
    /// </summary>
    public bool IsRunning {
      get { return Mathf.Approximately(Instance.CurrentSpeed, Description.RunSpeed); }
    }
    /// <summary>
    /// Enabling runs each effect's selected action, and disabling runs its deselected action.
    /// shouldProcessAlready skips effects flagged not to run on load.
    /// </summary>
    public void SetEffectsEnabled(bool state, bool shouldProcessAlready = false) {
      audioEffect.Enable = state;
      cameraEffect.Enable = state;
      if (state)
      {
          if(shouldProcessAlready)
          {
          Effects.Where(e=>!e.effect.DontRunHeroSelectedActionOnLoad)
            .ForEach(e => HandleAction(e.effect.HeroSelectedAction));
          }
          else
          Effects.ForEach(e => HandleAction(e.effect.HeroSelectedAction));
      }else
        Effects.ForEach(e => HandleAction(e.effect.HeroDeselectedAction));
    }
 

    private Character character;

    /// <summary>
    /// The agent is turned off while the transform is placed from the stored position, so it does
    /// not fight the move, then turned back on. Needs Camera.main with an AudioListener among its
    /// children.
    /// </summary>
    public void SetCharacter(Character character)
    {
      this.character = character;
      Appearing = false;
      Instance.Agent.enabled = false;
      character.transform.localPosition = position;
      character.transform.localEulerAngles = rotation;
      Instance.Agent.enabled = true;
      character.TaskAnimationType = CharacterInteractionAnimationsType.none;
      stats.Srtength = Description.Srtength;
      stats.Accuracy = Description.Accuracy;
      stats.Intelligence = Description.Intelligence;
      if (startPerks != null) {
        HandleActions(startPerks.Select(perk => perk.action));
        startPerks = null;
      }
      if (startActions != null) {
        HandleActions(startActions);
        startActions = null;
      }

      // Registering with the scheduler is what makes UpdateTime run.
      R.game.scheduler.Schedule(this);
      R.game.world.squad.AddCharacter(this);

      audioEffect.targetGameObject =
        Camera.main.GetComponentInChildren<AudioListener>().gameObject;
      cameraEffect.targetGameObject = Camera.main.gameObject;
    }

    /// <summary>
    /// Using an addictive item resets its timer and removes its effect.
    /// </summary>
    public void OnUseItem(ItemInstance item) {
      ItemAddictionInfo info;
      if (addictionItems.TryGetValue(item.item, out info)) {
        addictionTimeSinceLastUse[item.item] = 0;
        HandleAction(new RemoveEffect(info.effectToApply));
      }
    }

    /// <summary>
    /// Maps world x and z onto grid axes. Example: cell size 2 and position (4, 0, 6) give (2, 3).
    /// </summary>
    public Vector2 TilePosition { 
      get {
        Vector3 characterPos = character.transform.position;
        return (Vector2)(new Vector3(characterPos.x, characterPos.z)/ B.worldGeneration.ArcticBaseConfig.GridCellSize);
      }
    }

    [NonSerialized]
    public GameObject focusCameraOnBone;
    /// <summary>
    /// Warmth moves toward the environment temperature. Cooling divides by the outerwear multiplier
    /// and heating multiplies by it, and a multiplier of zero or less counts as 1. Example cooling:
    /// dt 1, rate multiplier 1, CoolingRate 2, modifier 1, outerwear 4 give a shift of 0.5.
    /// </summary>
    void UpdateTemperature(double dt) {
      double environmentTemperature = EnvironmentTemperature;
      double temperature = stats[StatType.Warmth].value;
      double shift = dt * CoolingRateMutiplier;
      float outerwearCoolingRateMultiplier = Ammo.CurrentOuterwear != null ? Ammo.CurrentOuterwear.CoolingRateMultiplier : 1f;
      outerwearCoolingRateMultiplier = outerwearCoolingRateMultiplier > 0f ? outerwearCoolingRateMultiplier : 1f;

      if (temperature > environmentTemperature) {
        //cooling down
        shift *= Description.CoolingRate * coolingRateModifier / outerwearCoolingRateMultiplier;
      } else {
        //heating up
        shift *= stats[StatType.WarmthRate].value * outerwearCoolingRateMultiplier;
      }

      stats[StatType.Warmth].value = MathfExt.MoveTowards(temperature, environmentTemperature, shift);
    }

    /// <summary>
    /// anyway skips the CanCancel check. The task stops through StopMoving, and a refused cancel
    /// logs a localized message and returns false.
    /// </summary>
    public bool CancelTask(bool anyway = false) {
      if (ActiveTask != null && ActiveTask.task != null && !anyway && !ActiveTask.task.CanCancel) {
        GamePanelLog.PrintLocalizedLocal(Instance.IsLocalPlayer, "this_task_cant_be_cancelled");
        return false;
      }
      character.StopMoving();
      return true;
    }

    public float Temperature { get { return Description.Temperature; } }

    public float CameraZoom { get; set; }
    public Rect CameraRect { get; set; }
    public bool ChangeCameraRect { get; set; }
    public float TaskLighterRadius { get; set; }

    /// <summary>
    /// Notifies the panel that the scene is loading and stops all further UpdateTime work for this
    /// entity.
    /// </summary>
    public void MarkAsReloaded() {
      var gp = SceneObj<GamePanel>.SceneInstance;
      gp.Drum.SceneLoading((Hero)Instance);
      markAsReloaded = true;
    }

    public bool disableCameraDrag;

    /// <summary>
    /// The locator is rebuilt only when the task was actually in Tasks.
    /// </summary>
    public void OnTaskCompleted(TaskInstance instance) {
      if (Tasks.Remove(instance))
        Instance.Locator.RebuildTasks(Tasks);
    }

    public bool IsInSameRoom(RoomEntity room) {
      return this.room == room;
    }

    /// <summary>
    /// Uses the room's temperature indoors and the base's temperature outdoors.
    /// </summary>
    public float EnvironmentTemperature {
      get { return CurrentRoom != null ? CurrentRoom.Temperature : ArcticBase.Temperature; }
    }

    /// <summary>
    /// The stored flag is only one condition: being carried or an active zone transition also
    /// blocks running.
    /// </summary>
    public bool CanRun { get { return canRun && Instance.Carried == null
      && !SceneObj<GamePanel>.SceneInstance.NextZoneTransition; } 
      set { canRun = value; }
    }

    public float CoolingRateMutiplier { get { return CurrentRoom != null ? B.worldGeneration.ArcticBaseConfig.Temperature.InsideCoolingRateMutiplier : B.worldGeneration.ArcticBaseConfig.Temperature.OutsideCoolingRateMutiplier; } }
    
    [SerializeField]
    private bool canRun;

    public double TaskAddTime {
      get; set;
    }
    public double TaskStopAnimTime {
      get; set;
    }

    public Outerwear CurrentOuterwear;
    public ItemInstance CurrentToolWeapon;
    public Accessory CurrentAccessory;

    /// <summary>
    /// Assigning the current room again does nothing. The old room gets exit handling and loses
    /// this heat emitter before the new room gets them, and the flashlight and selectability follow
    /// the new room.
    /// </summary>
    public RoomEntity CurrentRoom { get { return currentRoom; }
      set {
        if (currentRoom == value)
          return ;

        if (currentRoom != null) {
          currentRoom.Effects.OnCharacterExit(this);
          currentRoom.HeatEmitters.Remove(this);
        }
        currentRoom = value;
        if (currentRoom != null) {
          currentRoom.Effects.OnCharacterEnter(this);
          currentRoom.HeatEmitters.Add(this);
          Instance.NotifyToSwitchOnOffFlashlight(currentRoom, currentRoom.IsLightOn);
        }
        else 
        {Instance.NotifyToSwitchOnOffFlashlight(currentRoom, false);}
        Instance.IsSelectable = currentRoom == null || currentRoom.IsAvailable;
      } 
    }

    public GameObject InstanceGameObject { get { return character == null ? null : character.gameObject; } }
    public TaskLocator Locator { get { return Instance.Locator; } }
    public ItemsPool Items { get; set; }
    
    [FullInspector.NotSerialized]
    private bool isBlocked;
    public bool IsBlocked {
      get { return isBlocked; }
      set { isBlocked = value; }
    }

    [FullInspector.NotSerialized]
    public Task PotentialItemToUse;
    
    public bool IsTarget { get; set; }
    public List<Balance.TaskInstance> Tasks { get; set; }
    /// <summary>
    /// Always an empty sequence.
    /// </summary>
    public IEnumerable<TaskTag> taskTags
    {
      get { yield break; }
    }

    /// <summary>
    /// Without a bound instance, logs an error and falls back to the stored position.
    /// </summary>
    public Vector3 InstancePos {
      get
      {
        if (Instance)
          return Instance.transform.position;
        else
          LogModule<LogModuleConfigs.Global>.e("Get InstancePos without instance for character {0}", name);
        return position;
      }
    }

    public Vector3 ColliderPos
    {
      get
      {
        if (Instance)
          return Instance.transform.position;
        else
          LogModule<LogModuleConfigs.Global>.e("Get ColliderPos without instance for character {0}", name);
        return position;
      }
      
    }
    public RoomEntity room
    {
      get { return CurrentRoom; }
    }

    public string name
    {
      get { return Description.name; }
    }
    public string labelName { get { return name; } }
    /// <summary>
    /// Needs a bound instance, since it reads the current state.
    /// </summary>
    public string caption { get { return name + "_" + Instance.CurrentState.ToString(); } }

    /// <summary>
    /// Only points whose objects are active in the hierarchy are returned.
    /// </summary>
    public InteractionPoint[] points{ get { return Instance.Points.FindAll(point => { return point.gameObject.activeInHierarchy; }); } }

    Vector3 teleportPos;
    bool needTeleportOnInit;
  }
}
