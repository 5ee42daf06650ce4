/*
 * Holds the character's serialized tuning, runtime fields and properties, most of which read or
 * write animator parameters and layer weights. SetCharacterState is the single place where the
 * current CharacterState changes. It runs exit actions, then enter actions, and syncs the entity's
 * tasks with the state's task list. Shader transparency is switched by matching shader names
 * against the alphaShaders pairs on the current model. Update runs once per frame in a fixed
 * order: the subclass hook, agent radius and priority, the damage icon check, the anomaly warning
 * value, forced facing and vertical angle sync.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Balance;
using DG.Tweening;
using UnityEngine;
using UniLinq;

public abstract partial class Character : MonoBehaviour, ITaskLocatorHolder
{
    protected const float debugTime = 5f;

    [SerializeField]
    protected Transform modelHolder;
    [SerializeField]
    protected float blendGaitTime;
    /// <summary>
    /// Sets the number of segments PreparePaths may chain and the number of shrinking steps TryJump
    /// tries.
    /// </summary>
    [SerializeField]
    protected int maxAttemptsCount = 50;
    [SerializeField]
    protected float forwardAngle;
    [SerializeField]
    protected float sideAngle;
    [SerializeField]
    private float animSmoothTime = 0.5f;
    /// <summary>
    /// Agent velocity must be above this value for needMove to be set on the animator.
    /// </summary>
    [SerializeField]
    private float moveAnimMinThreshold;
    /// <summary>
    /// Accumulated health loss, as a magnitude, at which a damage icon is shown.
    /// </summary>
    [SerializeField]
    private float decreaseHealthWarning = 3;
    /// <summary>
    /// The first and longest step TryJump tries when looking for a nearby navmesh point.
    /// </summary>
    [SerializeField]
    protected float navMeshSnotJumpLength = 0.02f;
    [SerializeField]
    private bool drawGizmosDetailsPath;
    [SerializeField]
    private bool modifiedAgent;
    /// <summary>
    /// Avoidance priority base while moving; idlePriority is used while standing, and the squad
    /// index is added to either.
    /// </summary>
    [SerializeField]
    private int walkPriority;
    [SerializeField]
    private int idlePriority;

    /// <summary>
    /// Queued path segments, used front first by SetAgentNextPath.
    /// </summary>
    protected Queue<NavMeshPath> paths = new Queue<NavMeshPath>();
    protected Vector3 lastPathDestinationPos;
    protected IEnumerable<Animator> addAnimators;

    /// <summary>
    /// With no segments queued, the agent's own destination counts as the final target.
    /// </summary>
    protected Vector3 LastPathDestinationPos => !paths.Any() ? Agent.destination : lastPathDestinationPos;

    /// <summary>
    /// Sum of health losses since the last gain or icon, reset by HealthChanged and
    /// UpdateHealthVisual.
    /// </summary>
    protected float healthPerSecond;

    protected NavMeshPath lastPath;
    protected DamageIcon damageIcon;

    [HideInInspector] public bool wasKilledByAnomaly = false;
    private InteractionPoint targetPoint;
    protected InteractionPoint TargetPoint
    {
        get { return targetPoint; }
        // The entity's interaction target always follows the point: it is cleared when the point
        // is null.
        set
        {
            targetPoint = value;
            if (value == null)
            {
                Entity.InteractionEntity = null;
            }
            else
            {
                Entity.InteractionEntity = value.Entity;
            }
        }
    }
    protected float walkSpeed;
    protected float runSpeed;
    protected float walkAnimSyncRate;
    protected float runAnimSyncRate;

    bool needMoveOnLastFrame;
    int hasFlashlightLayer;
    int leftHandLayer;
    RuntimeAnimatorController animatorController;
    AnimationClipPair[] clips;
    Coroutine fearCoroutine;
    Coroutine freezeCoroutine;
    Coroutine attackCoroutine;
    Coroutine waitForAnimInit;
    Coroutine dropHeroCoroutine;
    CharacterState currentState;
    ITaskLocatorHolder carried;
    [HideInInspector] public bool visualAnomalyWarningEnable = false;
    [HideInInspector] public float visualAnomalyWarningValue = 0;

    public float forcingAngle = 0;
    private bool forceAngle = false;
    private bool stopAgent = false;

    RoomEntity currentRoom;
    Animator reverseAnimator;
    Coroutine copyAnimatorCoroutine;

    /// <summary>
    /// Each pair maps an opaque shader name to its alpha variant, which is used while the character
    /// fades.
    /// </summary>
    private static readonly KeyValuePair<string, string>[] alphaShaders =
    {
        new KeyValuePair<string, string>("Custom/FrostShader", "Custom/FrostShaderAlpha"),
        new KeyValuePair<string, string>("Custom/FrostShaderCharacter", "Custom/FrostShaderCharacterAlpha"),
        new KeyValuePair<string, string>("Shader Forge/CharacterShader", "Shader Forge/CharacterShaderAlpha"),
    };

    public abstract void SetTargetPoint(MoveData data);

    public abstract void StartTask(TaskData taskData);

    public bool ForceAngle
    {
        get { return forceAngle; }
        // Turning forcing off also clears forcingAngle. Because SetAngleForce skips a value of 0,
        // an angle of exactly 0 can't be forced.
        set
        {
            if (value == false)
            {
                forcingAngle = 0;
            }
            forceAngle = value;
        }
    }
    
    protected bool StopAgent
    {
        get { return stopAgent; }
        set
        {
            // The agent is stopped or resumed only when the value actually changes.
            if (stopAgent == value)
                return;
            stopAgent = value;
            if (stopAgent)
                Agent.Stop();
            else
                Agent.Resume();
        }
    }
    /// <summary>
    /// Example: walkPriority 10 for the third squad member (index 2) gives an avoidance priority of
    /// 12 while moving.
    /// </summary>
    protected virtual int Priority { get { return (Goes ? walkPriority : idlePriority) + R.game.world.squad.Characters.IndexOf(Entity); } }

    public float AgentRadius { get; private set; }
    public bool IsBusyByAnomaly = false;
    public bool IsVisible { get; private set; }
    public HeroNetworkController NetCtrl { get; private set; } //MP
    public AnomalyEffectApplier EffectsApplier { get; protected set; }
    public AnomalyLights ALights { get; private set; }
    public QTEDialogWindow MakingDecision { get; private set; }
    public INavMeshAgent Agent { get; protected set; }
    public Ammunition Ammo { get; private set; }
    public ITaskHolder Holder { get { return Entity; } }
    public TaskLocator Locator { get; private set; }
    public GameObject Model { get; protected set; }
    public GameObject ModelMesh { get; protected set; }
    public GameObject NewModel { get; protected set; }
    public InteractionPoint[] Points { get; private set; }
    public CharacterEntity Entity { get; private set; }
    public Animator Animator { get; private set; }
    /// <summary>
    /// The last corner of the last queued segment, or the agent's destination when nothing is
    /// queued.
    /// </summary>
    public Vector3 Destination { get { return !paths.Any() ? Agent.destination : paths.Last().corners.Last(); } }

    public CharacterState.StateType CurrentState
    {
        get
        {
            // The state reads as Idle with no animator, or before any state has been entered.
            return Animator == null ||
                currentState == null
                    ? CharacterState.StateType.Idle
                    : currentState.State;
        }
    }

    public CharStateConfig CurrentConfig{ get { return currentState != null ? currentState.Config : null; } }
    public bool IsThisSelected { get { return this == InputController.CurrentCharacter; } }
    /// <summary>
    /// A character can also be selected while its animator is being copied to a new model.
    /// </summary>
    public bool CanSelect { get { return currentState != null && currentState.CanSelect || copyAnimatorCoroutine != null; } }
    public bool CanControl { get { return currentState != null && currentState.CanControl; } }
    public bool CanMove { get { return currentState != null && currentState.CanMove; } }
    /// <summary>
    /// A character counts as fallen when dead, anabiotic, carried or disappearing.
    /// </summary>
    public bool IsFallen { get { return currentState is CharacterDeadState || currentState is CharacterAnabiosisState || CurrentState == CharacterState.StateType.Carried || CurrentState == CharacterState.StateType.Disappear; } }
    public bool IsDead { get { return currentState is CharacterDeadState; } }
    public bool IsHero { get { return this is Hero; } }
    /// <summary>
    /// Carried characters count as in anabiosis as well.
    /// </summary>
    public bool IsInAnabiosis { get { return CurrentState == CharacterState.StateType.Anabiosis || CurrentState == CharacterState.StateType.Carried; } }
    public bool ShouldTakeFlashlight
    {
        get
        {
            // A flashlight is wanted only outside the alien ship, when the accessory is a cursor
            // flashlight and the character is outside any room or the room light is off.
            return
                !R.game.world.isCurrentZoneAlienShip &&
                Ammo.AccessoryObj is CursorFlashlight &&
                (Entity.CurrentRoom == null || !Entity.CurrentRoom.IsLightOn);
        }
    }
    public bool HasFlashlight
    {
        get
        {
            // Reads as false until the animator has initialised.
            return Animator.isInitialized && Animator.GetFloat("hasFlashlight") > 0;
        }
        set
        {
            if (Animator == null) return;
            // Turning it on weights LeftHand while running and Flashlight while walking, as
            // ControlMoveAnim does later. Turning it off clears both layers.
            if (value)
            {
                Animator.SetLayerWeight(leftHandLayer, IsRunning ? 1 : 0);
                Animator.SetLayerWeight(hasFlashlightLayer, IsRunning ? 0 : 1);
            }
            else
            {
                Animator.SetLayerWeight(leftHandLayer, 0);
                Animator.SetLayerWeight(hasFlashlightLayer, 0);
            }

            Animator.SetFloat("hasFlashlight", value ? 1 : 0);
        }
    }
    public bool IsBusy
    {
        get { return Entity.ActiveTask != null || !CanMove || !CanControl || InputController.IsInventoryOpen; }
    }
    public float CurrentTaskAngle { get; set; }
    public float Angle
    {
        // Angle is offset by 90 from the transform's yaw: a y rotation of 90 reads as 0, and
        // setting 0 writes 90.
        get { return transform.eulerAngles.y - 90; }
        set { transform.eulerAngles = Vector3.up * (value + 90); }
    }
    public virtual float CurrentSpeed
    {
        // Example: a run speed of 4 with a speed modifier of 0.5 gives 2.
        get { return (IsRunning ? runSpeed : walkSpeed) * Entity.speedModifier; }
    }
    public bool IsSelectable
    {
        get { return gameObject.GetComponent<Collider>().enabled; }
        // The collider's enabled flag marks selectability. A change also switches the anomaly
        // lights, and enabling refreshes the contour and lays an anabiotic character down again.
        set
        {
            var coll = gameObject.GetComponent<Collider>();
            if (coll.enabled == value)
                return;
            coll.enabled = value;
            ALights.SetActive(value);
            if (value)
            {
                Locator.RefreshContour();
                if (IsInAnabiosis)
                    SetColliderAngle(90f);
            }
        }
    }
    /// <summary>
    /// Without a network controller, or outside multiplayer, the character is always local.
    /// </summary>
    public virtual bool IsLocalPlayer { get { return NetCtrl == null || !R.game.IsMultiPlayer || NetCtrl.photonView.isMine; } }
    public CharacterInteractionAnimationsType TaskAnimationType
    {
        get
        {
            // The animator stores the task animation as an index into the configured type names.
            // Any index out of range reads as none.
            int value = Animator.GetInteger("taskAnimationEnum");
            var animations = B.gameSettings.tagSettings.TaskAnimationTypes;
            if (value >= 0 && value < animations.Length)
                return new CharacterInteractionAnimationsType { name = animations[value] };
            return CharacterInteractionAnimationsType.none;
        }
        set
        {
            Animator.SetInteger("taskAnimationEnum", B.gameSettings.tagSettings.TaskAnimationTypes.FindIndex(animation => animation == value.name));
            // Setting the value directly cancels a pending WaitForAnimatorInitialized, so the
            // later write can't overwrite it.
            if (waitForAnimInit != null)
            {
                StopCoroutine(waitForAnimInit);
                waitForAnimInit = null;
            }
        }
    }
    public virtual bool Fear
    {
        get
        {
            return Animator.GetFloat("fear") > 0;
        }
        set
        {
            // A new value stops the running blend and starts a new one from the parameter's
            // current value.
            if (fearCoroutine != null)
                StopCoroutine(fearCoroutine);
            fearCoroutine = StartCoroutine(AnimFloatCoroutine("fear", value ? 1 : 0, fearCoroutine));
        }
    }

    public bool Freeze
    {
        get
        {
            return Animator.GetFloat("freeze") > 0;
        }
        set
        {
            if (freezeCoroutine != null)
                StopCoroutine(freezeCoroutine);
            freezeCoroutine = StartCoroutine(AnimFloatCoroutine("freeze", value ? 1 : 0, freezeCoroutine));
        }
    }
    public bool Attack
    {
        get
        {
            return Animator.GetFloat("attack") > 0;
        }
        set
        {
            if (attackCoroutine != null)
                StopCoroutine(attackCoroutine);
            attackCoroutine = StartCoroutine(AnimFloatCoroutine("attack", value ? 1 : 0, attackCoroutine));
        }
    }

    public Character Carrier { get; private set; }
    public ITaskLocatorHolder Carried
    {
        get { return carried; }
        private set
        {
            // The previous load is released first: a character loses its Carrier link, and a prop
            // becomes static again with its NavMeshObstacles enabled.
            if (carried is Character)
            {
                ((Character)carried).Carrier = null;
            }
            else if (carried != null)
            {
                var mbHero = (MonoBehaviour)carried;
                mbHero.gameObject.SetStaticRecursively(true);
                mbHero.GetComponentsInChildren<NavMeshObstacle>().ForEach(o => o.enabled = true);
            }

            this.carried = value;

            if (carried is Character)
            {
                ((Character)carried).Carrier = this;
            }
            else if (carried != null)
            {
                // A new prop is made non-static and its obstacles are disabled while it is
                // carried.
                var mb = (MonoBehaviour)carried;
                mb.gameObject.SetStaticRecursively(false);
                mb.GetComponentsInChildren<NavMeshObstacle>().ForEach(o => o.enabled = false);
            }
            SetCarryAnimations(value != null);
        }
    }

    public bool SetCharacterState(CharacterState state, CharStateConfig newConfig = null)
    {
        // Re-entering the same state without a config is ignored. With a config, exit and enter
        // actions run again.
        if (currentState == state && newConfig == null)
            return false;

        if (currentState != null)
            Entity.HandleActions(currentState.OnExitActions);

        R.game.regime.NetLog(string.Format("{0} changed state from {1} to {2}",
            Entity.Description.name,
            currentState != null ? currentState.StateName : "(null)",
            state != null ? state.StateName : "(null)"));

        currentState = state;
        if (currentState != null && newConfig != null)
            currentState.Init(newConfig);

        // The task sync runs after the switch and before the new state's enter actions.
        AddTaskIfNeeded(currentState);

        if (currentState != null)
            Entity.HandleActions(currentState.OnEnterActions);

        return true;
    }

    public bool IsInFlashlight(Vector2 point, float distance)
    {
        var flashlight = Ammo.AccessoryObj as CursorFlashlight;
        if (flashlight == null || !HasFlashlight || IsFallen)
            return false;

        var lightTransform = flashlight.Model.transform;
        var origin = new Vector2(lightTransform.position.x, lightTransform.position.z);
        var forward = new Vector2(lightTransform.forward.x, lightTransform.forward.z);
        var toPoint = point - origin;
        // Works in the XZ plane. Example: a LightAngle of 60 accepts points within 30 degrees of
        // the beam's forward direction and closer than distance; both limits are exclusive.
        var angle = Mathf.Acos(Vector2.Dot(forward.normalized, toPoint.normalized)) * Mathf.Rad2Deg;
        return toPoint.sqrMagnitude < distance * distance && angle < flashlight.LightAngle / 2f;
    }

    private GameObject GetCurrentModel()
    {
        // While Model is hidden and NewModel exists, NewModel is the one that gets shaders and
        // layers.
        return Model.activeSelf || NewModel == null ? Model : NewModel;
    }

    public void ChangeShadersTranparency(bool transparency)
    {
        var renderers = GetCurrentModel().GetComponentsInChildren<Renderer>();
        foreach (var renderer in renderers)
        {
            foreach (var pair in alphaShaders)
            {
                var from = transparency ? pair.Key : pair.Value;
                var to = transparency ? pair.Value : pair.Key;
                // Renderer.material gives each renderer its own material instance, so only this
                // character's shaders change.
                if (renderer.material.shader.name == from)
                    renderer.material.shader = Shader.Find(to);
            }
        }
    }

    private void UpdateRoomLayer()
    {
        var layer = ShapeGenerator.GetCharRoomLayer(Entity.room == null ? null : Entity.room.Shape);
        GetCurrentModel().SetLayerRecursively(LayerMask.NameToLayer(layer));
        // Recording the room lets UpdateTime set the layer again only when the entity changes
        // room.
        currentRoom = Entity.room;
    }

    void AddTaskIfNeeded(CharacterState state)
    {
        if (state == null || state.Tasks == null || state.Tasks.Count == 0)
            return;

        TaskInstance savedItemTask = null;

        ItemInstance instance;
        // The task used by the entity's item is set aside, so it neither causes a rebuild nor gets
        // lost in one.
        if (Entity.Items.ItemTasks.TryGetValue(Entity, out instance))
        {
            savedItemTask = Entity.Tasks
                .FirstOrDefault(t => t.task == instance.item.UseTask);
        }
        var entityTasks = savedItemTask == null
            ? Entity.Tasks
            : Entity.Tasks.Except(Enumerable.Repeat(savedItemTask, 1));

        // Example: state tasks {A, B} and entity tasks {A, B, item task} compare as equal after
        // the item task is excluded, so nothing changes. A count or content mismatch rebuilds the
        // list from the state and adds the item task back.
        if (state.Tasks.Count != entityTasks.Count() ||
            !state.Tasks.All(task => entityTasks.Any(t => t.task == task)))
        {
            Entity.Tasks.Clear();
            foreach (var task in state.Tasks)
            {
                Entity.Tasks.Add(new TaskInstance(task, Entity));
            }

            if (savedItemTask != null)
                Entity.Tasks.Add(savedItemTask);

            Locator.RebuildTasksAnyway(Entity.Tasks);
        }
    }

    IEnumerator AnimFloatCoroutine(string param, float target, Coroutine coroutine)
    {
        var time = 0f;
        var start = Animator.GetFloat(param);
        do
        {
            time += Time.deltaTime;
            // With animSmoothTime 0 the ratio is 1 and the target is reached on the first frame;
            // Mathf.Lerp clamps ratios above 1.
            var ratio = animSmoothTime > 0 ? time / animSmoothTime : 1;
            Animator.SetFloat(param, Mathf.Lerp(start, target, ratio));
            yield return null;
        }
        while (time < animSmoothTime);

        coroutine = null;
    }

    public virtual void UpdateTime(double time)
    {
        if (currentRoom != Entity.room)
        {
            UpdateRoomLayer();
        }
    }

    protected void Update()
    {
        OnUpdate();
        UpdatePriority();
        UpdateHealthVisual();
        UpdateAnomalyWarningVisual();
        SetAngleForce();
        SyncVerticalAngle();
    }

    protected virtual void SyncVerticalAngle()
    {
    }

    private void SetAngleForce()
    {
        if (forceAngle && forcingAngle != 0)
            Angle = forcingAngle;
    }

    public virtual void StartIntercom(TaskData interData, string message)
    {
    }

    public virtual void RepairItem(ItemData repairData)
    {
    }

    public virtual void AttachOuterwear(TaskData netData)
    {
    }

    protected virtual void OnUpdate()
    {
    }

    private void UpdatePriority()
    {
        if (Agent == null)
            return;

        // The agent's radius is 0 while idle and the stored radius while moving.
        if (Agent.radius == AgentRadius && !Goes)
            Agent.radius = 0;
        else if (Agent.radius != AgentRadius && Goes)
            Agent.radius = AgentRadius;

        Agent.avoidancePriority = Priority;
    }

    private void UpdateHealthVisual()
    {
        if (damageIcon != null)
            return;

        // Example: with a threshold of 3, a total of -3.2 shows an icon and resets the sum, while
        // -2.9 doesn't. No new icon appears while one exists.
        if (healthPerSecond >= 0 || Mathf.Abs(healthPerSecond) < decreaseHealthWarning)
            return;

        healthPerSecond = 0;
        damageIcon = DamageIcon.New(gameObject);
        OnDamageIconAppears();
    }

    private void UpdateAnomalyWarningVisual()
    {
        // Example: a value of 2 moves the warning from 0 to 1 in half a second.
        var step = Time.deltaTime * B.gameSettings.visual.Frozen.CameraAnomalyWarningTimeSec;
        visualAnomalyWarningValue = Mathf.MoveTowards(visualAnomalyWarningValue, visualAnomalyWarningEnable ? 1 : 0, step);
    }

    protected virtual void OnDamageIconAppears()
    {
    }
}
