/*
 * Handles the character's lifetime after setup: teardown on destroy, fading and disappearing, the
 * start-up "Alive" animation, death, anabiosis, reanimation, teleporting and the animator's
 * reaction to health changes. Fades first switch the model's shaders to their alpha variants so
 * DOFade can take effect, and they restore the opaque variants only once the model is shown again.
 * Disappearing puts a living character through Anabiosis and the dead state's enter logic before
 * the object is deactivated or destroyed. Lying down and standing up go through SetColliderAngle,
 * which tilts the wrapper and counter-tilts the model.
 */
using System.Collections;
using System.Collections.Generic;
using Balance;
using DG.Tweening;
using UnityEngine;
using UniLinq;

public abstract partial class Character : MonoBehaviour, ITaskLocatorHolder
{
    private void OnDestroy()
    {
        // Entity is only set by Init, so a character destroyed before Init skips the whole
        // teardown.
        if (Entity != null)
        {
            SingletonComponent<GameSessionControllersAggregator>.Instance.OnSaveGame -= Entity.SaveFields;
            R.game.scheduler.Unschedule(Entity);
            DestroySelf();
            Entity.SaveFields();
            // Appearing is set to true only when the regime is MultiPlayer, and only after the
            // fields have been saved.
            Entity.Appearing = R.game.regime is MultiPlayer;
        }
    }

    protected virtual void DestroySelf()
    {
    }

    public void Disappear(float time, bool destroy = false)
    {
        // Coroutines can't be started on an inactive GameObject, so an inactive character
        // disappears at once without a fade.
        if (gameObject.activeInHierarchy)
            StartCoroutine(WaitForDisappearance(time, destroy));
        else
            Disappear(destroy);
    }

    public void SetVisibleByFade(bool show, float time = 0)
    {
        // On an inactive object this does nothing, and IsVisible keeps its old value.
        if (gameObject.activeInHierarchy)
        {
            IsVisible = show;
            if (time > 0)
                StartCoroutine(WaitForFade(show, time));
            else
                ForceFade(show);
        }
    }

    /// <summary>
    /// For a show, children are activated before alpha becomes 1. For a hide, they are deactivated
    /// after alpha reaches 0. Opaque shaders come back only on a show, so a hidden model keeps its
    /// alpha variants.
    /// </summary>
    void ForceFade(bool show)
    {
        ChangeShadersTranparency(true);
        if (show)
            SetVisible(true);
        gameObject.DOFade(show ? 1 : 0, 0);
        if (!show)
            SetVisible(false);
        if (show)
            ChangeShadersTranparency(false);
    }

    private IEnumerator WaitForFade(bool show, float time)
    {
        ChangeShadersTranparency(true);
        // The timed version follows the same order as ForceFade, but waits for the fade time
        // before the final step.
        if(show)
            SetVisible(true);
        gameObject.DOFade(show ? 1 : 0, time);
        yield return new WaitForSeconds(time);
        if (!show)
            SetVisible(false);
        if (show)
            ChangeShadersTranparency(false);
    }

    private void SetVisible(bool state)
    {
        // Both models are switched, so a swapped-in NewModel follows the same visibility as Model.
        if(NewModel != null)
            SetVisibleChildren(NewModel, state);
        SetVisibleChildren(Model, state);
    }

    private void SetVisibleChildren(GameObject model, bool state)
    {
        // Only direct children of the model are toggled.
        foreach (Transform child in model.transform)
        {
            if (child != null)
            {
                var outerwear = child.GetComponent<OuterwearObject>();
                // Non-outerwear children are always switched. An outerwear child is switched only
                // if it holds the current outerwear, or the default outerwear when Ammo has none,
                // so other outerwear stays hidden.
                if (outerwear == null || (Ammo.CurrentOuterwear != null ? outerwear.CurrentEquipment == Ammo.CurrentOuterwear : outerwear.CurrentEquipment == B.worldGeneration.DefaultOuterwear))
                    child.gameObject.SetActive(state);
            }
        }
    }

