/*
 * Builds a character's runtime pieces from its CharacterEntity. Init stores the entity and hooks
 * its SaveFields to the session save event. It then sets up the model, animator, ammunition and
 * nav agent, and finally binds the entity, task locator and network controller. The order matters:
 * AnimatorInit searches the model that ModelInit instantiates, and ConfigurateSpeed writes to the
 * agent that NavAgentInit adds. Per-state configs stored on the entity are pushed into the
 * animator's CharacterState behaviours. SetCharacterStateConfig can replace one of them later and
 * can re-enter it if it is the current state.
 */
using System;
using Balance;
using UnityEngine;
using UniLinq;

public abstract partial class Character : MonoBehaviour, ITaskLocatorHolder
{
    public virtual void Init(CharacterEntity entity, bool appearance = false)
    {
        Entity = entity;
        // OnDestroy removes this same handler, so every Init subscription is paired with one
        // unsubscription when the object is destroyed.
        SingletonComponent<GameSessionControllersAggregator>.Instance.OnSaveGame += Entity.SaveFields;
        // ModelInit must run first because AnimatorInit reads the Animator from Model, and
        // NavAgentInit must come before Initialize because the locator and subclass hooks may rely
        // on the agent.
        ModelInit();
        AnimatorInit();
        AmmunitionInit();
        NavAgentInit();
        Initialize(appearance);
    }

    void Initialize(bool appearance)
    {
        Entity.SetCharacter(this);

        // The search includes inactive children, so a disabled locator is still found. The
        // highlight component may be missing, and in that case it is passed to Locator.Init as
        // null.
        Locator = GetComponentInChildren<TaskLocator>(true);
        var objectLighter = GetComponent<ObjectHighlight>();
        if (objectLighter != null)
        {
            objectLighter.Init();
        }
        Locator.Init(Entity, Entity.Tasks, objectLighter);

        NetCtrl = GetComponent<HeroNetworkController>();

        OnInitialize(appearance);
    }

    protected virtual void OnInitialize(bool appearance)
    {
    }

    void NavAgentInit()
    {
        // The serialized flag chooses which agent component is added. The modified agent is still
        // used after the error is logged.
        if (modifiedAgent)
        {
            LogModule<LogModuleConfigs.Global>.e("You are trying to use NavMeshAgentModified, which is not stable! Uncheck modifiedAgent in Hero or NPC prefab to switch on stable NavMeshAgent implementaion.");
            Agent = gameObject.AddComponent<NavMeshAgentModified>();
        }
        else
        {
            Agent = gameObject.AddComponent<NavMeshAgentSynchronized>();
        }

        // The agent must already exist here, because ConfigurateSpeed sets its acceleration along
        // with the cached walk and run values.
        ConfigurateSpeed(Entity.Description);

        // This is the prefab radius of the agent. UpdatePriority switches Agent.radius between 0
        // while idle and this value while moving.
        AgentRadius = Agent.radius;
    }

    /// <summary>
    /// Also called by SwapModel, so a new description replaces the speeds, the animation sync rates
    /// and the agent acceleration together.
    /// </summary>
    void ConfigurateSpeed(CharacterDescription description)
    {
        walkSpeed = description.WalkSpeed;
        runSpeed = description.RunSpeed;
        walkAnimSyncRate = description.WalkAnimSyncRate;
        runAnimSyncRate = description.RunAnimSyncRate;
        Agent.acceleration = description.AccelerationRate;
    }

    void OuterwearInit()
    {
        // When the entity wears nothing, the default outerwear from world generation counts as
        // current.
        var currentOuterwear = Entity.CurrentOuterwear != null ? Entity.CurrentOuterwear.OuterwearName : B.worldGeneration.DefaultOuterwear.OuterwearName;
        // Every outerwear entry whose bone exists under the model gets an OuterwearObject. Bones
        // that are missing are skipped, and every found bone except the current one is hidden.
        foreach (Outerwear item in Entity.Description.Outerwear.outerwear)
        {
            var outerwearBone = Model.transform.FindChildRecursively(item.OuterwearName);
            if (outerwearBone != null)
            {
                outerwearBone.gameObject.AddComponent<OuterwearObject>().Init(this, item);
                if (outerwearBone.name != currentOuterwear)
                    outerwearBone.SetActive(false);
            }
        }
    }

