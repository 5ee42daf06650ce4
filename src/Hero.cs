using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UniLinq;
using DG.Tweening;
using Balance;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class Hero : Character
{
    #region Constans
    /// <summary>
    /// FrostJacket stops adding to a material's _FrostFactor once the value read from it is at or
    /// above this; for example, at 0.975 nothing more is added.
    /// </summary>
    private const float frostConst = 0.97f;
    /// <summary>
    /// FrostJacket stops subtracting from _FrostFactor once the value read is at or below this.
    /// </summary>
    private const float defrostConst = 0.01f;
    /// <summary>
    /// Used as the long side of the trigger boxes that ChooseCoolPositionToDie and
    /// ShiftTargetFromProps test for overlaps: the z size of the box pitched to lie flat, and the y
    /// size of the upright waypoint box.
    /// </summary>
    private const float almostRoofHeightTwice = 5.2f;
    /// <summary>
    /// Format string whose {0} takes the hero's entity name. It is logged when no interaction point
    /// is left to try.
    /// </summary>
    private const string noPointsRemain = "Hero {0} has invalid destination because no one interaction point is reachable.";
    /// <summary>
    /// Animator integer parameter for the turn layer: SwitchOnAnimation sets it to 1 or -1 for the
    /// side, and SwitchOffAnimation sets it to 0.
    /// </summary>
    private const string turnRightInt = "turnRight";
    /// <summary>
    /// Used as a 90-degree angle in several places: the pitch of the lying placeholder, the cursor
    /// threshold that starts a turn animation, the model yaw for a sideways gait, and the offset in
    /// DeltaModelAngleToCursor.
    /// </summary>
    private const float flashlightMaxScatter = 90f;
    #endregion

    /// <summary>
    /// Returned by Priority instead of the base priority while this hero is selected and moving.
    /// </summary>
    [SerializeField] int selectedPriority;
    /// <summary>
    /// Bone names are looked up recursively under Model. When a bone is not found, the hero's own
    /// transform is used instead.
    /// </summary>
    [SerializeField] string headBone;
    [SerializeField] string jacketBone;
    [SerializeField] string sweaterBone;
    [SerializeField] string modelBone;
    [SerializeField] GameObject modelBreath;
    /// <summary>
    /// Paired by index with footBones. FootSpawnersInit loops over footBones.Length, so this array
    /// needs at least that many entries.
    /// </summary>
    [SerializeField] GameObject[] footSpawners;
    [SerializeField] string[] footBones;

    /// <summary>
    /// Radius around the hero, in world units, within which the mouse makes a selected hero follow
    /// it. ShouldFollowMouse compares it squared.
    /// </summary>
    [SerializeField] float distToFollowMouse;
    /// <summary>
    /// Tolerance in degrees that CurrentSpeed uses to decide whether the cursor direction allows
    /// running.
    /// </summary>
    [SerializeField] float runAngleToMouse;
    [SerializeField] GameObject modelSelectionCircle;
    [SerializeField] SpriteRenderer redCircle;

    /// <summary>
    /// Maximum distance between heroes for item exchange. CanShareWithHero compares it squared.
    /// </summary>
    [SerializeField] float distanceToExchange;

    /// <summary>
    /// Holds one instantiated UI button per hero currently eligible for exchange.
    /// PrepareButtonsToExchange adds and removes entries each frame and destroys the button of
    /// every entry it drops.
    /// </summary>
    Dictionary<CharacterEntity, Button> heroesToExchange = new Dictionary<CharacterEntity, Button>();

    /// <summary>
    /// While the Warmth stat is below this, OnUpdate shows the breath effect, plays the breath
    /// sound and sets Freeze.
    /// </summary>
    [SerializeField] float warmTemperature;

    /// <summary>
    /// Eased every frame by UpdateCameraFrost toward a transparency derived from the current room's
    /// temperature.
    /// </summary>
    public float cameraFrostValue;

    /// <summary>
    /// Handle of the running ChooseCoolPositionToDie coroutine. OnSetColliderAngle starts a new one
    /// only while this is null, and the coroutine clears it when it finishes.
    /// </summary>
    Coroutine choosePositionToDie;

    CharacterHighlight highlight;
    GameObject modelBreathInstance;
    TaskLighter taskLighter;
    AudioSource breathAudioSource;
    SoundConfig breathSounds;
    AudioSource snoreAudioSource;
    SoundConfig snoreSounds;
    /// <summary>
    /// Backing field for RoofClicked. Assign it only through the property, so the room event
    /// subscription stays balanced.
    /// </summary>
    RoofTile roofClicked;
    RoomEntity targetRoom;

    public int HotKey { get; private set; }
    GameObject chemicalProtection;

    /// <summary>
    /// The setter moves the OnReached subscription from the previous roof tile's room to the new
    /// one, so at most one room calls SetTargetPointOnFloor. Assigning null only unsubscribes.
    /// </summary>
    RoofTile RoofClicked
    {
        get { return roofClicked; }
        set
        {
            if (roofClicked != null) roofClicked.Room.OnReached -= SetTargetPointOnFloor;
            roofClicked = value;
            if (roofClicked != null) roofClicked.Room.OnReached += SetTargetPointOnFloor;
        }
    }

    /// <summary>
    /// World point where the roof was hit. SetTarget places the marker here instead of at the floor
    /// destination while RoofClicked is set.
    /// </summary>
    Vector3 roofClickedPos;

    public ItemsPoolComponent ItemsPool { get; private set; }

    /// <summary>
    /// Set after SetTargetPoint already prepared a path and played its click, or after
    /// OnInvalidDestination recovered a path. While it is set, SetTarget leaves the marker's active
    /// state alone, UpdateAgentSound plays no click, and a failed SetNewDestinationPoint passes no
    /// sound request.
    /// </summary>
    bool avoidResetTarget;
    /// <summary>
    /// Prevents overlapping damage sounds. DamageSoundStop clears it after the clip length returned
    /// by PlaySound.
    /// </summary>
    bool damageSoundPlays;
    /// <summary>
    /// Cleared by ResetAnimBeforeMoving before every new destination. While it is true, a stalled
    /// path goes through OnInvalidDestination's new-room branch, which re-paths the heroes heading
    /// to the same room.
    /// </summary>
    public bool NewRoomReached { get; set; }

    /// <summary>
    /// True when the hero is Busy without an active task and holds a flashlight. In that state
    /// SetTargetPoint prepares the path at once instead of waiting for CanMove.
    /// </summary>
    public bool TakeFlashlight
    {
        get { return CurrentState == CharacterState.StateType.Busy && Entity.ActiveTask == null && HasFlashlight; }
    }

    /// <summary>
    /// Running needs the base condition plus being outdoors or in a lit room, so a hero in a dark
    /// room walks.
    /// </summary>
    public override bool IsRunning
    {
        get { return base.IsRunning && (Entity.CurrentRoom == null || Entity.CurrentRoom.IsLightOn); }
    }

    float counterFrost;
    float counterDefrost;

    /// <summary>
    /// Under manual control, the selected hero counts as going even when the base check says
    /// otherwise.
    /// </summary>
    public override bool Goes
    {
        get { return base.Goes || IsThisSelected && InputController.IsManualControl; }
    }

    public bool ShouldFollowMouse
    {
        get
        {
            // No hero follows the mouse during a zone transition.
            if (SceneObj<GamePanel>.SceneInstance.NextZoneTransition) return false;

            // Squared distances avoid a square root. For example, with distToFollowMouse = 2 the
            // mouse must be closer than 2 units.
            bool mouseOnHero = (transform.position - InputController.MouseWorldPos).sqrMagnitude < distToFollowMouse * distToFollowMouse;
            // && binds tighter than ||, so this reads as (selected and mouse near) or not local. A
            // hero controlled from another client passes this test regardless of the mouse.
            bool result = IsThisSelected && mouseOnHero || IsLocalPlayer == false;

            // Following also needs: not running, holding a flashlight, not moving while in Fear,
            // not carried, and not held by an anomaly.
            return result && !IsRunning && HasFlashlight && (!Fear || !Goes) && Carried == null && Entity.Instance.IsBusyByAnomaly == false;
        }
    }

    Transform jacket;
    Transform model;
    Transform sweater;

    public override float CurrentSpeed
    {
        get
        {
            // Runs when the cursor angle is within runAngleToMouse of 180 degrees, or whenever the
            // hero is not following the mouse. Example: delta 170 with runAngleToMouse 20 gives
            // |170 - 180| = 10 < 20, so run speed applies if IsRunning.
            bool running = Mathf.Abs(Mathf.Abs(DeltaAngleToCursor) - 180) < runAngleToMouse || !ShouldFollowMouse;

            // speedModifier scales whichever of the two speeds was chosen.
            return (IsRunning && running ? runSpeed : walkSpeed) * Entity.speedModifier;
        }
    }

    /// <summary>
    /// Reads and writes the SphereCollider on the task lighter found in OnModelInit, so it must not
    /// be used before OnModelInit.
    /// </summary>
    public float TaskLighterRadius
    {
        get { return taskLighter.GetComponent<SphereCollider>().radius; }
        set { taskLighter.GetComponent<SphereCollider>().radius = value; }
    }

    /// <summary>
    /// Stored as the animator float "flashlightAngle" rather than in a field.
    /// </summary>
    public float FlashlightAngle
    {
        get { return Animator.GetFloat("flashlightAngle"); }
        set { Animator.SetFloat("flashlightAngle", value); }
    }

    protected override int Priority
    {
        get { return !IsThisSelected || !Goes ? base.Priority : selectedPriority; }
    }


    public HeroDestinationMarker Target { get; private set; }

    /// <summary>
    /// Subscribes to static input events. DestroySelf removes both handlers, and the two must stay
    /// paired, or the static events keep calling into a destroyed hero.
    /// </summary>
    void Awake()
    {
        InputController.OnSwitchManualControl += SwitchManualControl;
        InputController.OnCharacterManualControl += ManualControl;
    }

    protected override void DestroySelf()
    {
        // In multiplayer, a disconnected entity first cancels its task, drops what it carries,
        // detaches outerwear and pouches all items, before its input hooks are removed.
        if (R.game != null && R.game.IsMultiPlayer == true)
        {
            if (Entity.entityIsDisconected)
            {
                Entity.CancelTask(false);
                DropWhenDestroy();
                Entity.Ammo.StartDetachOuterwear(null);
                ItemsPoolComponent.PutInPouchAllItems(this);
            }
        }
        InputController.OnSwitchManualControl -= SwitchManualControl;
        InputController.OnCharacterManualControl -= ManualControl;
        InputController.RemoveCharacterButton(this);
        // The drum icon is removed only in single player, and only while a GamePanel exists.
        if (SceneObj<GamePanel>.SceneInstanceSilent != null && R.game != null && R.game.IsMultiPlayer == false)
        {
            SceneObj<GamePanel>.SceneInstance.Drum.RemoveIcon(this);
        }
    }

    void UpdateCameraFrost()
    {
        // Outside any room, the settings' minimum frozen temperature is used, so the camera frosts
        // toward the coldest value.
        var room = Entity.CurrentRoom;
        var frostSettings = B.gameSettings.visual.Frozen;

        float temperature = room != null ? room.Temperature : frostSettings.FrozenMinTemperature;
        temperature = frostSettings.TransparanseByTemperature(temperature);

        // The step makes a full 0 to 1 change take CameraFrozenTime seconds. For example,
        // CameraFrozenTime 2 and deltaTime 0.02 give 0.01 per frame.
        float step = Time.deltaTime / frostSettings.CameraFrozenTime;
        cameraFrostValue = Mathf.MoveTowards(cameraFrostValue, temperature, step);
    }

    protected override void OnUpdate()
    {
        // Agent pathing runs only outside manual control. In manual mode, movement comes through
        // the ManualControl event handler instead.
        if (!InputController.IsManualControl && CanMove)
        {
            AgentControl();
            UpdateAgentTask();
        }

        if (modelBreathInstance != null && !IsFallen)
        {
            bool breath = Entity.stats[Balance.StatType.Warmth].value < warmTemperature;
            modelBreathInstance.SetActive(breath);

            // The breath sound also needs the scheduler to be running, while the visual breath
            // follows warmth alone.
            ActivateBreathSound(breath && R.game.scheduler.IsStopped() == false);

            // A carried hero keeps whatever Freeze value it had.
            if (Carried == null)
                Freeze = breath;
        }

        if (IsFallen)
        {
            Destroy(breathAudioSource);
        }

        // These run every frame, whether or not the hero moves.
        FrostJacket();
        modelSelectionCircle.SetActive(IsThisSelected && CanMove && IsVisible);

        ActivateSnoreSound();
        PrepareButtonsToExchange();
        UpdateCameraFrost();

        // The red selection circle tracks whether a damage icon currently exists.
        redCircle.SetActive(damageIcon != null);
    }

    protected override void OnDamageIconAppears()
    {
        // The red blink happens on every damage icon, even while the damage sound is still
        // playing.
        SceneObj<GamePanel>.SceneInstance.BlinkHeroRedBack(this, true);
        if (damageSoundPlays) return;
        damageSoundPlays = true;

        // The sound is chosen by the description's isWomen flag. Invoke resets the guard after the
        // clip's returned duration.
        SoundConfig sound = !Entity.Description.isWomen ? B.gameSettings.soundSettings.manDamageSound : B.gameSettings.soundSettings.womanDamageSound;
        float time = AudioSourceCreator.PlaySound(SingletonComponent<SoundManager>.Instance, gameObject, sound, false);
        Invoke(nameof(DamageSoundStop), time);
    }

    void DamageSoundStop()
    {
        damageSoundPlays = false;
    }

    /// <summary>
    /// Resets the frost factor of the jacket and sweater at once, unlike the gradual change in
    /// FrostJacket. Materials without _FrostFactor are skipped.
    /// </summary>
    public void DefrostJacket()
    {
        if (jacket != null)
        {
            var skinnedMesh = jacket.GetComponent<SkinnedMeshRenderer>();
            if (skinnedMesh != null && skinnedMesh.material.HasProperty("_FrostFactor"))
            {
                skinnedMesh.material.SetFloat("_FrostFactor", 0);
            }
        }

        if (sweater != null)
        {
            var skinnedMesh = sweater.GetComponent<SkinnedMeshRenderer>();
            if (skinnedMesh != null && skinnedMesh.material.HasProperty("_FrostFactor"))
            {
                skinnedMesh.material.SetFloat("_FrostFactor", 0);
            }
        }
    }

    /// <summary>
    /// Each frame, every skinned mesh under the model with _FrostFactor gains frost outdoors at
    /// 1/appearSnowTime per second, up to frostConst. Indoors it loses frost at 1/disappearSnowTime
    /// per second, down to defrostConst, but only once EnvironmentTemperature reaches
    /// defrostTemperature. Example: appearSnowTime 10 and deltaTime 0.02 give 0.002 per frame, so 0
    /// reaches 0.97 after about 485 frames.
    /// </summary>
    void FrostJacket()
    {
        // Returns before Entity is assigned, because the room and temperature checks need it.
        if (Entity == null) return;
        bool outOfRoom = Entity.CurrentRoom == null;

        // Looked up every frame, so meshes attached to the model later are included too.
        SkinnedMeshRenderer[] skinMeshRenderers = model.GetComponentsInChildren<SkinnedMeshRenderer>();
        float delta = 0f;

        if (outOfRoom)
        {
            delta = Time.deltaTime / B.gameSettings.jacketSettings.appearSnowTime;
        }

        else
        {
            delta = Time.deltaTime / B.gameSettings.jacketSettings.disappearSnowTime;
        }

        foreach (var mesh in skinMeshRenderers)
        {
            bool meshHaveFrostEffect = mesh.material.HasProperty("_FrostFactor");
            bool meshOutOfRoom = outOfRoom && meshHaveFrostEffect;

            if (!meshHaveFrostEffect)
                continue;

            float currentState = mesh.material.GetFloat("_FrostFactor");

            if (meshOutOfRoom)
            {
                if (currentState >= frostConst)
                {
                    currentState = 1;
                }

                else
                {
                    mesh.material.SetFloat("_FrostFactor", currentState + delta);
                }
            }

            else if (Entity.EnvironmentTemperature >= B.gameSettings.jacketSettings.defrostTemperature)
            {
                if (currentState <= defrostConst)
                {
                    currentState = 0;
                }

                else
                {
                    mesh.material.SetFloat("_FrostFactor", currentState - delta);
                }
            }
        }
    }

    /// <summary>
    /// Creates at most one looping 3D breath source, on the breath effect object, and not while the
    /// hero sleeps. Turning it off destroys the source's game object. It relies on
    /// modelBreathInstance, which OnUpdate checks for null before calling.
    /// </summary>
    void ActivateBreathSound(bool isActive)
    {
        if (isActive)
        {
            if (breathAudioSource == null && breathSounds.clips.Count > 0 && !Entity.IsSleep)
            {
                breathAudioSource = AudioSourceCreator.Create3DAudioSource(modelBreathInstance.gameObject);
                SoundManager.Instance.PlaySound(breathAudioSource, breathSounds, true);
            }
        }
        else
        {
            if (breathAudioSource != null)
            {
                Destroy(breathAudioSource.gameObject);
            }
        }
    }

    /// <summary>
    /// Works like the breath sound, but keyed on sleep, with the source created on the hero itself.
    /// </summary>
    private void ActivateSnoreSound()
    {
        if (Entity.IsSleep)
        {
            if (snoreAudioSource == null && snoreSounds.clips.Count > 0)
            {
                snoreAudioSource = AudioSourceCreator.Create3DAudioSource(gameObject);
                SoundManager.Instance.PlaySound(snoreAudioSource, snoreSounds, true);
            }
        }
        else
        {
            if (snoreAudioSource != null)
            {
                Destroy(snoreAudioSource.gameObject);
            }
        }
    }

    /// <summary>
    /// Rebuilds the exchange buttons only for the selected hero. A hero that is not selected
    /// destroys all of its buttons, so only the selected hero's buttons stay on screen.
    /// </summary>
    void PrepareButtonsToExchange()
    {
        if (!IsThisSelected)
        {
            if (heroesToExchange.Count > 0)
            {
                foreach (var pair in heroesToExchange)
                {
                    Destroy(pair.Value.gameObject);
                }

                heroesToExchange.Clear();
            }

            return;
        }

        var heroes = R.game.world.squad.Heroes;
        var toExchange = heroes.FindAll(CanShareWithHero);
        // ToList materialises the keys to remove before the dictionary is changed in the loop
        // below.
        var remove = heroesToExchange.Keys.Except(toExchange).ToList();

        foreach (var hero in remove)
        {
            Destroy(heroesToExchange[hero].gameObject);
            heroesToExchange.Remove(hero);
        }

        foreach (var hero in toExchange)
        {
            // Buttons that already exist are kept, so a hero who stays eligible does not get a new
            // button every frame.
            if (heroesToExchange.ContainsKey(hero))
                continue;

            Button button = Instantiate(B.res.prefabs.HeroButton.asset);
            heroesToExchange.Add(hero, button);

            ((Image)button.targetGraphic).sprite = (Sprite)hero.Description.icon;
           
            // The cast instance is captured, so the click opens an exchange between this hero's
            // pool and that hero's pool.
            var instance = (Hero)hero.Instance;
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() =>
            {
                SoundManager.Instance.PlaySound(B.gameSettings.soundSettings.buttonClickSound);
                SceneObj<GamePanel>.SceneInstance.ShowExchange(ItemsPool, instance.ItemsPool);
                SoundManager.Instance.PlaySound(B.gameSettings.soundSettings.exchangedWindowCloseSound);
            });

            // The button is placed in the RadialLayout under the inventory button.
            button.SetParent(SceneObj<GamePanel>.SceneInstance.InventoryButton.GetComponentInChildren<RadialLayout>());
        }
    }

    /// <summary>
    /// A hero can share when it is another living hero in the same room, within distanceToExchange,
    /// and has no active task. Example: distanceToExchange 3 and a hero 2.5 away give 6.25 &lt;= 9,
    /// which qualifies.
    /// </summary>
    bool CanShareWithHero(CharacterEntity hero)
    {
        return hero != Entity && !hero.Instance.IsFallen && hero.room == Entity.room
            && (hero.Instance.transform.position - transform.position).sqrMagnitude <= distanceToExchange * distanceToExchange
            && hero.ActiveTask == null;
    }
    /// <summary>
    /// Each equipped piece is added to Items and then attached through the last index. This relies
    /// on AddItems appending at the end. Default outerwear is not added.
    /// </summary>
    protected override void OnAmmunitionInit()
    {
        if (Entity.CurrentOuterwear != null && Entity.CurrentOuterwear != B.worldGeneration.DefaultOuterwear)
        {
            var _outerwear = new ItemInstance(Entity.CurrentOuterwear, 1);
            Entity.Items.AddItems(_outerwear);
            Ammo.StartAttachOuterwear(Entity.Items[Entity.Items.ItemsCount - 1], Entity.Items, true);
        }

        if (Entity.CurrentToolWeapon != null)
        {
            Entity.Items.AddItems(Entity.CurrentToolWeapon);
            Ammo.AttachToolWeapon(Entity.Items[Entity.Items.ItemsCount - 1]);
        }

        if (Entity.CurrentAccessory != null)
        {
            var accessory = new ItemInstance(Entity.CurrentAccessory, 1);
            Entity.Items.AddItems(accessory);
            Ammo.AttachAccessory(Entity.Items[Entity.Items.ItemsCount - 1]);
        }
    }

