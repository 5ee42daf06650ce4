/*
 * Tells whether a point lies on the navmesh, allowing it to be up to 0.1 units away.
 */
using UnityEngine;

public static class NavMeshExtensions
{
    private const float MaxDistanceToMesh = 0.1f;

    public static bool IsOnNavMesh(this Vector3 position)
    {
        NavMeshHit hit;
        return NavMesh.SamplePosition(position, out hit, MaxDistanceToMesh, NavMesh.AllAreas);
    }
}
