/*
 * Passes every interface member straight to the engine NavMeshAgent on the same object. The agent
 * is found once and cached, and is added if the object has none. Enabling or disabling this
 * component does the same to that agent.
 */
using UnityEngine;

/// <summary>
/// INavMeshAgent over the object's engine NavMeshAgent; enabling or disabling this component
/// enables or disables the agent with it.
/// </summary>
public class NavMeshAgentSynchronized : MonoBehaviour, INavMeshAgent
{
    /// <summary>
    /// Cached agent; filled on first use through Agent.
    /// </summary>
    private NavMeshAgent agent;

    private NavMeshAgent Agent
    {
        // Looks up an existing agent before adding one, so an agent set up on the object keeps its
        // settings.
        get { return agent ?? (agent = GetComponent<NavMeshAgent>() ?? gameObject.AddComponent<NavMeshAgent>()); }
    }

    void OnEnable()
    {
        // Reading Agent here means the engine agent exists and is on from the first time this
        // component is enabled.
        Agent.enabled = true;
    }

    void OnDisable()
    {
        Agent.enabled = false;
    }

    public float acceleration { get { return Agent.acceleration; } set { Agent.acceleration = value; } }
    public float angularSpeed { get { return Agent.angularSpeed; } set { Agent.angularSpeed = value; } }
    /// <summary>
    /// Read-only here; a new destination goes through SetDestination.
    /// </summary>
    public Vector3 destination { get { return Agent.destination; } }
    public bool hasPath { get { return Agent.hasPath; } }
    public OffMeshLinkData nextOffMeshLinkData { get { return Agent.nextOffMeshLinkData; } }
    public Vector3 pathEndPosition { get { return Agent.pathEndPosition; } }
    public bool pathPending { get { return Agent.pathPending; } }
    public NavMeshPathStatus pathStatus { get { return Agent.pathStatus; } }
    public float radius { get { return Agent.radius; } set { Agent.radius = value; } }
    public float speed { get { return Agent.speed; } set { Agent.speed = value; } }
    public float stoppingDistance { get { return Agent.stoppingDistance; } set { Agent.stoppingDistance = value; } }
    public bool updatePosition { get { return Agent.updatePosition; } set { Agent.updatePosition = value; } }
    public bool updateRotation { get { return Agent.updateRotation; } set { Agent.updateRotation = value; } }
    public int avoidancePriority { get { return Agent.avoidancePriority; } set { Agent.avoidancePriority = value; } }
    public Vector3 velocity { get { return Agent.velocity; } }
    public NavMeshPath path { get { return Agent.path; } set { Agent.path = value; } }
    public float remainingDistance { get { return Agent.remainingDistance; } }

    public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
    {
        // The engine agent computes the path from its own current position.
        return Agent.CalculatePath(targetPosition, path);
    }

    public void Resume()
    {
        Agent.Resume();
    }

    public void ResetPath()
    {
        Agent.ResetPath();
    }

    public bool SetDestination(Vector3 target)
    {
        return Agent.SetDestination(target);
    }

    public bool SetPath(NavMeshPath newPath)
    {
        return Agent.SetPath(newPath);
    }

    public void Stop()
    {
        Agent.Stop();
    }
}