    private IEnumerator WaitForDisappearance(float time, bool destroy)
    {
        ChangeShadersTranparency(true);
        gameObject.DOFade(0, time);
        // With a time of zero or less nothing is yielded, so the routine runs Disappear within the
        // StartCoroutine call itself.
        if(time > Mathf.Epsilon)
            yield return new WaitForSeconds(time);
        Disappear(destroy);
    }

    private void Disappear(bool destroy)
    {
        if (destroy)
            R.game.world.squad.RemoveCharacter(Entity);

        // A character that isn't dead is first put into anabiosis. The dead state's OnStateEnter
        // is then called directly with a default state info, and its anabiosis entity is cleared.
        if (CurrentState != CharacterState.StateType.Dead)
        {
            Anabiosis();
            CharacterDeadState deadState= Animator.GetBehaviour<CharacterDeadState>();
            deadState.OnStateEnter(Animator, new AnimatorStateInfo(), 0);
            Entity.AnabiosisEntity = null;
        }

        // With destroy the object is destroyed after it has been removed from the squad; otherwise
        // it is only deactivated and keeps its squad entry.
        if (destroy)
            Destroy(gameObject);
        else
            gameObject.SetActive(false);
    }

    public void AliveOnStart() //for MP
    {
        StartCoroutine(AliveOnStartRoutine());
    }

    IEnumerator AliveOnStartRoutine()
    {
        // The animator speed is saved, set to 0 after playing "Alive" from its start on layer -1,
        // and restored after the wait. The pose holds still until then.
        var speed = Animator.speed;
        Animator.Play("Alive", -1, 0f);
        Animator.speed = 0f;
        yield return new WaitForEndOfFrame();
        OnAliveStarted();
        // In multiplayer every character waits 0.5 s; otherwise each waits a random 0 to 1 s, so
        // single-player characters start at different moments.
        yield return new WaitForSeconds(R.game.IsMultiPlayer ? 0.5f : UnityRandom.value);
        Animator.speed = speed;
        OnAliveCompleted();
    }

    protected virtual void OnAliveStarted()
    {
    }

    protected virtual void OnAliveCompleted()
    {
    }

    public void Kill()
    {
        // Only the four stats are zeroed here; any reaction to that comes from whatever observes
        // the stats.
        Entity.stats[StatType.Stamina].value = 0;
        Entity.stats[StatType.Warmth].value = 0;
        Entity.stats[StatType.Food].value = 0;
        Entity.stats[StatType.Health].value = 0;
    }

    public void Die()
    {
        Kill();
        Agent.enabled = false;
        // The character stops counting as a heat emitter of its current room.
        if (Entity.CurrentRoom != null)
            Entity.CurrentRoom.HeatEmitters.Remove(this.Entity);
        // An angle of 90 lays the collider wrapper on its side, as for anabiosis.
        SetColliderAngle(90);
        var ctrl = GetComponentInChildren<AnomalyEffectApplier>();
        if (ctrl != null)
            ctrl.Stop();
        OnDie();
    }

    public void Reanimate()
    {
        Agent.enabled = true;
        // A carried character is dropped by its carrier with angle 0; a character that isn't
        // carried stands its collider upright itself.
        if (Carrier != null)
        {
            this.Carrier.Drop(0f, R.game.regime.Config.AllowDropWithDie);
        }
        else
        {
            SetColliderAngle(0);
        }
        ALights.Reset();
        OnReanimate();
    }

    protected void SetColliderAngle(float angle)
    {
        // Example: with angle 90 the wrapper's x rotation becomes 90 and the model's local x
        // becomes -90, so the collider lies down while the model keeps its pose in the world.
        Vector3 wrapperRotation = transform.eulerAngles;
        wrapperRotation.x = angle;
        var modelRotation = Model.transform.localEulerAngles;
        modelRotation.x = -angle;
        transform.eulerAngles = wrapperRotation;
        Model.transform.localEulerAngles = modelRotation;

        OnSetColliderAngle(angle);
    }

