// Stand-in for the engine's NavMesh: the walkable surface is the ground less the walls (the solid colliders of the Walls
// layer, which a baked mesh leaves out), so paths are straight lines that end partial where they meet a wall, and samples
// land where asked.
using System.Linq;

namespace UnityEngine
{
    public static class NavMesh
    {
        public const int AllAreas = -1;

        public static int pathfindingIterationsPerFrame { get; set; } = 100;

        const float WallClearance = 0.05f;

        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            // Cast just above the ground; a partial path stops short of the wall, at its start when the wall is right there.
            var way = targetPosition - sourcePosition;
            var wall = way == Vector3.zero ? default(RaycastHit) : Physics.RaycastAll(new Ray(sourcePosition + Vector3.up * 0.1f, way), way.magnitude, LayerMask.GetMask("Walls")).FirstOrDefault(h => !h.collider.isTrigger);
            if (wall.collider == null)
                path.Set(new[] { sourcePosition, targetPosition }, NavMeshPathStatus.PathComplete);
            else if (wall.distance > WallClearance)
                path.Set(new[] { sourcePosition, sourcePosition + way.normalized * (wall.distance - WallClearance) }, NavMeshPathStatus.PathPartial);
            else
                path.Set(new[] { sourcePosition }, NavMeshPathStatus.PathPartial);
            return true;
        }

        public static bool Raycast(Vector3 sourcePosition, Vector3 targetPosition, out NavMeshHit hit, int areaMask)
        {
            hit = new NavMeshHit { position = targetPosition, distance = (targetPosition - sourcePosition).magnitude };
            return false;
        }

        public static bool FindClosestEdge(Vector3 sourcePosition, out NavMeshHit hit, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition, distance = float.PositiveInfinity };
            return false;
        }

        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition, hit = true };
            return true;
        }
    }
}
