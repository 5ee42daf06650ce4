/*
 * Carries and drops other characters or props. Carry runs CarryRoutine. It swaps the model, waits
 * for the animator copy, then sets Carried, which updates the links and the carry animations. The
 * load is then attached to a bone, and a carried hero gets its pick-up trigger. Drop treats
 * characters and props differently. A character is lowered by a single coroutine, which either
 * fires "death" at once or waits for the carrier's busy state and task to finish. A bag is put on
 * the ground below the carrier right away. DropWhenDestroy releases the load of either side
 * without animation.
 */
using System.Collections;
using System.Collections.Generic;
using Balance;
using UnityEngine;

public abstract partial class Character : MonoBehaviour, ITaskLocatorHolder
{
    private void SetCarryAnimations(bool carry)
    {
        if (carry)
        {
            Freeze = false;
            Fear = false;
            // While carrying, fear and freeze blend out and the flashlight is put away; after the
            // carry ends the flashlight returns only if it is wanted.
            HasFlashlight = false;
        }
        else
        {
            HasFlashlight = ShouldTakeFlashlight;
        }

        bool carriesCharacter = carried is Character;
        Animator.SetFloat("carryBody", carry && carriesCharacter ? 1 : 0);
        Animator.SetFloat("carryBag", carry && !carriesCharacter ? 1 : 0);
    }

    private IEnumerator CarryRoutine(ITaskLocatorHolder carried, string boneToAttach)
    {
        // The field is set without the setter during the model swap, so the links and carry
        // animations are applied only after the copy has finished.
        this.carried = carried;
        SwapModel();
        // Yielding the copy coroutine waits until it completes.
        yield return copyAnimatorCoroutine;
        this.carried = null;
        Carried = carried;
        // Waits for the carrier to be busy with the pick-up, or for no task to be active.
        yield return new WaitUntil(() => { return CurrentState == CharacterState.StateType.Busy || Entity.ActiveTask == null; });
        // When the named bone isn't found, the load is attached to the model root.
        var bone = transform.FindChildRecursively(boneToAttach) ?? Model.transform;
        var mb = (MonoBehaviour)carried;
        var hero = carried as Character;

        if (hero != null)
        {
            // A carried hero is stood upright and shifted by the offset between the carrier and
            // the interaction position before it is parented.
            hero.SetColliderAngle(0);
            var delta = transform.position - Entity.InteractionEntity.Position;
            hero.transform.position += delta; // Fix bug with anabioted hero pos
        }
        mb.SetParent(bone);
        if (hero == null)
        {
            mb.transform.ResetPosition();
            mb.transform.ResetRotation();
        }
        yield return new WaitUntil(() => { return Animator.isInitialized; });
        if (hero != null)
        {
            hero.Animator.SetTrigger("pickCarried");
            yield return SyncCarriedAnimations();
        }
    }

    public void Carry(ITaskLocatorHolder carried, string boneToAttach)
    {
        StartCoroutine(CarryRoutine(carried, boneToAttach));
    }

    private IEnumerator DropCharacterRoutine(float angle, bool force)
    {
        if (Carried == null)
        {
            LogModule<LogModuleConfigs.Global>.e("Requset: {0} to drop Carried Character, but Carried = NULL");
            yield break;
        }

        var carried = (Character)Carried;
        // A forced drop fires "death" on the carried character right away. Otherwise the routine
        // waits for the busy state, a ready animator and the end of the task around "downCarried".
        if (force)
        {
            carried.Animator.SetTrigger("death");
        }
        else
        {
            yield return new WaitUntil(() => { return CurrentState == CharacterState.StateType.Busy; });
            yield return new WaitUntil(() => { return Animator.isInitialized; });
            carried.Animator.SetTrigger("downCarried");
            yield return new WaitUntil(() => { return Entity.ActiveTask == null; });
        }

        DropHero();
        carried.SetColliderAngle(angle);
        // Clearing Carried resets the links and carry animations. The handle is then cleared so
        // Drop can start another drop.
        Carried = null;
        dropHeroCoroutine = null;
    }

    protected void DropWhenDestroy()
    {
        // Carrying and being carried are both handled. A carried character asks its carrier to
        // drop everything and then clears its own Carrier.
        if (Carried != null)
        {
            DropHero();
            var hero = Carried as Character;
            if (hero != null)
                hero.SetColliderAngle(90);
            Carried = null;
        }
        else if (Carrier != null)
        {
            Carrier.DropWhenDestroy();
            Carrier = null;
        }
    }

    private void DropHero()
    {
        var carried = Carried as MonoBehaviour;
        if (!carried)
        {
            LogModule<LogModuleConfigs.Global>.e("Failed drop hero");
            return;
        }
        carried.SetParent(null);
        var pos = carried.transform.localPosition;
        var rot = carried.transform.localEulerAngles;
        // The dropped character keeps its position and yaw, but its y position and z roll are set
        // to 0.
        rot.z = 0;
        pos.y = 0;
        carried.transform.localPosition = pos;
        carried.transform.localEulerAngles = rot;
    }

    private void DropBag()
    {
        var carried = Carried as MonoBehaviour;
        carried.SetParent(null);
        // A bag is placed at the carrier's ground position with only its yaw kept.
        var pos = this.transform.position;
        var rot = carried.transform.localEulerAngles;
        rot.x = 0;
        rot.z = 0;
        pos.y = 0;
        carried.transform.position = pos;
        carried.transform.localEulerAngles = rot;
    }

    public void Drop(float angle, bool force = false)
    {
        if (Carried is Character)
        {
            // Only one drop coroutine runs at a time; further requests are ignored until it
            // finishes.
            if (dropHeroCoroutine == null)
                dropHeroCoroutine = StartCoroutine(DropCharacterRoutine(angle, force));
        }
        else
        {
            DropBag();
            Carried = null;
        }
    }
}
