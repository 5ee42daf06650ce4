// Stand-in for the engine's OffMeshLinkData: the open NavMesh has no off-mesh links, so it is always empty.
namespace UnityEngine
{
    public struct OffMeshLinkData
    {
    }
}
