/*
 * Mirrors the members of Unity's NavMeshAgent as an interface, covering path queries and setting,
 * destination, speed, steering, avoidance and enabled state, together with Stop and Resume. Beside
 * it are enums for network views: which transform or rigidbody parts are serialized, how a view
 * synchronizes, and how ownership passes.
 */
using Photon;

public interface INavMeshAgent
{
    float acceleration { get; set; }
    float angularSpeed { get; set; }
    UnityEngine.Vector3 destination { get; }
    bool hasPath { get; }
    UnityEngine.OffMeshLinkData nextOffMeshLinkData { get; }
    UnityEngine.Vector3 pathEndPosition { get; }
    bool pathPending { get; }
    UnityEngine.NavMeshPathStatus pathStatus { get; }
    float radius { get; set; }
    float speed { get; set; }
    float stoppingDistance { get; set; }
    bool updatePosition { get; set; }
    bool updateRotation { get; set; }
    int avoidancePriority { get; set; }
    UnityEngine.Vector3 velocity { get; }

    /// <summary>
    /// Returns a bool, and the outcome goes into the NavMeshPath passed in.
    /// </summary>
    bool CalculatePath(UnityEngine.Vector3 targetPosition, UnityEngine.NavMeshPath path);

    void Resume();

    UnityEngine.NavMeshPath path { get; set; }
    float remainingDistance { get; }

    void ResetPath();

    bool SetDestination(UnityEngine.Vector3 target);

    bool SetPath(UnityEngine.NavMeshPath newPath);

    void Stop();

    bool enabled { get; set; }

    bool isActiveAndEnabled { get; }
}

/// <summary>
/// Chooses which transform parts a view writes, and All covers position, rotation and scale
/// together.
/// </summary>
public enum OnSerializeTransform
{
    OnlyPosition,
    OnlyRotation,
    OnlyScale,
    PositionAndRotation,
    All
}

public enum OnSerializeRigidBody
{
    OnlyVelocity,
    OnlyAngularVelocity,
    All
}

/// <summary>
/// How a view sends its state: off, reliably with delta compression, unreliably, or unreliably only
/// when it changes.
/// </summary>
public enum ViewSynchronization
{
    Off,
    ReliableDeltaCompressed,
    Unreliable,
    UnreliableOnChange
}

/// <summary>
/// Fixed keeps the owner, Takeover lets another client take over, and Request asks for ownership.
/// </summary>
public enum OwnershipOption
{
    Fixed,
    Takeover,
    Request
}
