/*
 * Moves the object along a navmesh path without the engine's agent. A path is kept as its corners
 * after the start, and each Update walks the position forward through them. The speed ramps up by
 * acceleration and each step is capped so the object halts stoppingDistance short of the end.
 * Arriving clears the corners, which makes hasPath false and idles later updates until a new path
 * is set. SetDestination finds a path from the current position and hands it to SetPath. Stop
 * freezes motion but keeps the path for Resume, and turning happens only about the vertical axis,
 * toward the horizontal velocity.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// INavMeshAgent that moves the object itself along navmesh paths: it speeds up by acceleration,
/// turns by angularSpeed and stops within stoppingDistance of the path's end.
/// </summary>
public class NavMeshAgentModified : MonoBehaviour, INavMeshAgent
{
    /// <summary>
    /// Corners still ahead, nearest first; Update removes each one as it is passed, so an empty
    /// list means there is nothing left to walk.
    /// </summary>
    private readonly List<Vector3> corners = new List<Vector3>();
    private NavMeshPath currentPath = new NavMeshPath();
    private bool stopped;
    /// <summary>
    /// Speed reached so far; it grows toward speed and drops to zero on Stop, ResetPath, OnDisable
    /// and arrival, so motion restarts from rest.
    /// </summary>
    private float currentSpeed;

    public float acceleration { get; set; } = 8f;
    public float angularSpeed { get; set; } = 120f;
    public Vector3 destination { get; private set; }
    public Vector3 pathEndPosition { get; private set; }
    public NavMeshPathStatus pathStatus { get; private set; } = NavMeshPathStatus.PathInvalid;
    public float radius { get; set; } = 0.5f;
    public float speed { get; set; } = 3.5f;
    public float stoppingDistance { get; set; }
    public bool updatePosition { get; set; } = true;
    public bool updateRotation { get; set; } = true;
    public int avoidancePriority { get; set; } = 50;
    public Vector3 velocity { get; private set; }

    public bool hasPath
    {
        // A disabled component reports no path even if corners remain.
        get { return corners.Count > 0 && isActiveAndEnabled; }
    }

    public bool pathPending
    {
        get { return false; }
    }

    public OffMeshLinkData nextOffMeshLinkData
    {
        get { return new OffMeshLinkData(); }
    }

    public NavMeshPath path
    {
        get { return currentPath; }
        set { SetPath(value); }
    }

    public float remainingDistance
    {
        get
        {
            // Sums straight segments from the current position through each remaining corner: at
            // (0,0,0) with corners (3,0,0) and (3,0,4) it gives 3 + 4 = 7; with no corners it is
            // 0.
            var from = transform.position;
            var sum = 0f;
            foreach (var corner in corners)
            {
                sum += (corner - from).magnitude;
                from = corner;
            }
            return sum;
        }
    }

    public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
    {
        return NavMesh.CalculatePath(transform.position, targetPosition, NavMesh.AllAreas, path);
    }

    public bool SetDestination(Vector3 target)
    {
        var newPath = new NavMeshPath();
        return isActiveAndEnabled && CalculatePath(target, newPath) && SetPath(newPath);
    }

    public bool SetPath(NavMeshPath newPath)
    {
        // A null path becomes an empty array, so the length check returns false before
        // newPath.status is read.
        var points = newPath == null ? new Vector3[0] : newPath.corners;
        if (!isActiveAndEnabled || points.Length == 0 || newPath.status == NavMeshPathStatus.PathInvalid)
            return false;

        currentPath = newPath;
        corners.Clear();
        // The first corner is the start position and is skipped; a one-corner path keeps that
        // corner as its goal.
        corners.AddRange(points.Skip(points.Length > 1 ? 1 : 0));
        destination = pathEndPosition = points[points.Length - 1];
        pathStatus = newPath.status;
        return true;
    }

    public void ResetPath()
    {
        corners.Clear();
        currentPath = new NavMeshPath();
        currentSpeed = 0f;
        velocity = Vector3.zero;
        destination = pathEndPosition = transform.position;
    }

    public void Stop()
    {
        stopped = true;
        currentSpeed = 0f;
        velocity = Vector3.zero;
    }

    public void Resume()
    {
        stopped = false;
    }

    void OnDisable()
    {
        corners.Clear();
        currentSpeed = 0f;
        velocity = Vector3.zero;
    }

    void Update()
    {
        var dt = Time.deltaTime;
        // A zero dt, as when time is paused, must return here because velocity is divided by dt
        // below.
        if (!hasPath || stopped || dt <= 0f)
        {
            velocity = Vector3.zero;
            return;
        }

        currentSpeed = Mathf.Min(speed, currentSpeed + acceleration * dt);
        var start = transform.position;
        var position = start;
        // Capped so the walk ends at stoppingDistance: speed 3.5 and dt 0.1 give 0.35, but with 1
        // left and stoppingDistance 0.8 the step is 0.2; a negative cap skips the loop.
        var step = Mathf.Min(currentSpeed * dt, remainingDistance - stoppingDistance);
        while (step > 0f && corners.Count > 0)
        {
            var toCorner = corners[0] - position;
            var distance = toCorner.magnitude;
            // The corner is reached within this step, so it is consumed and the leftover length
            // carries on toward the next one.
            if (distance <= step)
            {
                position = corners[0];
                corners.RemoveAt(0);
                step -= distance;
            }
            else
            {
                position += toCorner * (step / distance);
                step = 0f;
            }
        }

        // Taken from the actual displacement, and computed even when updatePosition leaves the
        // transform untouched.
        velocity = (position - start) / dt;
        if (updatePosition)
            transform.position = position;
        // The small tolerance absorbs float error so arrival is still detected when the remainder
        // is not exactly stoppingDistance.
        if (remainingDistance <= stoppingDistance + 1e-4f)
        {
            corners.Clear();
            currentSpeed = 0f;
        }

        var flat = new Vector3(velocity.x, 0f, velocity.z);
        if (updateRotation && flat.sqrMagnitude > 1e-8f)
        {
            var yaw = transform.eulerAngles.y;
            // Atan2(x, z) gives the heading measured from +Z; DeltaAngle wraps to -180..180 so the
            // turn goes the short way, e.g. yaw 350 toward 10 gives +20.
            var turn = Mathf.DeltaAngle(yaw, Mathf.Atan2(flat.x, flat.z) * Mathf.Rad2Deg);
            // At most angularSpeed * dt degrees per frame, e.g. 120 * 0.1 = 12; pitch and roll are
            // set to zero.
            transform.rotation = Quaternion.Euler(0f, yaw + Mathf.Clamp(turn, -angularSpeed * dt, angularSpeed * dt), 0f);
        }
    }
}