#region Init

    void BreathInit()
    {
        // Returns when there is no breath prefab or no head bone name.
        if (modelBreath == null || headBone == null) return;
        // The effect is parented to the head bone, or to the hero when the bone is missing, with a
        // zeroed local pose so it sits at the bone.
        var headTransform = Model.transform.FindChildRecursively(headBone) ?? transform;
        modelBreathInstance = Instantiate(modelBreath);
        modelBreathInstance.SetParent(headTransform);
        modelBreathInstance.transform.localPosition = Vector3.zero;
        modelBreathInstance.transform.localEulerAngles = Vector3.zero;
    }

    void FootSpawnersInit()
    {
        // Returns when either array is missing.
        if (footSpawners == null || footBones == null)
        {
            return;
        }

        for (int i = 0; i < footBones.Length; i++)
        {
            string footBone = footBones[i];
            var boneTransform = Model.transform.FindChildRecursively(footBone) ?? transform;
            var ft = Instantiate(footSpawners[i]);
            // worldPositionStays false keeps the prefab's own local offset relative to the foot
            // bone.
            ft.transform.SetParent(boneTransform.transform, false);
            // Gives each spawner a back-reference to this hero.
            ft.GetComponent<FootStepSpawner>().character = this;
        }
    }

    /// <summary>
    /// The albedo and frost albedo are always replaced. A normal map is replaced only when the
    /// config supplies one, so otherwise the previous map stays on the material.
    /// </summary>
    public void ChangeJacket(Outerwear outerwear)
    {
        if (Entity == null) return;
        Transform jacketTransform = Model.transform.FindChildRecursively(jacketBone) ?? transform;
        var jacketMeshRenderer = jacketTransform.GetComponent<SkinnedMeshRenderer>();

        if (jacketMeshRenderer != null)
        {
            jacketMeshRenderer.material.SetTexture("_Albedo", Entity.Description.jacketConfig.GetJacketTexture(outerwear));
            jacketMeshRenderer.material.SetTexture("_FrostAlbedo", Entity.Description.jacketConfig.GetSnowTexture(outerwear));
            var normalMap = Entity.Description.jacketConfig.GetNormalMap(outerwear);
            if (normalMap != null)
            {
                jacketMeshRenderer.material.SetTexture("_NormalMap", normalMap);
            }

            normalMap = Entity.Description.jacketConfig.GetFrostNormalMap(outerwear);
            if (normalMap != null)
            {
                jacketMeshRenderer.material.SetTexture("_FrostNormalMap", normalMap);
            }
        }

        else
        {
            // Also reached when the bone is missing and the fallback transform has no
            // SkinnedMeshRenderer.
            LogModule<LogModuleConfigs.Global>.e("jacketBone not found");
        }
    }

    public void AddHeroToSquad()
    {
        // For the local player, the hero's own items are merged into the squad collection, unless
        // the two are already the same object.
        if (IsLocalPlayer)
        {
            if (Entity.Items != null && Entity.Items != R.game.world.squad.Items)
            {
                foreach (ItemInstance item in Entity.Items.ReadableItems)
                {
                    R.game.world.squad.Items.AddItems(item, true);
                }
            }

            // After merging, a multiplayer selection makes the squad use the hero's collection.
            // Otherwise the hero takes the squad's collection, so both refer to one item list.
            if(MainMenuScene.MultiplayerSelected)
            {
                R.game.world.squad.Items = Entity.Items;
            } else
                Entity.Items = R.game.world.squad.Items;
        }
        if (R.game != null && R.game.IsMultiPlayer == true)
            HotKey = PhotonNetwork.room.GetProperty<int>((this.Entity.Description.name)) + 1;
        else
            HotKey = -1;
        // The pool is rebuilt after Items may have been replaced above, so it wraps the shared
        // collection.
        CtorItemsPoolComponent();
        Entity.IsInSquad = true;
        SetDrumIcon();
        InputController.AddCharacterButton(this);
    }

    /// <summary>
    /// Returns when the description has no chemical protection or its asset is null.
    /// </summary>
    void InitChemicalProtection()
    {
        if (Entity.Description.chemicalProtection == null)
        {
            return;
        }

        if (Entity.Description.chemicalProtection.asset == null)
        {
            return;
        }

        // The suit is instantiated under Model, and its skinned meshes are rebound to the hero's
        // skeleton root named anim_globalMove01. The suit's own copy of that root is then
        // destroyed, so only the hero's bones drive it. The model must contain that bone.
        var anim_globalMove01 = Model.transform.FindChildRecursively("anim_globalMove01").gameObject;
        chemicalProtection = Instantiate(Entity.Description.chemicalProtection.asset);
        chemicalProtection.SetParent(Model);
        chemicalProtection.transform.localPosition = Vector3.zero;
        chemicalProtection.transform.localRotation = Quaternion.identity;
        SkinnedMeshRenderer[] sharedMeshRenderer = chemicalProtection.GetComponentsInChildren<SkinnedMeshRenderer>();
        sharedMeshRenderer.ForEach(skm => InheritSkinnedMeshPose.CopyBones(skm, anim_globalMove01));
        var start_bone = chemicalProtection.transform.FindChildRecursively("anim_globalMove01").gameObject;
        Destroy(start_bone);
        chemicalProtection.name = "ChemicalProtection";
    }

    protected override void OnModelInit()
    {
        taskLighter = GetComponentInChildren<TaskLighter>(true);
        // The Ignore Raycast layer keeps the task lighter's trigger sphere out of default raycasts
        // such as the mouse hit test.
        taskLighter.gameObject.SetLayerRecursively("Ignore Raycast");
        taskLighter.Holder = this;
        // This default radius may be overridden in OnInitialize when the entity stores a nonzero
        // radius.
        TaskLighterRadius = B.worldGeneration.aroundVisibleDistance;
        highlight = GetComponent<CharacterHighlight>();
        InitChemicalProtection();
    }

    protected override void OnAnimatorInit()
    {
        // Cached for SwitchOnAnimation and SwitchOffAnimation.
        turnLayer = Animator.GetLayerIndex("Turn");
    }

    protected override void OnInitialize(bool appearance)
    {
        // A hero that is only appearing does not join the squad here.
        if (!appearance)
        {
            AddHeroToSquad();
        }

        BreathInit();
        FootSpawnersInit();

        // These bones feed DefrostJacket and FrostJacket. Each falls back to the hero's transform
        // when missing.
        jacket = Model.transform.FindChildRecursively(jacketBone) ?? transform;
        model = Model.transform.FindChildRecursively(modelBone) ?? transform;
        sweater = Model.transform.FindChildRecursively(sweaterBone) ?? transform;

        // Runs even when AddHeroToSquad already built the pool. The component is reused and
        // rebound to the current Items.
        CtorItemsPoolComponent();

        if (Entity.TaskLighterRadius != 0) TaskLighterRadius = Entity.TaskLighterRadius;

        // Target must exist before RemoveSelection, which deactivates it and uses highlight from
        // OnModelInit.
        Target = Instantiate(B.worldGeneration.CharacterTarget.asset);
        RemoveSelection();

        Balance.GameSettings.SoundSettings soundSettings = B.gameSettings.soundSettings;
        // Breath and snore clips are chosen by the description's isWomen flag.
        breathSounds = !Entity.Description.isWomen ? soundSettings.mensBreathSounds : soundSettings.womensBreathSounds;
        snoreSounds = !Entity.Description.isWomen ? soundSettings.mensSnoreSounds : soundSettings.womensSnoreSounds;
    }

    /// <summary>
    /// The flashlight returns through FlashlightOnStateIdle, which waits for the Idle state.
    /// </summary>
    protected override void OnReanimate()
    {
        if (modelBreathInstance != null)
        {
            modelBreathInstance.SetActive(true);
        }

        FlashlightOn();
    }

    protected override void OnAnabiosis()
    {
        if (modelBreathInstance != null)
        {
            modelBreathInstance.SetActive(false);
        }

        // Entering anabiosis turns off the flashlight and task lighter, then asks the squad to
        // check for game over.
        FlashlightOff();
        taskLighter.gameObject.SetActive(false);
        R.game.world.squad.CheckGameOver(Entity);
    }

    /// <summary>
    /// Any nonzero collider angle cancels the turn animation and starts the repositioning
    /// coroutine, unless one is already running.
    /// </summary>
    protected override void OnSetColliderAngle(float angle)
    {
        if (angle != 0f)
        {
            SwitchOffAnimation();
            choosePositionToDie = choosePositionToDie ?? StartCoroutine(ChooseCoolPositionToDie());
        }
    }
    /// <summary>
    /// In multiplayer, the model's local pitch is set to the negative of the hero's world pitch.
    /// This counters the tilt on the model while the root stays tilted.
    /// </summary>
    protected override void SyncVerticalAngle()
    {
        if (R.game != null && R.game.IsMultiPlayer == true)
        {
            if (Model)
            {
                Vector3 rotationEuler = Model.transform.localEulerAngles;
                rotationEuler.x = -transform.eulerAngles.x;
                Model.transform.localEulerAngles = rotationEuler;
            }
        }
    }

    protected override void OnAliveStarted()
    {
        FlashlightOff();
    }

    protected override void OnAliveCompleted()
    {
        FlashlightOn();
    }

    /// <summary>
    /// The component is added once. Ctor runs on every call, so the pool follows whatever
    /// collection Entity.Items refers to at that moment.
    /// </summary>
    void CtorItemsPoolComponent()
    {
        if (ItemsPool == null)
            ItemsPool = gameObject.AddComponent<ItemsPoolComponent>();

        ItemsPool.Ctor(Entity.Items, Entity.Description.Caption, Entity, Entity.Description.icon.asset);
    }

    /// <summary>
    /// Waits until the hero is in anabiosis with no animator transition. It then looks for a spot
    /// where a lying body, modelled as a trigger box, overlaps no solid, active collider outside
    /// the squad, and tweens the hero there. Locator stays disabled throughout, including the wait
    /// for the tween to finish.
    /// </summary>
    IEnumerator ChooseCoolPositionToDie()
    {
        yield return new WaitUntil(() => IsInAnabiosis && !Animator.IsInTransition(0));

        Locator.SetActive(false);

        AnimatorClipInfo[] clips = Animator.GetCurrentAnimatorClipInfo(0);
        // Without a current clip, the length is 0, so the tweens and the final wait finish
        // immediately.
        float length = clips.Any() ? clips.First().clip.length : 0f;
        CapsuleCollider capsule = GetComponent<CapsuleCollider>();
        GameObject placeHolder = new GameObject("HeroPlaceHolder");
        // The placeholder starts at the capsule's world-space centre and is pitched 90 degrees
        // with the hero's yaw, so its local z axis lies along the ground.
        placeHolder.transform.position = transform.position + transform.rotation * capsule.center;
        placeHolder.transform.eulerAngles = new Vector3(flashlightMaxScatter, transform.eulerAngles.y);
        BoxCollider collider = placeHolder.AddComponent<BoxCollider>();
        collider.isTrigger = true;
        // Example with capsule radius 0.3 and height 1.8: (0.6, 1.8, 5.4) + 0.3 gives (0.9, 2.1,
        // 5.7), and the z size is then replaced by 5.2.
        collider.size = new Vector3(capsule.radius * 2, capsule.height, capsule.height * 3) + Vector3.one * capsule.radius;
        Vector3 size = collider.size;
        size.z = almostRoofHeightTwice;
        collider.size = size;

        // The squad's colliders, triggers included, are excluded, so no hero blocks the test.
        IEnumerable<Collider> heroesColliders = R.game.world.squad.Characters.SelectMany((CharacterEntity h) => h.Instance.GetComponentsInChildren<Collider>(true));
        IEnumerable<Collider> colliders;
        Func<bool> isIntersect = () =>
        {
            Vector3 boxCenter = collider.transform.position;
            Quaternion rotation = collider.transform.rotation;
            Vector3 halfExtents = collider.size / 2;
            colliders = Physics.OverlapBox(boxCenter, halfExtents, rotation).Except(heroesColliders).Where((Collider col) => !col.isTrigger && col.gameObject.activeInHierarchy);

            if (B.worldGeneration.Editor.logHeroCoolPosToDie && colliders.Any())
            {
                StringBuilder str = new StringBuilder($"Hero {Entity.name} intersects colliders while choose position to die:{Environment.NewLine}");
                colliders.ForEach((Collider col) => str.AppendLine(col.name));
                LogModule<LogModuleConfigs.Global>.i(str.ToString());
            }

            return colliders.Any();
        };

        // Reverses the centre offset using the placeholder's rotation, giving the point where the
        // hero's root (feet) would be for that pose.
        Func<Vector3> legsPosition = () => placeHolder.transform.position - placeHolder.transform.rotation * capsule.center;

        Action debugPosition = () => Debug.DrawRay(legsPosition(), Vector3.up * collider.size.z / 2, Color.red);

        Vector3 center = collider.transform.position;
        // The search walks rings around the start centre. Each ring's radius grows by half the
        // capsule height, and samples are spaced by an arc of one capsule radius. Example with
        // height 1.8 and radius 0.3: ring 1 has radius 0.9 and step 0.333 rad (19 samples); ring 2
        // has radius 1.8 and step 0.167 rad (38 samples).
        int attempts = B.ABC.IndoorConfig.AttempsCount;
        float radius = 0f;
        float arcLen = capsule.radius;
        bool intersection = isIntersect();
        // The loop runs only while the first test intersects. The post-decrement runs on every
        // check of the condition, and the result is tested after the loop.
        while (attempts-- > 0 && intersection != false)
        {
            radius += capsule.height / 2;
            float step = arcLen / radius;
            float radians = 0f;

            while (radians < 2 * Mathf.PI)
            {
                Vector3 offset = new Vector3(Mathf.Cos(radians), 0, Mathf.Sin(radians));
                Vector3 position = center + offset * radius;
                placeHolder.transform.position = position;

                // Each sample tries yaws 0, 45, 90, 135 and 180 degrees.
                for (float angle = 0f; angle <= 180f; angle += 45f)
                {
                    placeHolder.transform.eulerAngles = new Vector3(flashlightMaxScatter, angle);
                    debugPosition();
                    Vector3 legs = legsPosition();
                    // Candidates whose feet land in another room or outside the zone border are
                    // skipped without an overlap test.
                    if (R.game.world.GetRoomByPoint(legs, true) != Entity.CurrentRoom
                        || !R.game.world.CurrentZone.Shape.shape.border.ContainsPoint(B.ABC.ToGrid(legs)))
                        continue;

                    intersection = isIntersect();
                    if (!intersection)
                    {
                        break;
                    }
                }

                // Leaves the ring sweep once a free pose is found. The outer condition then ends
                // the search.
                if (!intersection)
                {
                    break;
                }

                radians += step;
            }
        }

        if (attempts < 0)
        {
            LogModule<LogModuleConfigs.Global>.e("Hero {0} can't choose cool position to die!", Entity.name);
        }

        else
        {
            debugPosition();
            // Tweens from the current pose to the found pose over the length of the current clip.
            transform.DOMove(legsPosition(), length);
            transform.DORotate(placeHolder.transform.eulerAngles, length);
        }

        // The placeholder is destroyed right away, because the tweens already hold their target
        // values.
        Destroy(placeHolder);
        yield return new WaitForSeconds(length);
        // Re-enabled only after the tween time has passed, and the cleared handle allows a later
        // reposition.
        Locator.SetActive(true);
        choosePositionToDie = null;
    }

    [Obsolete("Rigidbody does not guarantee that hero moves out of obstacles!")]
    IEnumerator AddRigidbody()
    {
        yield return new WaitUntil(() => IsInAnabiosis && !Animator.IsInTransition(0));

        Locator.SetActive(false);
        Vector3 euler = transform.localEulerAngles;
        if (!Mathf.Approximately(euler.x, flashlightMaxScatter))
        {
            SetColliderAngle(flashlightMaxScatter);   
        }

        var rigidbody = gameObject.GetComponent<Rigidbody>();
       
        rigidbody.useGravity = false;
        rigidbody.isKinematic = false;
        rigidbody.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionY;


        SphereCollider collider = gameObject.AddComponent<SphereCollider>();
        collider.isTrigger = false;

        InteractionPoint[] points = GetComponentsInChildren<InteractionPoint>(true);
        InteractionPoint point = points.Find(p => p.OnlyForTasks.Any() && !p.AnyAngle);

        Vector3 localPosition = point.transform.localPosition;
        Vector3 sphereCenter = new Vector3(localPosition.x, point.transform.localPosition.z, 0);

        float startRadius = 0;
        float targetRadius = AgentRadius;

        CapsuleCollider capsule = GetComponent<CapsuleCollider>();
        float startHeight = 0;
        float targetHeight = capsule.height;

        Vector3 capsuleCenter = capsule.center;

        capsule.isTrigger = false;

        float length = Animator.GetCurrentAnimatorClipInfo(0)[0].clip.length;
        float time = 0f;

        do
        {
            time += Time.fixedDeltaTime;
            float ratio = time / length;
            collider.center = Vector3.Lerp(Vector3.zero, sphereCenter, ratio);
            collider.radius = Mathf.Lerp(startRadius, targetRadius, ratio);

            capsule.center = Vector3.Lerp(Vector3.zero, capsuleCenter, ratio);
            capsule.height = Mathf.Lerp(startHeight, targetHeight, ratio);
            capsule.radius = Mathf.Lerp(startRadius, targetRadius, ratio);

            yield return new WaitForFixedUpdate();
        }
        while (time < length);

        var heroesColliders = R.game.world.squad.Heroes.SelectMany(h => h.Instance.GetComponentsInChildren<Collider>(true));

        yield return new WaitWhile(() =>
        {
            if (rigidbody.IsSleeping())
                return false;

            IEnumerable<Collider> colliders = Physics.OverlapSphere(collider.transform.position, collider.radius);
            colliders = colliders.Except(heroesColliders);
            return colliders.Any((Collider col) => {
                return col.gameObject.activeInHierarchy;
            });
        });

        capsule.isTrigger = true;
        rigidbody.isKinematic = true;
        Destroy(collider);

        Locator.SetActive(true);
        choosePositionToDie = null;
    }

