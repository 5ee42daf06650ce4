/*
 * Plans movement over the navmesh. PreparePaths chains NavMesh.CalculatePath calls into the
 * `paths` queue, restarting each partial path from its last corner. When a search makes no
 * progress it can try a short TryJump sideways to reach the navmesh again. UpdatePaths then gives
 * the queued segments to the agent one by one through SetAgentNextPath, and it snaps the character
 * across any gap between segments. The holder searches pick heroes and zone props that offer a
 * wanted task and have an interaction point that can be reached.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Balance;
using UnityEngine;
using UniLinq;

public abstract partial class Character : MonoBehaviour, ITaskLocatorHolder
{
    protected bool HasTargetTasks(IEnumerable<TaskInstance> source, IEnumerable<global::Balance.Task> target)
    {
        if (source == null)
            return false;

        // Tasks already in progress are ignored unless they are the entity's potential task; one
        // matching target task is enough.
        IEnumerable<TaskInstance> filteredTasks = source.Where(sourceTask => !sourceTask.IsInProgress || Entity.PotentialTask == sourceTask);
        return filteredTasks.Any(sourceTask => target.Any(targetTask => sourceTask.task == targetTask));
    }

    protected bool PreparePaths(Vector3 destination, bool result = false)
    {
        // If the caller passes result as true, the queued segments are kept and no new search is
        // made. Otherwise the queue is rebuilt from the current position.
        if (!result)
            paths.Clear();

        result = result || (IsValidDestination(destination) && PreparePaths(transform.position, destination, paths, maxAttemptsCount));

        // lastPathDestinationPos is the last corner of the last queued segment, and
        // LastPathDestinationPos returns it while segments remain.
        if(result)
        {
            var lastPath = paths.LastOrDefault();
            lastPathDestinationPos = lastPath.corners.Last();

            if (B.worldGeneration.Editor.logCharacterAgent)
            {
                Vector3 destinationHeightless = destination;
                destinationHeightless.y = lastPathDestinationPos.y;
                var distance = lastPathDestinationPos - destinationHeightless;
                // This horizontal mismatch check only runs when agent logging is on. A last point
                // more than 0.6 units from the destination then rejects the whole plan.
                if (distance.magnitude > 0.6f)
                {
                    LogModule<LogModuleConfigs.Global>.e("Prepared path last point ({0}) is too far from destination point position({1}). Distance is {2}.", lastPathDestinationPos, destinationHeightless, distance.magnitude);
                    result = false;
                }
            }
        }

        if (!result)
            paths.Clear();

        return result;
    }

    protected bool IsValidDestination(Vector3 destination)
    {
        // During a pending zone transition any destination is accepted; otherwise the
        // destination's grid cell must lie inside the current zone border.
        return SceneObj<GamePanel>.SceneInstance.NextZoneTransition || R.game.world.CurrentZone.Shape.shape.border.ContainsPoint(B.ABC.ToGrid(destination));
    }

    protected bool GetBlockerDoor()
    {
        DoorEntity door;
        TaskLocator doorLocator;
        GetBlockerDoor(out door, out doorLocator);
        return door != null;
    }

    protected void GetBlockerDoor(out DoorEntity doorEntity, out TaskLocator taskLocator)
    {
        doorEntity = null;
        taskLocator = null;
        ZoneEntity zoneEntity = R.game.world.CurrentZone;
        // Scans the objects under the mouse for furniture that is a blocker of the current zone.
        // It returns the first locked door on it whose PredefinedCommonPropsInstantiator exists
        // and is not flagged isBlocker; doors without that component are skipped.
        for (var i = 0; i < InputController.ObjectsUnderMouse.Count; i++)
        {
            Furniture furniture = InputController.ObjectsUnderMouse[i].GetComponent<Furniture>();
            if (furniture == null || !zoneEntity.Blockers.Contains(furniture.Entity)) continue;
            Door[] doors = furniture.GetComponentsInChildren<Door>();
            for (int j = 0; j < doors.Length; j++)
            {
                if (!doors[j].IsLocked) continue;
                PredefinedCommonPropsInstantiator propsInstantiator = doors[j].GetComponent<PredefinedCommonPropsInstantiator>();
                if (propsInstantiator != null && !propsInstantiator.isBlocker)
                {
                    doorEntity = doors[j].Entity;
                    taskLocator = furniture.Locator;
                    return;
                }
            }
        }
    }

    public bool PreparePaths(Vector3 from, Vector3 to, Queue<NavMeshPath> paths, int attempts)
    {
        var path = new NavMeshPath();
        // Each segment is queued as soon as it is calculated, even when it is partial, so the
        // queue holds the whole chain from the start. A failed CalculatePath queues nothing.
        if (NavMesh.CalculatePath(from, to, -1, path))
        {
            paths.Enqueue(path);
            if (path.status == NavMeshPathStatus.PathComplete)
                return true;
            var corner = path.corners;
            if (path.status == NavMeshPathStatus.PathPartial)
            {
                // Each continuation takes one attempt. Starting from the default of 50, calls run
                // with 50 down to 0, so at most 51 segments are chained.
                if (attempts-- > 0)
                {
                    if (corner.Length > 1)
                        return PreparePaths(corner.Last(), to, paths, attempts);
                    Vector3 jump;
                    // from equal to the last corner means the partial search made no progress.
                    // Only then, with the fallback flag on, a short jump to a nearby navmesh point
                    // is tried.
                    if (B.worldGeneration.Editor.tryPathsFallback && from == corner.Last() && TryJump(paths, from, to, out jump, maxAttemptsCount))
                    {
                        Debug.DrawLine(from, jump, Color.blue, 5f);
                        return PreparePaths(jump, to, paths, attempts);
                    }
                }
            }
        }
        if (attempts == 0)
            LogModule<LogModuleConfigs.Global>.e("{0} PreparePaths failed because of attempts!", Entity.name);
        if (B.worldGeneration.Editor.logCharacterAgent)
        {
            LogModule<LogModuleConfigs.Global>.i("Character {0} can't build path with status {1}.", Entity.name, path.status);
        }
        return false;
    }

    public static void DrawPaths(IEnumerable<NavMeshPath> paths, float duration = 0)
    {
    }

    public static void DrawPath(NavMeshPath path, Color color, float duration = 0)
    {
    }

    /// <summary>
    /// Refused when the two points lie in different rooms or a blocking door is under the mouse.
    /// </summary>
    protected bool TryJump(IEnumerable<NavMeshPath> paths, Vector3 from, Vector3 to, out Vector3 jump, int attempts)
    {
        jump = from;
        if (R.game.world.GetRoomByPoint(from) != R.game.world.GetRoomByPoint(to) || GetBlockerDoor())
            return false;

        Func<Vector3> findLastPoint = () =>
        {
            // The direction runs from the most recent queued corner that differs from `from`
            // towards `from`, continuing the last movement. It falls back to the direction to the
            // target when there is no such corner.
            foreach (var path in paths.Reverse())
            {
                var corners = path.corners;
                for (var i = corners.Length - 1; i >= 0; i--)
                {
                    if (corners[i] != from)
                        return from - corners[i];
                }
            }
            return to - from;
        };

        var lastPointDirection = findLastPoint();
        lastPointDirection.y = 0;
        lastPointDirection.Normalize();
        float stepLength = navMeshSnotJumpLength;
        // Steps shrink from navMeshSnotJumpLength by that length divided by attempts. With 0.02
        // and 50 attempts the tries are 0.02, 0.0196, 0.0192 and so on, and the first one on the
        // navmesh wins.
        while (stepLength > 0)
        {
            jump = from + lastPointDirection * stepLength;
            if (jump == from) //can't do step, step is too small
                break;
            if (jump.IsOnNavMesh())
                return true;
            stepLength -= navMeshSnotJumpLength / attempts;
        }

        return false;
    }

    protected bool UpdatePaths()
    {
        // Returns false only when no segments are queued; otherwise true, whether or not a segment
        // was handed over.
        if (paths.Count == 0)
        {
            return false;
        }
        else if (IsTargetReached(false))
        {
            // The next segment starts where the previous partial one ended or at a jump point. If
            // the agent stopped elsewhere, the transform is snapped there before the agent gets
            // the segment.
            var lastPoint = paths.Peek().corners.First();
            if (Agent.pathEndPosition != lastPoint)
            {
                if (B.worldGeneration.Editor.logCharacterAgent)
                {
                    var distance = (Agent.pathEndPosition - lastPoint).magnitude;
                    LogModule<LogModuleConfigs.Global>.w("Hero {0} jumps from {1} to {2} (distance of jump is {3}, max is {4}).", Entity.name, transform.position, lastPoint, distance, navMeshSnotJumpLength);
                }
                transform.position = lastPoint;
            }
            SetAgentNextPath();
        }
        return true;
    }

    [Obsolete("HasPath works unstable because Unity NavMeshAgent is stupid.")]
    protected bool HasPath(Vector3 destination)
    {
        NavMeshPath path;
        return HasPath(destination, out path);
    }

    [Obsolete("HasPath works unstable because Unity NavMeshAgent is stupid.")]
    protected bool HasPath(Vector3 destination, out NavMeshPath path)
    {
        path = new NavMeshPath();
        Agent.CalculatePath(destination, path);
        return path.status == NavMeshPathStatus.PathComplete;
    }

    protected void SetAgentNextPath()
    {
        // While busy with an anomaly the queue is left untouched, so the segment can be handed
        // over later.
        if (IsBusyByAnomaly)
            return;

        // Callers must make sure the queue isn't empty, because Queue.Dequeue throws on an empty
        // queue.
        var nextPath = paths.Dequeue();
        var result = Agent.SetPath(nextPath);
        // A partial path on the agent also counts as success.
        result = result || Agent.pathStatus == NavMeshPathStatus.PathPartial;

        if (!result)
        {
            // The agent is reset by toggling it off and on before one retry. The subclass fallback
            // is used only when the retry also fails.
            Agent.enabled = false;
            Agent.enabled = true;
            result = Agent.SetPath(nextPath);
            if (!result)
                result = SetPathFallback();
        }
    }

    protected virtual bool SetPathFallback()
    {
        return false;
    }

    protected bool IsTargetHolder(ITaskHolder holder, IEnumerable<global::Balance.Task> target)
    {
        // The cheap task check runs first. Reachability uses a throwaway queue, so the character's
        // own `paths` stay untouched.
        return HasTargetTasks(holder.Tasks, target) && holder.points.Any(point => PreparePaths(transform.position, point.transform.position, new Queue<NavMeshPath>(), maxAttemptsCount));
    }

    protected bool IsTargetAndCloserHolder(ITaskHolder holder, IEnumerable<global::Balance.Task> target, float distance)
    {
        // Distance is checked before the more costly task and path checks.
        return IsCloseEnough(holder, distance) && IsTargetHolder(holder, target);
    }

    protected IEnumerable<ITaskHolder> SearchForTargetHolder(IEnumerable<global::Balance.Task> target)
    {
        return SearchForHoldersInCurrentZone().Where(prop => IsTargetHolder(prop, target));
    }

    protected IEnumerable<ITaskHolder> SearchForTargetAndCloserHolder(IEnumerable<global::Balance.Task> target, float distance)
    {
        return SearchForHoldersInCurrentZone().Where(prop => IsTargetAndCloserHolder(prop, target, distance));
    }

    private IEnumerable<ITaskHolder> SearchForHoldersInCurrentZone()
    {
        var heroHolders = R.game.world.squad.HeroesAsHolders.AsEnumerable();
        // Heroes come first, followed by every prop of the current zone. The sequence is lazy and
        // reflects the squad and zone when it is enumerated.
        return heroHolders.Concat(R.game.world.CurrentZone.AllProps.Select(prop => (ITaskHolder)prop));
    }

    public bool IsCloseEnough(ITaskHolder holder, float distance)
    {
        // Squared lengths avoid a square root, and a holder exactly at the distance doesn't count
        // as close.
        return (holder.InstancePos - transform.position).sqrMagnitude < distance * distance;
    }
}
