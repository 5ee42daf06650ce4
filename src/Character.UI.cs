/*
 * Helpers for facing, quick-time decisions, task reach checks and finding characters by name.
 * GetLookAtAngle uses the same 90-degree offset as Angle. While a decision window is open the
 * agent is disabled, and DecisionCompleted enables it again. IsTargetReached accepts a target only
 * when the agent's path ends at its destination. It then compares either that destination or the
 * final queued point against the stopping distance.
 */
using System.Collections;
using System.Collections.Generic;
using Balance;
using DG.Tweening;
using UnityEngine;
using UniLinq;

public abstract partial class Character : MonoBehaviour, ITaskLocatorHolder
{
    public float GetLookAtAngle(Vector3 target)
    {
        Vector3 direction = target - transform.position;
        // Example: a target straight along +z gives atan2(0, 1) = 0 degrees, minus 90, so -90.
        // Writing -90 to Angle sets a yaw of 0, which faces +z.
        return Mathf.Atan2(direction.x, direction.z) * 180 / Mathf.PI - 90;
    }

    public void MakeDecision(QTE qte, IEnumerable<ICharacterModifyAction> action)
    {
        MakingDecision = SceneObj<GamePanel>.SceneInstance.ShowQTE(this, qte, action);
        // The agent gets its speed and animation once more before it is disabled for the decision.
        AgentControl();
        Agent.enabled = false;
    }

    public void DecisionCompleted()
    {
        if (MakingDecision == null)
            return;
        // Without an active task, or with the window already inactive, the window is destroyed;
        // otherwise it is only hidden.
        if (Entity.ActiveTask == null || !MakingDecision.isActiveAndEnabled)
            MakingDecision.Dtor(true);
        else
            MakingDecision.SetActive(false);
        Agent.enabled = true;
    }

    public bool CanPerformTaskAtDistance()
    {
        var potentialTask = Entity.PotentialTask;

        if (potentialTask == null || !potentialTask.task.AtDistance || potentialTask.TaskHolder.InstanceGameObject == null)
        {
            return false;
        }

        var distance = potentialTask.task.Distance;
        // The distance limit is inclusive here. The holder must also be visible to the locator.
        var closeEnough = (potentialTask.TaskHolder.InstancePos - transform.position).sqrMagnitude <= distance * distance;

        if (!closeEnough)
        {
            return false;
        }

        return Locator.IsVisible(potentialTask.TaskHolder);
    }

    public bool IsTargetReached(bool finalTarget = true)
    {
        // A partial path whose end differs from the destination never counts as reached.
        if (Agent.pathEndPosition != Agent.destination)
            return false;
        var target = Agent.destination;
        if (finalTarget)
            target = LastPathDestinationPos;
        var distance = (target - transform.position).magnitude;
        // With finalTarget false, only the current segment's destination is checked, which
        // UpdatePaths uses to move to the next segment.
        return distance - Mathf.Epsilon <= Agent.stoppingDistance;
    }

    public bool HolderIsCharacter(string name, out ITaskHolder holder)
    {
        CharacterEntity hero = R.game.world.squad.Heroes.ToList().Find((c) => { return c.name == name; });
        // Heroes are matched by entity name first. Only when none matches is an NPC with that
        // NpcID searched among all characters.
        holder = hero == null ? R.game.world.squad.Characters.ToList().Find((c) => { return c.Instance is NPC && c.NpcID == name; }) : hero;
        return holder != null;
    }
}