#endregion

    IEnumerator FlashlightOnStateIdle()
    {
        // Waits for the Idle state, so the flashlight is not switched in the middle of another
        // state.
        yield return new WaitUntil(() => CurrentState == CharacterState.StateType.Idle);

        var flashlight = Ammo.AccessoryObj as CursorFlashlight;

        // The flashlight turns on outside rooms or in dark rooms. Nothing is switched in an alien
        // ship zone.
        if (flashlight != null && !R.game.world.isCurrentZoneAlienShip)
        {
            bool isOn = Entity.CurrentRoom == null || !Entity.CurrentRoom.IsLightOn;
            flashlight.SwitchRegime(isOn);
            flashlight.SwitchOnOff(isOn);
        }

        // The task lighter is re-enabled even when no flashlight is held.
        taskLighter.gameObject.SetActive(true);
    }

    void FlashlightOn()
    {
        StartCoroutine(FlashlightOnStateIdle());
    }

    Coroutine switchFlashlightCoroutine;

    /// <summary>
    /// Stops any pending SwitchFlashlight coroutine, then sets the Forward regime before Off, and
    /// zeroes the Flashlight animator layer so the holding pose is removed.
    /// </summary>
    void FlashlightOff()
    {
        if (switchFlashlightCoroutine != null)
        {
            StopCoroutine(switchFlashlightCoroutine);
            switchFlashlightCoroutine = null;
        }

        var flashlight = Ammo.AccessoryObj as CursorFlashlight;
        if (flashlight != null)
        {
            flashlight.SwitchRegime(CursorFlashlight.FlashlightRegime.Forward);
            flashlight.SwitchRegime(CursorFlashlight.FlashlightRegime.Off);
            Animator.SetLayerWeight(Animator.GetLayerIndex("Flashlight"), 0f);
        }
    }

    /// <summary>
    /// Handles the per-frame manual-control input. Heroes that are not selected keep agent control,
    /// while the selected hero faces the input velocity and plays movement at CurrentSpeed.
    /// </summary>
    void ManualControl(Vector3 velocity, bool force)
    {
        if (!CanMove)
        {
            return;
        }

        if (!IsThisSelected)
        {
            AgentControl();
            return;
        }

        float speed = CurrentSpeed;

        transform.rotation = Quaternion.LookRotation(velocity);
        ControlMoveAnim(speed);
    }

    /// <summary>
    /// Stops the turn animation before the base reset and any running gait blend after it, so
    /// neither coroutine writes rotation afterwards.
    /// </summary>
    public override void ResetRotationAnimation()
    {
        SwitchOffAnimation();
        base.ResetRotationAnimation();
        if (gaitCoroutine != null)
        {
            StopCoroutine(gaitCoroutine);
            gaitCoroutine = null;
        }
    }

    /// <summary>
    /// Finds holders that offer any of the description's start tasks, takes the nearest by squared
    /// distance, and starts the first of its tasks that is in StartTasks, using that holder's
    /// TaskLocator.
    /// </summary>
    public void StartTask()
    {
        var tasks = Entity.Description.StartTasks;

        if (tasks == null || tasks.Length == 0) return;

        IEnumerable<ITaskHolder> props = SearchForTargetHolder(tasks);

        if (!props.Any())
        {
            LogModule<LogModuleConfigs.Global>.e("Impossible to find props to start any task for hero {0}!", Entity.Description.name);
            return;
        }

        var prop = props.FindMin(p => (p.InstancePos - transform.position).sqrMagnitude);
        TaskInstance task = prop.Tasks.Find(t => Entity.Description.StartTasks.Contains(t.task));

        if (task == null)
        {
            LogModule<LogModuleConfigs.Global>.e("Can't find start task for hero {0}", Entity.Description.name);
            return;
        }

        // The locator comes from the holder's instance. The holder is expected to be either a
        // props entity or a character entity.
        TaskLocator locator = prop is PropsEntity ? ((PropsEntity)prop).Instance.Locator : ((CharacterEntity)prop).Instance.Locator;
        if (locator == null)
        {
            LogModule<LogModuleConfigs.Global>.e("Can't find task locator for hero {0} and task {1}", Entity.Description.name, task.task.name);
            return;
        }

        locator.StartTask(task, this);
    }

    /// <summary>
    /// Replays a task start received over the network. With useItem, taskName holds an item name.
    /// Otherwise the holder is resolved by name, either a character or a holder at the grid
    /// position, and the named task's button is clicked.
    /// </summary>
    public override void StartTask(TaskData netData)
    {
        string taskName = netData.taskName;
        string propsName = netData.propsName;
        var gridPosition = netData.gridPosition;
        if (netData.useItem)
        {
            var item = Entity.Items.FindItem(netData.taskName);
            if (item != null)
            {
                Entity.Items.StartUseItems(item, Entity);
            }
            else
            {
                LogModule<LogModuleConfigs.Global>.e("Item {0} not found but we need to use it, because it is RPC", netData.taskName);
            }
        }
        else
        {
            if (!HolderIsCharacter(propsName, out ITaskHolder holder))
            {
                List<ITaskHolder> holderList = R.game.world.GetHolderByPoint(gridPosition).ToList();
                if (holderList == null || holderList.Count == 0)
                {
                    LogModule<LogModuleConfigs.Global>.e("Holders not found, in {0} grid position ", gridPosition);
                    return;
                }
                holder = holderList.Find(h => h.name == propsName);
            }
            if (holder == null)
            {
                LogModule<LogModuleConfigs.Global>.e("Holder {0} not found", propsName);
                return;
            }

            TaskInstance taskInstance = holder.Tasks.Find(t => t.task.name == taskName);

            // When the task is missing but the holder has an intercom, the first intercom button
            // is clicked instead.
            if (taskInstance == null)
            {
                var intercomUI = holder.InstanceGameObject.transform.GetComponentInChildren<IntercomUI>(true);
                if (intercomUI != null)
                {
                    holder.Locator.RebuildTasksAnyway(holder.Tasks);
                    intercomUI.Buttons[0].Click(this, false);
                    return;
                }
            }

            if (taskInstance == null)
            {
                LogModule<LogModuleConfigs.Global>.e("Task {0} in props {1} not found", taskName, propsName);
                return;
            }

            holder.Locator.RebuildTasksAnyway(holder.Tasks);
            // sendClick: false passes the locator's flag for not sending this click on.
            holder.Locator.ClickButton(taskInstance, this, sendClick: false);
        }
    }

    /// <summary>
    /// The message text carries the intercom button index. The holder is matched with Single, which
    /// throws unless exactly one holder at the grid position has that name.
    /// </summary>
    public override void StartIntercom(TaskData netData, string message)
    {
        if (!int.TryParse(message, out int index))
        {
            LogModule<LogModuleConfigs.Global>.e("Can't find INT (as Intercom Button Index) in Network Message. Message: {0} ", message);
            return;
        }

        string taskName = netData.taskName;
        string propsName = netData.propsName;
        var gridPosition = netData.gridPosition;

        ITaskHolder holder;
        var props = R.game.world.GetHolderByPoint(gridPosition);

        holder = props.Single(h => h.name == propsName);
        var intercomUI = holder.InstanceGameObject.transform.GetComponentInChildren<IntercomUI>(true);
        var button = intercomUI.GetTaskButton(index);
        if (button == null)
            return;
        intercomUI.OnButtonPressed(index, Entity);
    }
    /// <summary>
    /// itemName has the form "name#index". The index selects among the tools with that name
    /// returned by AllTools; for example, "name#1" picks the second match. A parse failure falls
    /// back to index 0.
    /// </summary>
    public override void RepairItem(ItemData repairData)
    {
        var items = repairData.itemName.Split('#');
        var itemName = items[0];
        int itemIndex = 0;
        if (!int.TryParse(items[1], out itemIndex))
        {
            LogModule<LogModuleConfigs.Global>.e("Failed to parse item index");
            itemIndex = 0;
        }
        var itemList = ToolsWindow.AllTools(Entity).FindAll((ItemInstance i) => i.item.name == itemName);
        if (itemIndex >= 0 && itemIndex < itemList.Count)
        {
            var item = itemList[itemIndex];
            ItemInstance toolItem = item;
            Task task = ((ToolWeapon)toolItem.item).RepairTask;
            // A repair task instance with a near-zero lifetime is started through the normal
            // action path, and the durability is set to its maximum at once.
            TaskInstance taskInst = new TaskInstance(task, Entity);
            Entity.PotentialTask = taskInst;
            taskInst.lifeTime.time = 0.0001f;
            Entity.HandleAction(new StartTaskAction(taskInst));
            toolItem.Durability = toolItem.item.maxDurability;
        }
        else
        {
            LogModule<LogModuleConfigs.Global>.e("Can't find item for repairing {0}", repairData.itemName);
        }
    }

    public override void AttachOuterwear(TaskData netData)
    {
        // For outerwear, netData.taskName carries the item name, and useItem is passed through
        // unchanged.
        var item = Entity.Items.FindItem(netData.taskName);
        var useItem = netData.useItem;
        Ammo.StartAttachOuterwear(item, Entity.Items, useItem);

    }
    void SetDrumIcon()
    {
        SceneObj<GamePanel>.SceneInstance.Drum.AddIcon(this);
    }
    protected override void OnTeleport()
    {
        // BlendGait(180, true) maps to a delta of 0, which snaps the animator to the forward gait
        // with no model rotation.
        if (!IsFallen)
            BlendGait(180, true);
    }


    void UpdateAgentTask()
    {
        // Nothing runs while the agent is disabled or still computing a path.
        if (!Agent.enabled || Agent.pathPending)
        {
            return;
        }

        UpdateAgentSound();

        // Queued partial segments are advanced first. The completion checks run only once the
        // queue is empty.
        if (paths.Any())
        {
            UpdateAgentPathPartial();
        }
        else
        {
            bool reachedTask = UpdateAgentPathComplete();
            // In multiplayer, a hero owned by another client is treated as arrived when its task
            // is pending there, so this copy starts the task even if its own agent has not reached
            // the point.
            if (B.gameSettings.networkSettings.additionalCheckOnReachTask &&
                !reachedTask &&
                onReachedTask != null &&
                R.game != null && R.game.IsMultiPlayer == true &&
                NetCtrl != null && NetCtrl.photonView.isMine == false &&
                NetCtrl.HasTaskOnOtherClients() == true)
            {
                OnReachedInteractionPoint();
            }
        }
    }

    void UpdateAgentSound()
    {
        // StopAgent is set by a successful SetNewDestinationPoint. The first update afterwards
        // plays one click, chosen by path status, and then clears it. No click plays when
        // SetTargetPoint already played one or when a task is pending.
        if (StopAgent && !avoidResetTarget && Entity.PotentialTask == null)
        {
            NavMeshPathStatus status = Agent.pathStatus;

            if (status == NavMeshPathStatus.PathComplete || paths.Any())
            {
                SoundManager.Instance.PlaySound(B.gameSettings.soundSettings.moveToTargetClick);
            }
            else
            {
                SoundManager.Instance.PlaySound(B.gameSettings.soundSettings.cantMoveToTargetClick);
            }
        }

        StopAgent = false;
    }

    bool UpdateAgentPathComplete()
    {
        // An at-distance task is checked first and clears the path before starting, so the hero
        // stops where it stands.
        if (CanPerformTaskAtDistance())
        {
            Agent.ResetPath();
            OnReachedInteractionPoint();
            return true;
        }
        else if (IsTargetReached())
        {
            OnReachedInteractionPoint();
            return true;
        }
        else if (NewRoomReached)
        {
            OnInvalidDestination();
        }

        return false;
    }

    void UpdateAgentPathPartial()
    {
        // When no further segment is available, the next interaction point is tried.
        if (!UpdatePaths())
        {
            UpdateAgentTaskPoints();
        }
    }

    void UpdateAgentTaskPoints()
    {
        if (points == null || points.Count == 0)
        {
            if (B.worldGeneration.Editor.logCharacterAgent) LogModule<LogModuleConfigs.Global>.i(noPointsRemain, Entity.name);
            OnInvalidDestination();
            return;
        }

        // The unreachable current point is dropped, and the rest is retried with the same task.
        points.Remove(TargetPoint);

        if (points.Count > 0)
        {
            SetTargetPoints(points, onReachedTask);
        }
        else
        {
            if (B.worldGeneration.Editor.logCharacterAgent) LogModule<LogModuleConfigs.Global>.i(noPointsRemain, Entity.name);
            OnInvalidDestination();
        }
    }

    #region SetDestination & SetTargetPoint

    /// <summary>
    /// Candidate interaction points for the pending task. SetNewDestinationPoint(list) removes the
    /// points before the chosen one, so the current target is at the head.
    /// </summary>
    List<InteractionPoint> points;
    Coroutine waitToStartMoveCoroutine;
    /// <summary>
    /// Only one waiting coroutine runs, but each call replaces this callback, so only the latest
    /// request is carried out once the hero can move.
    /// </summary>
    Action onCanMoveCallback;
    /// <summary>
    /// True while heading to an interaction point. It keeps the Target marker hidden, also in
    /// SelectCharacter.
    /// </summary>
    bool goesToTask;
    /// <summary>
    /// Task to start when the destination is reached. SetTargetPoints assigns it only inside the
    /// callback, once movement can start.
    /// </summary>
    TaskInstance onReachedTask;

    public void SetTargetPoints(List<InteractionPoint> listPoints, TaskInstance onReachedTask)
    {
        // The points list is stored immediately, while the task and the path choice wait for
        // CanMove.
        points = listPoints;
        waitToStartMoveCoroutine = waitToStartMoveCoroutine ?? StartCoroutine(WaitUntilCanMove());
        onCanMoveCallback = () =>
        {
            this.onReachedTask = onReachedTask;
            if (B.worldGeneration.Editor.logCharacterAgent) LogModule<LogModuleConfigs.Global>.i("Hero {0} tries to choose interaction point for {1}.", Entity.name, onReachedTask.task.name);
            SetNewDestinationPoint(listPoints);
        };
    }

    public override void SetTargetPoint(MoveData data)
    {
        // The network variant raycasts the ray it received instead of using the local mouse hits.
        SetTargetPoint(data.mousePos, Physics.RaycastAll(data.ray));
    }

    public void SetTargetPoint(Vector3 point, RaycastHit[] hits = null)
    {
        // Without explicit hits, the hits under the local mouse are used.
        hits = hits ?? InputController.HitsUnderMouse;
        // A roof hit moves the point to ground level below the roof, and a wall hit that counts as
        // stepping over shifts it past the wall.
        point = GetRoofShift(point, hits);
        Vector3 wallShift = GetWallShift(point, RoofClicked != null, hits);
        point += wallShift;

        if (B.worldGeneration.Editor.logCharacterAgent) LogModule<LogModuleConfigs.Global>.i("Hero {0} clicked to target point to: {1}, {2}roof is above, {3}wall edge is above.",
                                                                            Entity.name, point, RoofClicked == null ? string.Empty : "no ", wallShift == Vector3.zero ? string.Empty : "no ");

        waitToStartMoveCoroutine = waitToStartMoveCoroutine ?? StartCoroutine(WaitUntilCanMove());

        avoidResetTarget = false;
        if (TakeFlashlight)
        {
            // A busy hero holding a flashlight gets its path and marker now, without waiting for
            // CanMove.
            if (PreparePaths(ShiftTargetFromAgents(point)))
            {
                SetTarget();
                SoundManager.Instance.PlaySound(B.gameSettings.soundSettings.moveToTargetClick);
            }
            else
            {
                OnInvalidDestination(point: point);
            }

            // Keeps the later callback from hiding the marker or playing a second sound.
            avoidResetTarget = true;
        }

        onCanMoveCallback = () =>
        {
            // A plain click clears every pending task state before choosing the destination.
            Entity.PotentialTask = null;
            onReachedTask = null;
            points = null;
            TargetPoint = null;
            if (B.worldGeneration.Editor.logCharacterAgent) LogModule<LogModuleConfigs.Global>.i("Hero {0} tries to set new destination point to {1}.", Entity.name, point);
            SetNewDestinationPoint(point);
        };
    }

    Vector3 GetRoofShift(Vector3 point, RaycastHit[] hits)
    {
        // The first hit whose object has a RoofTile counts. The collider check covers the case
        // with no match.
        RaycastHit roof = hits.Find(obj => obj.collider.gameObject.GetComponent<RoofTile>());
        if(roof.collider != null)
        {
            RoofClicked = roof.collider.gameObject.GetComponent<RoofTile>();
            roofClickedPos = roof.point;
            point = roof.point;
            // The roof hit is projected to y = 0, while the raw hit point is kept for the marker.
            point.y = 0f;
        }
        else
        {
            RoofClicked = null;
        }

        return point;
    }

    Vector3 GetWallShift(Vector3 point, bool roofIsAbove, RaycastHit[] hits)
    {
        // Only hits on objects with a WallTile are considered. The cast below expects their
        // colliders to be BoxColliders.
        var walls = hits.Where(obj => obj.collider.gameObject.GetComponent<WallTile>());
        Vector3 shift = Vector3.zero;

        foreach (RaycastHit wall in walls)
        {
            bool stepOver = false;
            BoxCollider collider = (BoxCollider)wall.collider;
            // Height of the hit relative to the collider's centre. Negative means the hit is on
            // the lower half.
            float delta = wall.point.y - (collider.transform.position.y + collider.center.y);
            if (delta < 0f)
            {
                Vector3 radiusView = collider.center + collider.transform.position - point;
                // Mathf.Epsilon nudges the point only slightly toward the wall's centre before
                // testing whether it lies inside the wall's bounds.
                point += radiusView.normalized * Mathf.Epsilon;

                stepOver = collider.bounds.Contains(point);
            }

            else
            {
                // Above the centre, only a hit on the top face counts, and only while a roof is
                // above.
                stepOver = roofIsAbove && Mathf.Approximately(delta, collider.size.y * 0.5f);
            }

            if (stepOver)
            {
                Vector3 dir = -wall.transform.right;
                dir.y = 0;
                // Each wall stepped over adds twice its x size along its flattened -right
                // direction; for example, size.x 0.2 shifts the point by 0.4.
                shift += dir.normalized * 2 * collider.size.x;
            }
        }

        return shift;
    }

    /// <summary>
    /// Runs when the clicked roof's room is reached: the marker drops from the roof to the floor
    /// destination, and the subscription is removed.
    /// </summary>
    void SetTargetPointOnFloor()
    {
        Target.transform.position = Destination;
        RoofClicked = null;
    }
  

    public void RemoveSelection()
    {
        Target.SetActive(false);
        highlight.CharacterSelected(false);
    }

    public void SelectCharacter()
    {
        // The marker is shown on selection only for a plain move with a path, not while heading to
        // a task.
        if (Agent.hasPath && !goesToTask)
        {
            Target.SetActive(true);
        }
        highlight.CharacterSelected(true);
    }

    void ResetAnimBeforeMoving()
    {
        NewRoomReached = false;
        TaskAnimationType = CharacterInteractionAnimationsType.none;
    }

    /// <summary>
    /// Shifts the point away from other agents' destinations, records the target room, prepares
    /// paths unless the caller already did, then starts the agent. StopAgent = true makes the next
    /// UpdateAgentSound play the click.
    /// </summary>
    void SetNewDestinationPoint(Vector3 point, bool pathsPrepared = false)
    {
        ResetAnimBeforeMoving();
        point = ShiftTargetFromAgents(point);
        targetRoom = R.game.world.GetRoomByPoint(point, true);
        if (!pathsPrepared)
        {
            pathsPrepared = PreparePaths(point);
        }

        if (pathsPrepared)
        {
            SetAgentNextPath();
            StopAgent = true;
            OnNavigationStarted();
        }
        else
        {
            if (B.worldGeneration.Editor.logCharacterAgent) LogModule<LogModuleConfigs.Global>.i("Hero {0} has invalid destination because he can't build path there {1}.", Entity.name, point);
            // A failure asks for sound unless a path was already set up earlier in this click.
            OnInvalidDestination(!avoidResetTarget, point);
        }
    }

    /// <summary>
    /// Searches rings around the point for a spot where a box of width 2*AgentRadius overlaps no
    /// solid non-squad collider. Only candidates that stay in targetRoom after being shifted from
    /// agents are tested. Example with AgentRadius 0.5: ring 1 has radius 0.5 and step 1 rad (7
    /// samples), ring 2 has radius 1 and step 0.5 rad (13 samples).
    /// </summary>
    Vector3 ShiftTargetFromProps(Vector3 point)
    {
        GameObject wayPoint = new GameObject("HeroWayPoint");
        wayPoint.transform.position = point;
        BoxCollider box = wayPoint.AddComponent<BoxCollider>();
        box.size = Vector3.one * 2 * AgentRadius;
        Vector3 size = box.size;
        size.y = almostRoofHeightTwice;
        box.size = size;
        box.isTrigger = true;

        var heroesColliders = R.game.world.squad.Characters.SelectMany(h => h.Instance.GetComponentsInChildren<Collider>(true));

        Func<bool> intersects = () =>
        {
            var colliders = Physics.OverlapBox(wayPoint.transform.position + box.center, box.size / 2);
            return colliders.Except(heroesColliders).Any(col => !col.isTrigger);
        };

        float radius = 0f;
        int attempts = B.ABC.IndoorConfig.AttempsCount;
        float arcLength = AgentRadius;
        bool intersection = intersects();
        while (attempts-- > 0 && intersection != false)
        {
            radius += AgentRadius;
            float arc = arcLength / radius;
            float radians = 0f;
            while (radians < 2 * Mathf.PI)
            {
                Vector3 offset = new Vector3(Mathf.Cos(radians), 0, Mathf.Sin(radians));
                Vector3 worldPosition = ShiftTargetFromAgents(point + offset * radius);
                RoomEntity worldRoom = R.game.world.GetRoomByPoint(worldPosition, true);
                if (worldRoom == targetRoom)
                {
                    wayPoint.transform.position = worldPosition;
                    intersection = intersects();
                    if (!intersection)
                    {
                        break;
                    }
                }

                radians += arc;
            }
        }

        if (attempts < 0)
        {
            if (B.worldGeneration.Editor.logCharacterAgent) LogModule<LogModuleConfigs.Global>.e("Hero {0} can't shift waypoint from props!", Entity.name);
        }

        // Returns the last position the waypoint held, which after a failed search is the last
        // candidate that was tested.
        point = wayPoint.transform.position;
        Destroy(wayPoint);
        return point;
    }

    /// <summary>
    /// Moves the point clear of the nearest squad character whose Destination is within
    /// AgentRadius, adds that character to the exclusion list, and recurses. Each step excludes one
    /// more character, and an excluded character scores float.MaxValue, so the recursion ends after
    /// at most one step per squad member.
    /// </summary>
    Vector3 ShiftTargetFromAgents(Vector3 point, List<CharacterEntity> entities = null)
    {
        entities = entities ?? new List<CharacterEntity> { Entity };
        Func<CharacterEntity, float> func = entity => (!entities.Contains(entity)) ? (entity.Instance.Destination - point).sqrMagnitude : float.MaxValue;
        CharacterEntity next = R.game.world.squad.Characters.FindMin(func);
        // Example: AgentRadius 0.5 and a destination 0.3 away give 0.09 < 0.25, so the point is
        // shifted.
        if (func(next) >= AgentRadius * AgentRadius)
        {
            return point;
        }

        Vector3 shitedPosition = ShiftPoint(Destination, next.Instance.Destination, AgentRadius); 
        entities.Add(next);
        return ShiftTargetFromAgents(shitedPosition, entities);
    }

    /// <summary>
    /// Returns the point at distance 2*radius + epsilon from `to`, toward `from`. Example: from
    /// (0,0,0), to (3,0,0), radius 0.5 gives about (2,0,0).
    /// </summary>
    Vector3 ShiftPoint(Vector3 from, Vector3 to, float radius)
    {
        return to - (to - from).normalized * (2 * radius + Mathf.Epsilon);
    }

    /// <summary>
    /// Uses the first point whose path can be prepared, then runs the Vector3 overload with
    /// pathsPrepared true. When none works, the nearest point on the NavMesh becomes TargetPoint
    /// and is offered to OnInvalidDestination for a fallback.
    /// </summary>
    void SetNewDestinationPoint(List<InteractionPoint> points)
    {
        ResetAnimBeforeMoving();
        bool pathIsPrepared = false;
        int i = 0;
       
        for (; i < points.Count; i++)
        {
            InteractionPoint point = points[i];
            Vector3 interactionPosition = point.transform.position;

            targetRoom = R.game.world.GetRoomByPoint(interactionPosition, true);
            pathIsPrepared = PreparePaths(interactionPosition);
            if (pathIsPrepared)
            {
                TargetPoint = point;
                if (B.worldGeneration.Editor.logCharacterAgent)
                {
                    interactionPosition.y = LastPathDestinationPos.y;
                    if (LastPathDestinationPos != interactionPosition)
                    {
                        LogModule<LogModuleConfigs.Global>.w("Destination({0}) not matched with interaction point position({1}). Distance is {2}.",
                             LastPathDestinationPos, interactionPosition, (LastPathDestinationPos - interactionPosition).magnitude);
                    }
                }

                break;
            }
        }

        if (pathIsPrepared)
        {
            SetNewDestinationPoint(TargetPoint.transform.position, true);
            // Removes the failed points before the chosen one. The chosen point stays first, which
            // is what UpdateAgentTaskPoints later removes if it becomes unreachable.
            points.RemoveRange(0, i);
        }
        else
        {
            if (B.worldGeneration.Editor.logCharacterAgent) LogModule<LogModuleConfigs.Global>.i(noPointsRemain, Entity.name);
            InteractionPoint noFarPoint = null;
            var withoutJump = points.Where(p => p.transform.position.IsOnNavMesh());
            if (withoutJump.Any())
            {
                noFarPoint = withoutJump.FindMin(p => (transform.position - p.transform.position).sqrMagnitude);
                TargetPoint = noFarPoint;
            }

            OnInvalidDestination(point: noFarPoint?.transform.position);
        }

        if (B.worldGeneration.Editor.logCharacterAgent) LogModule<LogModuleConfigs.Global>.i("Hero {0} choosed {1}.", Entity.name, !pathIsPrepared ? null : TargetPoint.name);
    }

    protected override bool SetPathFallback()
    {
        // Fails without a sound and without a point, so the door-chain fallback is not tried.
        return OnInvalidDestination(false);
    }

    /// <summary>
    /// Returns true when a new path was set up instead. Otherwise it clears the path, the marker
    /// and the target room and returns false. The task state is cleared first and restored only
    /// when the door fallback succeeds.
    /// </summary>
    bool OnInvalidDestination(bool withSound = true, Vector3? point = null)
    {
        if (TargetPoint != null && onReachedTask != null)
        {
            LogModule<LogModuleConfigs.Global>.w("Interaction point {0} of task {1} is unreachable!", TargetPoint.name, onReachedTask.task.name);
        }

        // Keeps the segment being walked, or the agent's own path when no segments are queued.
        lastPath = !paths.Any() ? Agent.path : paths.Peek();

        // A snapshot of the task navigation state, restored if PathFallback finds a route.
        var prevValues = new { goesToTask, potentialTask = Entity.PotentialTask, onReachedTask, targetPoint = TargetPoint };

        goesToTask = false;
        Entity.PotentialTask = null;
        onReachedTask = null;
        TargetPoint = null;

        if (NewRoomReached)
        {
            if (B.worldGeneration.Editor.logCharacterAgent) LogModule<LogModuleConfigs.Global>.w("Hero enters into a new room and tries to rebuild path for all heroes who goes into the same room.");

            // In an available target room, every hero heading there is moved off props and
            // re-pathed. Otherwise this hero re-paths to its last destination.
            if (targetRoom != null && targetRoom.IsAvailable)
            {
                ShiftAllTargetsFromProps();
            }

            else
            {
                SetNewDestinationPoint(lastPathDestinationPos);
            }

            avoidResetTarget = true;
            return true;
        }

        var doorEntities = new List<DoorEntity>();

        // A locked or blocking door is highlighted first. Otherwise doorEntities receives the
        // doors on the route, in order, for the fallback.
        if (HighlightDoor(ref doorEntities))
        {
            GlobalTextTooltip.ShowLocal(LC.T("CantGoThereBecauseDoor_description"), IsLocalPlayer);
        }

        else if (point.HasValue && PathFallback(doorEntities, point))
        {
            goesToTask = prevValues.goesToTask;
            Entity.PotentialTask = prevValues.potentialTask;
            onReachedTask = prevValues.onReachedTask;
            TargetPoint = prevValues.targetPoint;
            // The paths are already queued by PathFallback, so the destination is set without
            // preparing them again.
            SetNewDestinationPoint(point.Value, true);
            avoidResetTarget = true;
            return true;
        }

        else
        {
            GlobalTextTooltip.ShowLocal(LC.T("CantGoThere_description"), IsLocalPlayer);
        }

        if (withSound)
        {
            SoundManager.Instance.PlaySound(B.gameSettings.soundSettings.cantMoveToTargetClick);
        }

        Agent.ResetPath();
        Target.SetActive(false);
        targetRoom = null;
        paths.Clear();
        return false;
    }

    bool PathFallback(List<DoorEntity> doorEntities, Vector3? maybePoint)
    {
        // The fallback needs the editor flag, a point on the NavMesh, and a valid destination.
        bool fallbackFromPath = B.worldGeneration.Editor.tryPathsFallback && maybePoint.HasValue && maybePoint.Value.IsOnNavMesh() && IsValidDestination(maybePoint.Value);
       
        if (!fallbackFromPath)
        {
            return false;
        }

        Vector3 point = maybePoint.Value;
        Queue<NavMeshPath> queue = new Queue<NavMeshPath>();
        Vector3 begin = transform.position;
        Vector3 end = point;
        Debug.DrawLine(point, point + Vector3.up * 5, Color.green, 5);

        // Builds segments from door to door, starting at the hero. Each success moves `begin` to
        // that door, and after the last door the end becomes the real point. A failed door stops
        // the chain, leaving `end` at that door.
        for (int i = 0; i < doorEntities.Count; i++)
        {
            var door = doorEntities[i];
            end = door.Instance.transform.position;

            bool pathIsPrepared = PreparePaths(begin, end, queue, maxAttemptsCount);
            Debug.DrawLine(begin, end, pathIsPrepared ? Color.green : Color.yellow, 5);

            if (pathIsPrepared)
            {
                begin = end;
                queue.ForEach(paths.Enqueue);
                queue.Clear();
                if (i + 1 == doorEntities.Count)
                {
                    end = point;
                }
            }

            else
            {
                break;
            }
        }

        // Finally bridges from `begin` to `end` through a jump point, then prepares the rest of
        // the path to the point.
        if (TryPartialPath(begin, end, out Vector3 jump))
        {
            bool pathIsPrepared = PreparePaths(jump, point, paths, maxAttemptsCount);
            pathIsPrepared = PreparePaths(point, pathIsPrepared);

            if (pathIsPrepared)
            {
                return true;
            }
        }

        LogModule<LogModuleConfigs.Global>.e("Something goes wrong and path jumping failed! Hero {0} can't build path to {1} in room {2}, although all doors open!", Entity.name, point, targetRoom?.Shape.tag.name);
        return false;
    }

    /// <summary>
    /// The path is computed backward from end toward begin. Its last corner is how far the NavMesh
    /// reaches from the end side, and becomes the jump point. The forward path from begin to the
    /// jump is queued only if its last corner lands within navMeshSnotJumpLength of the jump; for
    /// example, a gap of 0.8 with a limit of 1 is accepted.
    /// </summary>
    bool TryPartialPath(Vector3 begin, Vector3 end, out Vector3 jump)
    {
        NavMeshPath toJump = new NavMeshPath();
        bool b = NavMesh.CalculatePath(end, begin, NavMesh.AllAreas, toJump);
        var toJumpPath = toJump.corners;
        if (toJumpPath.Length == 0)
        {
            jump = Vector3.zero;
            return false;
        }

        jump = toJumpPath.Last();
        NavMeshPath fromJump = new NavMeshPath();
        bool h = NavMesh.CalculatePath(begin, jump, NavMesh.AllAreas, fromJump);
        var fromJumpPath = fromJump.corners;
        Vector3 newDest = fromJumpPath.Last();

        if ((newDest - jump).sqrMagnitude <= navMeshSnotJumpLength * navMeshSnotJumpLength)
        {
            paths.Enqueue(fromJump);
            DrawPaths(paths, 5);
            return true;
        }
        else
        {
            DrawPath(toJump, Color.cyan, 5);
            DrawPath(fromJump, Color.magenta, 5);
        }

        return false;
    }

    bool TryRaycast(ref Vector3 begin, ref Vector3 end)
    {
        bool hit1 = NavMesh.Raycast(end, begin, out NavMeshHit hit, NavMesh.AllAreas);
        bool hit2 = NavMesh.Raycast(begin, end, out NavMeshHit hh, NavMesh.AllAreas);
        if (hit1)
        {
            if (hit2)
            {
                Debug.DrawLine(end, hit.position, Color.cyan, 5);
                Debug.DrawLine(begin, hh.position, Color.magenta, 5);
                begin = hh.position;
                end = hit.position;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Includes this hero too. Each hero whose targetRoom matches re-paths from its own last
    /// destination after the props shift.
    /// </summary>
    void ShiftAllTargetsFromProps()
    {
        foreach (CharacterEntity entity in R.game.world.squad.Heroes)
        {
            var hero = (Hero)entity.Instance;
            Vector3 point = hero.lastPathDestinationPos;
            if (hero.targetRoom == targetRoom)
            {
                Vector3 shifted = hero.ShiftTargetFromProps(point);
                hero.SetNewDestinationPoint(shifted);
            }
        }
    }

    bool HighlightDoor(ref List<DoorEntity> doorEntities)
    {
        DoorEntity door;
        TaskLocator locator;
        GetBlockerDoor(out door, out locator);
        if (door != null)
        {
            HighlightDoor(door, locator);
            return true;
        }

        // The routing below runs only when no blocker door was reported. Equal rooms, including
        // both null (outdoors), need no doors.
        RoomEntity currentRoom = Entity.CurrentRoom;
        RoomEntity target = targetRoom;
        if (target == currentRoom)
        {
            return false;
        }

        // Crossing a building boundary goes through the first unlocked outside door of the
        // target's building, or of the current building when the target is outdoors. If every
        // outside door is locked, the first one is highlighted.
        if (currentRoom == null || target == null || currentRoom.Building != target.Building)
        {
            BuildingEntity building = target == null ? currentRoom.Building : target.Building;
            IEnumerable<Door> outsideDoors = building.OutsideDoors.Select(d => (Door)d.Instance);
            Door unlockedDoor = outsideDoors.FirstOrDefault(d => !d.IsLocked);
            if (unlockedDoor == null)
            {
                HighlightDoor(outsideDoors.First().Entity);
                return true;
            }

            // The room inside the building that touches the chosen outside door. Single expects
            // exactly one.
            RoomEntity nearest = building.Shape.rooms.Single((RoomShape r) => unlockedDoor.Entity.Shape.roomA == r || unlockedDoor.Entity.Shape.roomB == r).entity;

            // When leaving a building, the route ends at the exit room and the exit door is
            // appended last. When entering, the route starts at the entry room and the entry door
            // goes first.
            if (target == null)
            {
                target = nearest;
                door = unlockedDoor.Entity;
            }
            else
            {
                currentRoom = nearest;
                doorEntities.Add(unlockedDoor.Entity);
            }
        }

        Stack<RoomEntity> temp = new Stack<RoomEntity>();
        // A null route means the rooms are not connected by doors, so no door list is returned.
        List<RoomEntity> route = SearchRoute(currentRoom, target, ref temp);
        if (route == null)
        {
            doorEntities.Clear();
            return false;
        }

        for (int i = 1; i < route.Count; i++)
        {
            RoomEntity prev = route[i - 1];
            RoomEntity next = route[i];

            BuildingEntity prevBuilding = prev.Building;
            // Each consecutive room pair maps to exactly one inside door shape and door entity. A
            // locked door on the route is highlighted, and the search ends there.
            DoorShape shape = prevBuilding.Shape.InsideDoorShapes.Single((DoorShape d) => d.IsSame(prev.Shape, next.Shape));
            DoorEntity doorEntity = prevBuilding.AllDoors.Single((DoorEntity d) => d.Shape == shape);
            Door doorsEntity = (Door)doorEntity.Instance;
            if (doorsEntity.IsLocked)
            {
                HighlightDoor(doorsEntity.Entity);
                return true;
            }
            else
            {
                doorEntities.Add(doorEntity);
            }
        }

        if (door != null)
        {
            doorEntities.Add(door);
        }

        return false;
    }

    /// <summary>
    /// Depth-first search through door-connected rooms. temp holds the rooms on the current branch
    /// and is popped on dead ends. On success, the stack reversed gives start-to-target order; for
    /// example, pushes A, B, C enumerate as C, B, A and reverse to A, B, C.
    /// </summary>
    List<RoomEntity> SearchRoute(RoomEntity room, RoomEntity target, ref Stack<RoomEntity> temp)
    {
        var doors = room.Building.GetDoorsForRoom(room);
        foreach (DoorEntity door in doors)
        {
            // Picks the door's other room. A null side, such as the outside of an outside door, is
            // skipped.
            RoomShape shape = door.Shape.roomA != room.Shape ? door.Shape.roomA : door.Shape.roomB;
            if (shape == null)
            {
                continue;
            }

            RoomEntity next = shape.entity;
            // Rooms already on the current branch are skipped, which prevents cycles.
            if (temp.Contains(next))
            {
                continue;
            }

            temp.Push(room);
            if (next == target)
            {
                temp.Push(next);
                return temp.Reverse().ToList();
            }
            else
            {
                var search = SearchRoute(next, target, ref temp);
                if (search != null)
                {
                    return search;
                }

                temp.Pop();
            }
        }

        return null;
    }

    /// <summary>
    /// Only one door highlight runs at a time. A request made during a highlight is ignored.
    /// </summary>
    Coroutine highlightedRoutine;
    /// <summary>
    /// Remembered so that OnDisable can remove the lights if the coroutine stops early.
    /// </summary>
    DoorEntity highligtedDoor;

    void HighlightDoor(DoorEntity door, TaskLocator taskLocator = null)
    {
        highlightedRoutine = highlightedRoutine ?? StartCoroutine(HighlightDoorRoutine(door, taskLocator));
    }

    IEnumerator HighlightDoorRoutine(DoorEntity door, TaskLocator taskLocator)
    {
        // Unavailable doors are not highlighted. The handle is still cleared at the end.
        if (door.Instance.IsAvailable)
        {
            taskLocator = taskLocator ?? door.Instance.Locator;
            highligtedDoor = door;
            taskLocator.AddLights();
            taskLocator.ShouldShowAnyway = true;
            yield return new WaitForSeconds(B.worldGeneration.Door.HintTime);
            taskLocator.ShouldShowAnyway = false;
            taskLocator.RemoveLights();
            highligtedDoor = null;
        }

        highlightedRoutine = null;
    }

    /// <summary>
    /// Disabling the object stops its coroutines, so the highlight is undone here instead.
    /// </summary>
    private void OnDisable()
    {
        if (highligtedDoor != null)
        {
            highligtedDoor.Instance.Locator.ShouldShowAnyway = false;
            highligtedDoor.Instance.Locator.RemoveLights();
            highligtedDoor = null;
        }
    }

   

    void OnReachedInteractionPoint()
    {
        
        // A pending task starts only if the holder's locator accepts this hero. Otherwise the task
        // is stopped and a blocked tooltip is shown. The pending task is cleared in both cases.
        if (onReachedTask != null)
        {
            if (R.game != null)
            {
                R.game.regime.NetLog("Hero {0} OnReachedInteractionPoint with task {1}", Entity.name, onReachedTask.task.name);
            }

            if (Entity.PotentialTask != null)
            {
                bool result = onReachedTask.TaskHolder.Locator.SetCurrentHero(onReachedTask, this);
                if (result)
                {
                    if (B.worldGeneration.Editor.logCharacterAgent) LogModule<LogModuleConfigs.Global>.i("Hero {0} starts task {1} at {2}.",
                        Entity.name, Entity.PotentialTask.task.name, !onReachedTask.task.AtDistance ? TargetPoint.name : "distance");
                    Entity.HandleAction(new StartTaskAction(onReachedTask));
                    GamePanelLog.Print(new GameLogMessage(LC.T("log_startTask", new object[] { Entity.Description.Caption, onReachedTask.task.Caption })), false);
                }

                else
                {
                    if (B.worldGeneration.Editor.logCharacterAgent) LogModule<LogModuleConfigs.Global>.i("Hero {0} can't start task {1} at {2}.", Entity.name,
                        Entity.PotentialTask.task.name, !onReachedTask.task.AtDistance ? TargetPoint.name : "distance");
                    Entity.HandleAction(new StopTaskAction());
                    GlobalTextTooltip.ShowLocal(LC.T("task_is_blocked"), IsLocalPlayer);
                }
            }

            else
            {
                LogModule<LogModuleConfigs.Global>.e("{0} hasn't potential task! But onReachedTask {1} exists!", Entity.Description.name, onReachedTask.task.name);
            }

            onReachedTask = null;
        }

        // Task animations are prepared only for a point-based arrival whose task is active and not
        // finished.
        if (TargetPoint != null && Entity.ActiveTask != null && !Entity.ActiveTask.IsCompleted)
        {
            PrepareTaskAnimations();
        }

        paths.Clear();
        Target.SetActive(false);
    }

    void OnNavigationStarted()
    {
        // Heading to an interaction point hides the marker. A plain move places and shows it
        // through SetTarget.
        if (TargetPoint != null)
        {
            goesToTask = true;
            Target.SetActive(false);
        }

        else
        {
            goesToTask = false;
            SetTarget();
        }
    }

    void SetTarget()
    {
        // The marker sits on the roof hit while a roof was clicked, and otherwise at the agent
        // destination.
        Target.transform.position = Destination;
        if (RoofClicked != null)
        {
            Target.transform.position = roofClickedPos;
        }

        if (avoidResetTarget)
        {
            return;
        }

        Target.SetActive(false);

        // The marker shows only for the selected hero and not during a zone transition.
        if (SceneObj<GamePanel>.SceneInstance.NextZoneTransition == false) Target.SetActive(IsThisSelected);
    }
   

    void SwitchManualControl(bool isManual)
    {
        if (!IsThisSelected)
        {
            return;
        }

        // If the current task refuses to cancel, the mode switch leaves navigation untouched.
        if (!Entity.CancelTask(false))
        {
            return;
        }

        Agent.ResetPath();
        // Entering manual mode clears all task navigation state. Leaving it only resets the path.
        if (isManual)
        {
            Target.SetActive(false);
            goesToTask = false;
            Entity.PotentialTask = null;
            onReachedTask = null;
            TargetPoint = null;
            TaskAnimationType = CharacterInteractionAnimationsType.none;
        }
    }

    IEnumerator WaitUntilCanMove()
    {
        // The callback is read after the wait, so the latest request runs. A hero that fell
        // meanwhile runs nothing, but the handle is still cleared.
        yield return new WaitUntil(() => CanMove);

        if (!IsFallen)
        {
            onCanMoveCallback();
        }
        waitToStartMoveCoroutine = null;
    }

    #endregion

    #region Flashlight

    public override void NotifyToSwitchOnOffFlashlight(RoomEntity room, bool isOn)
    {
        // Reacts only to the hero's own current room (null for the street) and only when the
        // stored flag changes.
        if (Entity.CurrentRoom == room && Entity.IsFhashlightOn != isOn)
        {
            if (B.worldGeneration.Editor.logCharacterAgent) LogModule<LogModuleConfigs.Global>.i("Hero {0} turns out in {1}. Flashlight is currently {2}.",
                Entity.name, room == null ? "street" : isOn ? "light room" : "dark room", Entity.IsFhashlightOn ? "off" : "on");

            if (isOn)
            {
                Locator.AddLights();
            }
            else
            {
                Locator.RemoveLights();
            }

            Entity.IsFhashlightOn = isOn;

            // The stored flag and locator lights still update for a fallen hero, but its
            // flashlight is not switched.
            if (IsFallen) return;

            if (switchFlashlightCoroutine != null) StopCoroutine(switchFlashlightCoroutine);
            // Any earlier switch is cancelled, so only the latest state is applied.
            switchFlashlightCoroutine = StartCoroutine(SwitchFlashlight(isOn));
        }
    }

    IEnumerator SwitchFlashlight(bool isOn)
    {
        // For a false isOn inside a room, the switch waits WaitToSwitchOnFlashlightTime first.
        if (!isOn && Entity.CurrentRoom != null)
        {
            yield return new WaitForSeconds(B.gameSettings.visual.Light.WaitToSwitchOnFlashlightTime);
        }

        var flashlight = Ammo.AccessoryObj as CursorFlashlight;
        if (flashlight != null)
        {
            // The flashlight receives the inverse of isOn. The regime changes at once, while
            // switching on or off waits until the hero is not Busy.
            flashlight.SwitchRegime(!isOn);
        }

        yield return new WaitWhile(() => CurrentState == CharacterState.StateType.Busy);

        if (flashlight != null)
        {
            flashlight.SwitchOnOff(!isOn);
        }

        switchFlashlightCoroutine = null;
    }

    #endregion

    float AngleToHorizontal
    {
        get { return R.game.regime.AngleToHorizontal(this); }
    }

    /// <summary>
    /// Signed shortest angle in degrees, from -180 to 180, between AngleToHorizontal and the
    /// model's yaw minus 90.
    /// </summary>
    public float DeltaModelAngleToCursor
    {
        get { return Mathf.DeltaAngle(AngleToHorizontal, Model.transform.eulerAngles.y - flashlightMaxScatter); }
    }

    public float DeltaAngleToCursor
    {
        get { return Mathf.DeltaAngle(AngleToHorizontal, Angle); }
    }

    /// <summary>
    /// Animator layer index cached in OnAnimatorInit.
    /// </summary>
    int turnLayer;
    float anglePrev;
    /// <summary>
    /// Lets BlendGait snap on the first moving frame instead of blending.
    /// </summary>
    protected bool goesOnLastFrame;
    /// <summary>
    /// Detects the frame a task begins, so the gait can snap to forward.
    /// </summary>
    protected bool hasActiveTaskOnLastFrame;
    protected Coroutine turnCoroutine;
    protected Coroutine gaitCoroutine;

    void LateUpdate()
    {
        // When a task has just started, the gait snaps to forward and the model rotation resets.
        if (!hasActiveTaskOnLastFrame && Entity.ActiveTask != null)
        {
            BlendGait(180f, true);
        }
        hasActiveTaskOnLastFrame = Entity.ActiveTask != null;

        // A busy hero keeps whatever gait it has.
        if (IsBusy)
        {
            AssertGait();
            return;
        }

        // True when the model has no local rotation relative to the hero root.
        bool isTurned = Model.transform.localRotation == Quaternion.identity;
        bool isForward = false;

        // Without mouse following, a rotated model is blended back to forward, while an unrotated
        // model with a non-forward gait snaps to forward.
        if (!ShouldFollowMouse)
        {
            isForward = Animator.GetFloat("dirY") == 0 && Animator.GetFloat("dirX") == 1;
            if (!isTurned)
            {
                BlendGait(180f, false);
            }
            else if (!isForward)
            {
                BlendGait(180f, true);
            }

            AssertGait();
            return;
        }

        float deltaAngle = DeltaAngleToCursor;

        // Standing still: gait blending stops and the model's rotation is folded into the root. A
        // turn animation then starts when |delta| < 90; for example, delta 60 gives 120 > 90 and
        // turns to side +1.
        if (!Goes)
        {
            if (gaitCoroutine != null)
            {
                StopCoroutine(gaitCoroutine);
                gaitCoroutine = null;
            }
            if (turnCoroutine == null && !isTurned)
            {
                SyncRotation();
                deltaAngle = DeltaAngleToCursor;
            }

            if (180 - Mathf.Abs(deltaAngle) > flashlightMaxScatter && turnCoroutine == null)
            {
                SwitchOnAnimation(deltaAngle > 0 ? 1 : -1);
            }
        }
        else
        {
            // Moving cancels any turn and blends the gait toward the cursor angle, snapping on the
            // first moving frame.
            SwitchOffAnimation();
            BlendGait(deltaAngle, !goesOnLastFrame);
        }

        AssertGait();
        goesOnLastFrame = Goes;
    }




    /// <summary>
    /// Converts a cursor delta into a gait. With d = 180 - delta folded into 0..180, d up to
    /// forwardAngle gives forward (dirX 1), up to sideAngle gives sideways (dirY = ±1, model yawed
    /// ±90), and above that gives backward (dirX -1, model yawed 180). Example: delta -90 has sign
    /// -1 and d = 270, which folds to 90 and means sideways if forwardAngle &lt; 90 &lt;=
    /// sideAngle.
    /// </summary>
    protected void BlendGait(float delta, bool startMoving = false)
    {
        float sign = Mathf.Sign(delta);
        delta = 180 - delta;
        float absDelta = ClampAngle(Mathf.Abs(delta), 0f, 180f);
        float toX = 0f;
        float toY = 0f;
        Quaternion toRotation = Quaternion.identity;

        if (absDelta <= forwardAngle)
        {
            toX = 1f;
            toY = 0f;
        }

        else if (absDelta > forwardAngle && absDelta <= sideAngle)
        {
            toX = 0f;
            toY = 1f * sign;

            toRotation = Quaternion.Euler(Vector3.up * flashlightMaxScatter * sign);
        }
        else
        {
            toX = -1f;
            toY = 0f;
            toRotation = Quaternion.Euler(Vector3.up * 180f);
        }

        if (startMoving)
        {
            Animator.SetFloat("dirX", toX);
            Animator.SetFloat("dirY", toY);
            Model.transform.localRotation = toRotation;
            if (B.worldGeneration.Editor.logCharacterAgent) LogModule<LogModuleConfigs.Global>.i("Hero {0} starts moving with gait x:{1} y:{2}. AbsDelta is {3}.", Entity.name, toX, toY, absDelta);
        }

        // A blend already running is not retargeted. After a snap, the rotation already matches,
        // so no blend starts.
        if (gaitCoroutine == null && toRotation != Model.transform.localRotation)
        {
            gaitCoroutine = StartCoroutine(SmoothBlendGait(toX, toY, toRotation));
        }
    }

    void AssertGait()
    {
        if (!IsLocalPlayer || !B.worldGeneration.Editor.logCharacterAgent || gaitCoroutine != null || !Goes || R.game.scheduler.IsStopped())
        {
            return;
        }

        float x = Animator.GetFloat("dirX");
        float y = Animator.GetFloat("dirY");
        if (!ShouldFollowMouse)
        {
            return;
        }

        float absoluteX = Mathf.Abs(x);
        float absoluteY = Mathf.Abs(y);

        Vector3 direction = InputController.MouseWorldPosByObjects - transform.position;
        direction.y = 0;
        Vector3 forward = transform.forward;
        forward.y = 0;
        float dot = Vector3.Dot(forward.normalized, direction.normalized);
        float acosTimesRad = Mathf.Acos(dot) * Mathf.Rad2Deg;
    }

    /// <summary>
    /// Lerps dirX, dirY and the model rotation over blendGaitTime. It returns at once when the
    /// floats already match, even if the rotation differs. The last pass runs with ratio &gt;= 1,
    /// and Lerp clamps, so the values end exactly on target.
    /// </summary>
    IEnumerator SmoothBlendGait(float toX, float toY, Quaternion toRotation)
    {
        float blendTime = 0f;
        Quaternion startRotation = Model.transform.localRotation;
        float x = Animator.GetFloat("dirX");
        float y = Animator.GetFloat("dirY");
        bool loop = true;

        if (Mathf.Approximately(x, toX) && Mathf.Approximately(y, toY))
        {
            gaitCoroutine = null;
            yield break;
        }

        if (B.worldGeneration.Editor.logCharacterAgent) LogModule<LogModuleConfigs.Global>.i("Hero {0} switch his gait from x:{1} y:{2} to x:{3} y:{4}.", Entity.name, x, y, toX, toY);

        while (loop)
        {
            float ratio = blendTime / blendGaitTime;
            loop = ratio < 1f;
            Animator.SetFloat("dirX", Mathf.Lerp(x, toX, ratio));
            Animator.SetFloat("dirY", Mathf.Lerp(y, toY, ratio));
            Model.transform.localRotation = Quaternion.Lerp(startRotation, toRotation, ratio);
            blendTime += Time.deltaTime;
            yield return null;
        }

        x = Animator.GetFloat("dirX");
        y = Animator.GetFloat("dirY");
        gaitCoroutine = null;
    }

    /// <summary>
    /// Folds angles above 180 back into range (270 becomes 90, 190 becomes 170) before clamping to
    /// [from, to].
    /// </summary>
    float ClampAngle(float angle, float from, float to)
    {
        if (angle > 180f) angle = 360 - angle;

        angle = Mathf.Clamp(angle, from, to);

        if (angle < 0f) angle = 360f + angle;

        return angle;
    }

    /// <summary>
    /// Zeroes the turn layer and its side parameter and stops the turn coroutine, so no later frame
    /// syncs rotation.
    /// </summary>
    void SwitchOffAnimation()
    {
        Animator.SetLayerWeight(turnLayer, 0f);
        Animator.SetInteger(turnRightInt, 0);

        if (turnCoroutine != null)
        {
            StopCoroutine(turnCoroutine);
            turnCoroutine = null;
        }
    }

    void SwitchOnAnimation(int side)
    {
        Animator.SetLayerWeight(turnLayer, 1f);
        Animator.SetInteger(turnRightInt, side);
        turnCoroutine = StartCoroutine(AnimationCoroutine());
    }

    /// <summary>
    /// Waits while the turn layer is still in a looping state. Then, each frame until that state's
    /// normalizedTime reaches 1, it folds the model's turned rotation into the root, and finally it
    /// switches the layer off.
    /// </summary>
    IEnumerator AnimationCoroutine()
    {
        while (Animator.GetCurrentAnimatorStateInfo(turnLayer).loop)
        {
            yield return null;
        }

        bool loop = true;

        while (loop)
        {
            loop = Animator.GetCurrentAnimatorStateInfo(turnLayer).normalizedTime < 1f;
            SyncRotation();
            yield return null;
        }

        SwitchOffAnimation();
    }

    /// <summary>
    /// Moves the model's local rotation onto the root and resets it, so the world facing stays the
    /// same while the root now carries the turn.
    /// </summary>
    protected void SyncRotation()
    {
        transform.rotation *= Model.transform.localRotation;
        Model.transform.localRotation = Quaternion.identity;
    }
}
