// Stand-in for the engine's NavMesh: the walkable surface is open everywhere, so paths are straight lines and samples land where asked.
namespace UnityEngine
{
    public static class NavMesh
    {
        public const int AllAreas = -1;

        public static int pathfindingIterationsPerFrame { get; set; } = 100;

        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            path.Set(new[] { sourcePosition, targetPosition }, NavMeshPathStatus.PathComplete);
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
