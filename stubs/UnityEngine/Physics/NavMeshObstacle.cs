// Stand-in for the engine's NavMeshObstacle: only switched on and off; the open NavMesh is not carved.
namespace UnityEngine
{
    public class NavMeshObstacle : Behaviour
    {
    }
}
