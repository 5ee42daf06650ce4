// Stand-in for the engine's MeshFilter: holds the mesh a renderer shows.
namespace UnityEngine
{
    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }
}