    protected virtual void OnSetColliderAngle(float angle)
    {
    }

    public void Anabiosis()
    {
        StopMoving();
        ResetRotationAnimation();
        Agent.enabled = false;
        // An open quick-time decision window is destroyed before the character goes down.
        if (MakingDecision != null)
            MakingDecision.Dtor(true);
        // A character that carries something drops it at 90 degrees. A carried character asks its
        // carrier to drop it, unless its anabiosis entity is on.
        if (Carried != null)
            Drop(90, R.game.regime.Config.AllowDropWithDie);
        else if (Carrier != null && !Entity.AnabiosisEntity.IsOn)
            Carrier.Drop(90, R.game.regime.Config.AllowDropWithDie);
        SetColliderAngle(90);
        OnAnabiosis();
        // With no description, SwapModel only swaps when modelHolder already has both an active
        // and an inactive model.
        SwapModel();
    }

    protected virtual void OnReanimate()
    {
    }

    protected virtual void OnAnabiosis()
    {
    }

    public void TeleportTo(Vector3 pos, bool stop = true, bool forceGround = false)
    {
        // Dead and disappearing characters never move.
        if (CurrentState == CharacterState.StateType.Dead ||
            CurrentState == CharacterState.StateType.Disappear)
            return;

        if (stop)
        {
            StopMoving();
            OnTeleport();
        }

        // The agent is disabled while the transform moves, so it doesn't snap back to its old
        // navmesh position. Height is kept unless forceGround, and a carried character stays on its carrier.
        var buffEnable = Agent.enabled;
        Agent.enabled = false;
        if (Carrier == null)
        {
            if (!forceGround)
                pos.y = transform.position.y;
            transform.position = pos;
        }
        Agent.enabled = buffEnable;
    }

    protected virtual void OnTeleport()
    {
    }

    public void HealthChanged(float health, float delta)
    {
        // Any gain resets the accumulated loss, and each loss adds to it. For example, deltas of
        // -1, -1.5 and -0.7 sum to -3.2, which passes the default decreaseHealthWarning of 3 in
        // UpdateHealthVisual.
        if (delta > 0)
        {
            healthPerSecond = 0;
        }
        else
        {
            healthPerSecond += delta;
        }

        // The loss is still recorded above, but no trigger is set before the animator is ready or
        // while CopyAnimator is moving state to a new animator.
        if (!Animator.isInitialized || copyAnimatorCoroutine != null)
            return;

        switch (CurrentState)
        {
            case CharacterState.StateType.Dead:
            case CharacterState.StateType.Disappear:
            case CharacterState.StateType.Carried:
                return;
        }

        bool outOfHealth = health <= 0;
        bool anabioted = CurrentState == CharacterState.StateType.Anabiosis;

        // At zero health the "anabiosis" trigger fires unless the active task restricts anabiosis.
        // With health left, an anabiotic character with an anabiosis entity gets "alive". Zero
        // health while already anabiotic does nothing.
        if (outOfHealth && !anabioted)
        {
            if (Entity.ActiveTask == null || !Entity.ActiveTask.task.RestrictAnabiosis)
                Animator.SetTrigger("anabiosis");
        }
        else if (!outOfHealth)
        {
            if (anabioted && Entity.AnabiosisEntity != null)
                Animator.SetTrigger("alive");
        }
    }

    public virtual void NotifyToSwitchOnOffFlashlight(RoomEntity room, bool isOn)
    {
    }

    protected virtual void OnDie()
    {
    }

    /// <summary>
    /// Unless StopAgent is set, this pushes the current walk or run speed into the agent and
    /// updates the movement animation in the same call.
    /// </summary>
    protected void AgentControl()
    {
        if (StopAgent)
            return;

        var speed = CurrentSpeed;
        Agent.speed = speed;
        ControlMoveAnim(speed);
    }
}
