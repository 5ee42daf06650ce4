/*
 * Turns agent movement and task setup into animator state. ControlMoveAnim runs each time
 * AgentControl is called and sets the speed, gait blend and flashlight layers, moves a carried
 * prop between room lists and drives a carried hero's walk parameters. PrepareTaskAnimations
 * builds a fresh AnimatorOverrideController from the cached base controller for the active task
 * and stores the added enter and exit clip lengths on the entity. SwapModel and CopyAnimator move
 * the character to another model. They copy the old animator's state, parameters and layer
 * weights, then refresh the cached controller, clips and layer indices. While the copy runs,
 * HealthChanged skips its triggers and CanSelect stays true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Balance;
using UnityEngine;
using UniLinq;

public abstract partial class Character : MonoBehaviour, ITaskLocatorHolder
{
    /// <summary>
    /// When another character carries this one, its speedModifier parameter is left to the carrier,
    /// which sets it in its own ControlMoveAnim.
    /// </summary>
    public virtual bool UseSpeedModifier { get { return Carrier == null; } }

    public virtual bool IsSuffering { get { return false; } }

    public virtual bool IsRunning
    {
        get
        {
            // Running needs an active path, a speed modifier of at least 1 and permission from the
            // entity; anything else counts as walking.
            return Goes && Entity.speedModifier >= 1 && Entity.CanRun;
        }
    }

    public virtual bool Goes { get { return Agent.hasPath; } }

    protected void ControlMoveAnim(float speed)
    {
        float agentVelocity = Agent.velocity.magnitude;
        bool needMove = agentVelocity > moveAnimMinThreshold;
        // The speedModifier parameter scales the walk or run clip with the real agent velocity.
        // Example: velocity 2 with a walk sync rate of 0.5 gives 1.
        float syncMove = agentVelocity * (IsRunning ? runAnimSyncRate : walkAnimSyncRate);
        if (UseSpeedModifier)
            Animator.SetFloat("speedModifier", syncMove);
        // Example: walk 1.5, run 4.5 and speed 3 blend to (3-1.5)/3 = 0.5. Equal walk and run
        // speeds give 0, which avoids dividing by zero, and the result is clamped to 0..1.
        var blendGaitValue = Mathf.Approximately(runSpeed, walkSpeed)
            ? 0
            : Mathf.Clamp01((speed - walkSpeed) / (runSpeed - walkSpeed));
        Animator.SetBool("needMove", needMove);
        Animator.SetFloat("speed", blendGaitValue);

        // With a flashlight, walking weights the Flashlight layer and running weights the LeftHand
        // layer; the two never both have weight.
        if (HasFlashlight)
        {
            Animator.SetLayerWeight(hasFlashlightLayer, IsRunning ? 0 : 1);
            Animator.SetLayerWeight(leftHandLayer, !IsRunning ? 0 : 1);
        }

        if (Carried != null)
        {
            var hero = Carried as Character;
            if (hero == null)
            {
                var carriedProp = (PropsEntity)Carried.Holder;
                // When the carrier enters another room, the prop is moved from its old room's
                // Props, or from the zone's OtherProps when it had no room, into the matching list
                // for the new room.
                if (carriedProp.room != Entity.CurrentRoom)
                {
                    if (carriedProp.room != null)
                        carriedProp.room.Props.Remove(carriedProp);
                    else
                        R.game.world.CurrentZone.OtherProps.Remove(carriedProp);

                    carriedProp.room = Entity.CurrentRoom;

                    if (carriedProp.room != null)
                        carriedProp.room.Props.Add(carriedProp);
                    else
                        R.game.world.CurrentZone.OtherProps.Add(carriedProp);
                }
                // The prop's tile position follows the carrier every call, even when the room
                // doesn't change.
                carriedProp.Position = Entity.TilePosition;
            }
            else
            {
                hero.Animator.SetFloat("carriedWalk", needMove ? 1f : 0);
                hero.Animator.SetFloat("speedModifier", needMove ? syncMove : 1);
                // The carrier and the carried hero are re-aligned only when movement starts or
                // stops, using the value saved from the previous call.
                if(needMove != needMoveOnLastFrame)
                    StartCoroutine(SyncCarriedAnimations());
            }
        }
        needMoveOnLastFrame = needMove;
    }

    private void OnDrawGizmos()
    {
        if (Agent == null || !B.gameSettings.debugPathVisualizer)
            return;
        var agentSphere = transform.position + Vector3.up;
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(agentSphere, Agent.radius);
        // Drawing also stores the agent's current path in lastPath, so path details stay visible
        // after the agent loses its path.
        if (Agent.enabled && Agent.hasPath)
        {
            lastPath = Agent.path;

            Gizmos.DrawSphere(Agent.pathEndPosition, Agent.radius * 2);
            Gizmos.color = Color.blue;
            Gizmos.DrawSphere(Agent.destination, Agent.radius);
            NavMeshHit hitDestinationMap;
            if (NavMesh.Raycast(transform.position, Agent.destination, out hitDestinationMap, -1))
                Gizmos.DrawLine(agentSphere, hitDestinationMap.position + Vector3.up);
        }
        NavMeshHit edgeHit;
        if (NavMesh.FindClosestEdge(transform.position, out edgeHit, -1))
            Gizmos.DrawWireSphere(edgeHit.position, Agent.radius);

        if (lastPath != null)
        {
            // Red marks a complete path and magenta a partial or invalid one. The detail mode
            // draws every corner, and the other mode draws one line to the agent's end position.
            Gizmos.color = lastPath.status == NavMeshPathStatus.PathComplete ? Color.red : Color.magenta;
            if (drawGizmosDetailsPath)
            {
                var corners = lastPath.corners;
                float distance = 0;
                for (int i = 1; i < corners.Length; i++)
                {
                    Vector3 start = corners[i - 1] + Vector3.up, end = corners[i] + Vector3.up;

                    distance += (start - end).magnitude;

                    Gizmos.DrawLine(start, end);
                }
            }
            else if (Agent.enabled)
            {
                Gizmos.DrawLine(agentSphere, Agent.pathEndPosition + Vector3.up);
            }
        }

        DrawGizmos();
    }

    protected virtual void DrawGizmos()
    {
    }

    IEnumerator SyncCarriedAnimations()
    {
        // Waits a frame so the carrier's animator has run before its state is read.
        yield return null; //because player animation not processed yet
        var hero = Carried as Character;
        // Waits until the carrier's layer 0 is out of transition and in a looping state, and a
        // carried hero's layer 0 is looping too.
        yield return new WaitUntil(() => { return !Animator.IsInTransition(0) && Animator.GetCurrentAnimatorStateInfo(0).loop && (hero == null || hero.Animator.GetCurrentAnimatorStateInfo(0).loop); });
        if (hero != null)
        {
            var state = hero.Animator.GetCurrentAnimatorStateInfo(0);
            var time = state.normalizedTime;
            // The carrier restarts its current state at the carried hero's normalized time, so
            // both loops run in step.
            Animator.Play(Animator.GetCurrentAnimatorStateInfo(0).fullPathHash, -1, time);
        }
    }

    public virtual void ResetRotationAnimation()
    {
        Model.transform.localRotation = Quaternion.identity;
    }

    public void PrepareTaskAnimations()
    {
        if (Entity.ActiveTask == null)
        {
            LogModule<LogModuleConfigs.Global>.e("[PrepareTaskAnimations] Character has no active task");
            return;
        }
        var task = Entity.ActiveTask.task;
        // The model's local rotation is cleared before the task angle is chosen.
        ResetRotationAnimation();

        // AnyAngle keeps the current facing. At-distance tasks face the interaction position, and
        // all other tasks use the interaction's fixed angle.
        if (Entity.InteractionEntity.AnyAngle)
            CurrentTaskAngle = Angle;
        else
            CurrentTaskAngle = Entity.ActiveTask.task.AtDistance ? GetLookAtAngle(Entity.InteractionEntity.Position) : Entity.InteractionEntity.Angle;

        // The override is built on the base controller cached at init or swap, so overrides from
        // an earlier task are not carried over.
        AnimatorOverrideController newController = new AnimatorOverrideController();
        newController.runtimeAnimatorController = animatorController;
        var duration = PrepateTaskAnimations(newController, task);

        // Key holds the total length of the enter clips and Value the total length of the exit
        // clips from PrepateTaskAnimations.
        Entity.TaskAddTime = duration.Key;
        Entity.TaskStopAnimTime = duration.Value;
        Animator.runtimeAnimatorController = newController;

        var needToEquip = task.EquipmentRequired && task.WhatEquipment.EquipItemAnimationRequire;
        var equipByModels = task.EquipCustomModels ? task.CustomModels.Count(model => model.EquipItemAnimationRequire) : 0;

        // Two equip sources are only logged. PrepateTaskAnimations then uses the equipment's clips
        // and ignores the custom models.
        if(needToEquip && equipByModels > 0)
        {
            LogModule<LogModuleConfigs.Global>.e("Task {0} requires multiple equip/disarm animations by its equipment and custom models! It is forbidden.", task.name);
        }
        else if(equipByModels > 1)
        {
            LogModule<LogModuleConfigs.Global>.e("Task {0} requires multiple equip/disarm animations by its custom models! It is forbidden.", task.name);
        }

        var needToPutFlashlight = task.NeedToPutFlashlight && HasFlashlight;
        Animator.SetBool("toolsNeed", needToEquip || equipByModels > 0);
        Animator.SetBool("changePoseNeed", Entity.InteractionEntity.OverrideChangePose || task.ChangePoseAnimation);
        Animator.SetBool("flashlightNeedToPut", needToPutFlashlight);
        // When the task switches the flashlight layer off and no put-away animation will play, the
        // flashlight is dropped from the animator at once.
        if (task.FlashlightLayerOff && !needToPutFlashlight)
            HasFlashlight = false;

        // Replacing the controller re-initialises the animator, so the task animation index is
        // written only after Animator.isInitialized reports true. An earlier pending wait is
        // cancelled first.
        if (waitForAnimInit != null)
            StopCoroutine(waitForAnimInit);
        waitForAnimInit = StartCoroutine(WaitForAnimatorInitialized(task.InteractionAnimation));
    }

    KeyValuePair<float, float> PrepateTaskAnimations(AnimatorOverrideController newController, Balance.Task task)
    {
        // tam adds up the enter clip lengths and tsam the exit clip lengths. Example: equip
        // 1.0/disarm 0.8 and pose 0.7/0.9 give (1.7, 1.7). Flashlight clips are added only while a
        // flashlight is held, but they are always assigned.
        float tam = 0, tsam = 0;
        var interactionAnimation = task.InteractionAnimation;

        if (task.NeedToPutFlashlight)
        {
            var put = FindClip(task.PutFlashlight.Key);
            var take = FindClip(task.PutFlashlight.Value);
            newController["PutFlashlight"] = put;
            newController["TakeFlashlight"] = take;
            if (HasFlashlight)
            {
                tam += put.length;
                tsam += take.length;
            }
            Animator.GetBehaviour<PutFlashlight>().OffLight = task.OffLight;
        }

        var itemUsedWith = task.EquipmentRequired && task.WhatEquipment.EquipItemAnimationRequire;
        var hasCustomModelsAnim = task.EquipCustomModels && task.CustomModels.Any(model => model.EquipItemAnimationRequire);

        // Equipment clips take precedence over the first custom model that requires an equip
        // animation.
        if (itemUsedWith || hasCustomModelsAnim)
        {
            AnimationClip equipClip, disarmClip;

            if(itemUsedWith)
            {
                equipClip = FindClip(task.WhatEquipment.EquipDisarmPair.Key);
                disarmClip = FindClip(task.WhatEquipment.EquipDisarmPair.Value);
            }
            else
            {
                var models = task.CustomModels.Find(model => model.EquipItemAnimationRequire);
                equipClip = FindClip(models.EquipDisarmPair.Key);
                disarmClip = FindClip(models.EquipDisarmPair.Value);
            }
            
            newController["EquipTool"] = equipClip;
            newController["DisarmTool"] = disarmClip;
            tam += equipClip.length;
            tsam += disarmClip.length;
        }
        // A pose override on the interaction point takes precedence over the task's own pose pair;
        // only one pair is used.
        if (Entity.InteractionEntity.OverrideChangePose)
        {
            var newPose = FindClip(Entity.InteractionEntity.PoseAnimtaionsPair.Key);
            var oldPose = FindClip(Entity.InteractionEntity.PoseAnimtaionsPair.Value);
            newController["NewPose"] = newPose;
            newController["OldPose"] = oldPose;
            tam += newPose.length;
            tsam += oldPose.length;
        }
        else if (task.ChangePoseAnimation)
        {
            var newPose = FindClip(task.PoseAnimtaionsPair.Key);
            var oldPose = FindClip(task.PoseAnimtaionsPair.Value);
            newController["NewPose"] = newPose;
            newController["OldPose"] = oldPose;
            tam += newPose.length;
            tsam += oldPose.length;
        }

        newController["TaskAction"] = FindClip(interactionAnimation);

        return new KeyValuePair<float, float>(tam, tsam);
    }

    AnimationClip FindClip(string name)
    {
        // Matches on the name of the base controller's original clip and returns the clip that
        // replaces it in the cached clip pairs.
        return clips.Find((clip) => clip.originalClip.name == name).overrideClip;
    }

    IEnumerator WaitForAnimatorInitialized(CharacterInteractionAnimationsType animationType)
    {
        yield return new WaitUntil(() => { return Animator.isInitialized; });
        TaskAnimationType = animationType;
        // Clearing the handle shows that no wait is pending, which PrepareTaskAnimations checks
        // before starting a new one.
        waitForAnimInit = null;
    }

    public void StopMoving()
    {
        // Stopping also ends the current task through the entity and clears the task animation and
        // any queued path segments.
        Entity.HandleAction(new StopTaskAction());
        TaskAnimationType = CharacterInteractionAnimationsType.none;
        paths.Clear();
        // ResetPath is only called on an enabled agent.
        if (Agent.enabled)
            Agent.ResetPath();
    }

    public GameObject SwapModel(CharacterDescription newDescription = null)
    {
        GameObject first = null;
        GameObject second = null;
        // The last active child of modelHolder is taken as the current model and the last inactive
        // child as the spare.
        for (int i = 0; i < modelHolder.childCount; i++)
        {
            var child = modelHolder.GetChild(i);
            if (child.gameObject.activeInHierarchy)
                second = child.gameObject;
            else
                first = child.gameObject;
        }

        GameObject newModel = null;
        // When a spare exists, it is activated and receives the animator state, and the current
        // model is hidden. CopyAnimator destroys the hidden model once the copy is done.
        if (second != null && first != null)
        {
            first.SetActive(true);
            SwapAnimator(first.GetComponentInChildren<Animator>(), Entity.Description, second);
            second.SetActive(false);
            newModel = first;
        }
        else if (second != null && first == null && newDescription != null)
        {
            var newModelObject = Instantiate(newDescription.model.asset);
            newModelObject.SetParent(modelHolder);
            newModelObject.transform.localPosition = Vector3.zero;
            newModelObject.transform.localEulerAngles = Vector3.zero;
            SwapAnimator(newModelObject.GetComponentInChildren<Animator>(), newDescription);
            Model.SetActive(false);
            NewModel = newModelObject;
            UpdateRoomLayer();
            ChangeShadersTranparency(true);
            ChangeShadersTranparency(false);
            newModel = newModelObject;
        }
        ConfigurateSpeed(newDescription.QQ(Entity.Description));
        // Visibility is applied again with no fade, so the new model's children match IsVisible
        // straight away.
        SetVisibleByFade(IsVisible, 0);

        return newModel;
    }

    void SwapAnimator(Animator newAnimator, CharacterDescription description, GameObject oldModel = null)
    {
        // If a copy is still running, it is stopped and Animator is set back to the animator the
        // copy started from, so the new copy reads a complete source.
        if(copyAnimatorCoroutine != null)
        {
            StopCoroutine(copyAnimatorCoroutine);
            Animator = reverseAnimator;
        }
        this.copyAnimatorCoroutine = StartCoroutine(CopyAnimator(newAnimator, description, oldModel));
    }

    IEnumerator CopyAnimator(Animator newAnimator, CharacterDescription description, GameObject oldModel = null)
    {
        var newAnimControl = description.animatorController;
        // The anabiosis fuel is saved before the swap and written back near the end if the entity
        // still exists and the saved value was above 0.
        var stateBlendTime = Entity.AnabiosisEntity == null ? 0f : Entity.AnabiosisEntity.Fuel;
        var oldAnimator = Animator;
        var stateInfo = oldAnimator.GetCurrentAnimatorStateInfo(0);
        var fullHash = stateInfo.fullPathHash;
        var normalizedTime = stateInfo.normalizedTime;
        var oldParams = new Dictionary<AnimatorControllerParameterType, Dictionary<string, object>>()
        {
            { AnimatorControllerParameterType.Trigger, new Dictionary<string, object>() },
            { AnimatorControllerParameterType.Bool, new Dictionary<string, object>() },
            { AnimatorControllerParameterType.Int, new Dictionary<string, object>() },
            { AnimatorControllerParameterType.Float, new Dictionary<string, object>() }
        };
        var aParams = oldAnimator.parameters;
        foreach (var animParam in aParams)
        {
            Dictionary<string, object> strikeDictionary;
            if (!oldParams.TryGetValue(animParam.type, out strikeDictionary))
                continue;
            switch (animParam.type)
            {
                case AnimatorControllerParameterType.Bool:
                case AnimatorControllerParameterType.Trigger:
                    // For a trigger, GetBool reports whether it is currently set, so only set
                    // triggers are fired again on the new animator.
                    oldParams[animParam.type].Add(animParam.name, oldAnimator.GetBool(animParam.name));
                    break;
                case AnimatorControllerParameterType.Int:
                    oldParams[animParam.type].Add(animParam.name, oldAnimator.GetInteger(animParam.name));
                    break;
                case AnimatorControllerParameterType.Float:
                    oldParams[animParam.type].Add(animParam.name, oldAnimator.GetFloat(animParam.name));
                    break;
            }
        }
        // Layer weights are saved by index and later applied by the same index to the new
        // animator.
        var layerWeights = new float[oldAnimator.layerCount];
        for (int i = 0; i < layerWeights.Length; i++)
            layerWeights[i] = oldAnimator.GetLayerWeight(i);

        newAnimator.runtimeAnimatorController = newAnimControl;
        Animator = newAnimator;
        // reverseAnimator lets SwapAnimator go back to this animator if the copy is cut short.
        reverseAnimator = oldAnimator;

        // The entity's state configs are rebuilt from the new description and pushed into the new
        // animator's state behaviours before it starts running.
        Entity.InitStates(description);
        var statesDesc = newAnimator.GetBehaviours<CharacterState>();
        foreach (var state in statesDesc)
        {
            CharStateConfig config;
            if (Entity.StateDesc.TryGetValue(state.State, out config))
                state.Init(config);
        }
        var lastState = CurrentState;
        // The new controller needs a frame to initialise before parameters and Play take effect.
        yield return new WaitForEndOfFrame();//to wait for initialization of new animator

        foreach (var key in oldParams)
        {
            foreach (var param in key.Value)
            {
                switch (key.Key)
                {
                    case AnimatorControllerParameterType.Trigger:
                        if ((bool)param.Value)
                            newAnimator.SetTrigger(param.Key);
                        break;
                    case AnimatorControllerParameterType.Bool:
                        newAnimator.SetBool(param.Key, (bool)param.Value);
                        break;
                    case AnimatorControllerParameterType.Int:
                        newAnimator.SetInteger(param.Key, (int)param.Value);
                        break;
                    case AnimatorControllerParameterType.Float:
                        newAnimator.SetFloat(param.Key, (float)param.Value);
                        break;
                }
            }
        }
        for (int i = 0; i < layerWeights.Length; i++)
            newAnimator.SetLayerWeight(i, layerWeights[i]);
        
        newAnimator.Play(fullHash, -1, normalizedTime);
        // The cached controller data below is refreshed only after layer 0 reports the state that
        // was saved.
        yield return new WaitUntil(() => { return newAnimator.GetCurrentAnimatorStateInfo(0).fullPathHash == fullHash; });
        newAnimator.applyRootMotion = true;
        animatorController = newAnimControl;
        clips = ((AnimatorOverrideController)newAnimControl).clips;
        hasFlashlightLayer = newAnimator.GetLayerIndex("Flashlight");
        leftHandLayer = newAnimator.GetLayerIndex("LeftHand");
        TaskAnimationType = CharacterInteractionAnimationsType.none;
        // Destroyed only when SwapModel passed in the previously active model.
        if (oldModel != null) Destroy(oldModel);
        // An active task gets its override controller rebuilt on the new base, and its animation
        // index is written after a further frame of initialisation.
        if (Entity.ActiveTask != null)
        {
            AnimatorOverrideController newController = new AnimatorOverrideController();
            newController.runtimeAnimatorController = newAnimControl;
            PrepateTaskAnimations(newController, Entity.ActiveTask.task);
            Animator.runtimeAnimatorController = newController;
            yield return new WaitForEndOfFrame(); //to wait for initialization of new animator
            if (Entity.ActiveTask != null)
                TaskAnimationType = Entity.ActiveTask.task.InteractionAnimation;
        }
        if (stateBlendTime > 0 && Entity.AnabiosisEntity != null)
            Entity.AnabiosisEntity.Fuel = stateBlendTime;
        // When no state behaviour is current at this point, the state read before the swap is
        // entered directly; First throws if the new animator has no behaviour of that type.
        if(currentState == null)
        {
            SetCharacterState(statesDesc.First(s => s.State == lastState));
        }

        // The weights are set again because the task override controller may have replaced the
        // runtime controller since the first restore.
        for (int i = 0; i < layerWeights.Length; i++)
            Animator.SetLayerWeight(i, layerWeights[i]);

        // Clearing the handle lets HealthChanged set triggers again and removes the extra
        // CanSelect condition.
        copyAnimatorCoroutine = null;
    }
}
