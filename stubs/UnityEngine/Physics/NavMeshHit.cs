// Stand-in for the engine's NavMeshHit: the result of a NavMesh query.
namespace UnityEngine
{
    public struct NavMeshHit
    {
        public Vector3 position { get; set; }

        public float distance { get; set; }

        public bool hit { get; set; }
    }
}