    void AnomalyLightsInit()
    {
        ALights = Instantiate(B.gameSettings.WorldGenerationSettings.AnomalyLightsPrefab.asset);

        // This runs after Model has been parented under modelHolder, so the recursive search from
        // this transform can reach the pelvis bone inside the model.
        ALights.gameObject.SetParent(transform.FindChildRecursively("bind_pelvis01"));
    }

    void AmmunitionInit()
    {
        Ammo = new Ammunition(this);
        OnAmmunitionInit();
    }

    protected virtual void OnAmmunitionInit()
    {
    }

    void ModelInit()
    {
        Points = GetComponentsInChildren<InteractionPoint>(true);

        // A Model that is already assigned is kept; a new one is instantiated from the description
        // only when none is set.
        Model = Model ?? Instantiate(Entity.Description.model.asset);
        var model_child = Model.transform.FindChildRecursively("model01");
        // ModelMesh stays null when the model has no child named "model01".
        ModelMesh = model_child != null ? model_child.gameObject : null;

        // The subclass hook runs before outerwear setup and before the model is parented and
        // zeroed under modelHolder.
        OnModelInit();
        OuterwearInit();

        Model.SetParent(modelHolder);
        Model.transform.localPosition = Vector3.zero;
        Model.transform.localEulerAngles = Vector3.zero;
        IsVisible = true;
        AnomalyLightsInit();
        UpdateRoomLayer();
        // Calling true then false converts any shader listed in alphaShaders to its opaque form,
        // whichever form it started in.
        ChangeShadersTranparency(true);
        ChangeShadersTranparency(false);
    }

    protected virtual void OnModelInit()
    {
    }

    private void AnimatorInit()
    {
        Animator = Model.GetComponentInChildren<Animator>();
        Animator.runtimeAnimatorController = Entity.Description.animatorController;
        Animator.applyRootMotion = true;
        // AlwaysAnimate keeps the animator updating while the character is off screen.
        Animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;

        animatorController = Animator.runtimeAnimatorController;
        // The cast requires the description's controller to be an AnimatorOverrideController; the
        // cached clip pairs are later used by FindClip to look up task clips.
        clips = ((AnimatorOverrideController)Animator.runtimeAnimatorController).clips;
        hasFlashlightLayer = Animator.GetLayerIndex("Flashlight");
        leftHandLayer = Animator.GetLayerIndex("LeftHand");

        // Only behaviours whose state type has an entry in Entity.StateDesc are initialised; the
        // others keep their own defaults.
        var behaviours = Animator.GetBehaviours<CharacterState>();
        foreach (var state in behaviours)
        {
            CharStateConfig config;
            if (Entity.StateDesc.TryGetValue(state.State, out config))
            {
                SetCharacterStateConfig(state, config);
            }
        }

        OnAnimatorInit();
    }

    /// <summary>
    /// The new config is always stored on the entity. When onFly is set and this state is current,
    /// SetCharacterState re-runs the exit and enter actions with the config. Otherwise the
    /// behaviour is only re-initialised.
    /// </summary>
    void SetCharacterStateConfig(CharacterState state, CharStateConfig config, bool onFly = false)
    {
        Entity.StateDesc[state.State] = config;
        if (onFly && CurrentState == state.State)
            SetCharacterState(state, config); //reinitialize
        else
            state.Init(config);
    }

    public void SetCharacterStateConfig(CharacterState.StateType type, CharStateConfig config, bool onFly)
    {
        // Single throws unless exactly one CharacterState behaviour on the animator has the
        // requested type.
        var state = Animator.GetBehaviours<CharacterState>().Single(s => s.State == type);
        SetCharacterStateConfig(state, config, onFly);
    }

    protected virtual void OnAnimatorInit()
    {
    }

    public void CreateEffectsApplier(GameObject parent, AnomalyEffectApplier.Config config)
    {
        EffectsApplier = parent.AddComponent<AnomalyEffectApplier>();
        EffectsApplier.Ctor(config);
        // The query is lazy, so the attack animators, inactive ones included, are looked up again
        // each time addAnimators is enumerated.
        addAnimators = Model.GetComponentsInChildren<AttackAnimator>(true).Select(a => a.Animator);
    }
}
