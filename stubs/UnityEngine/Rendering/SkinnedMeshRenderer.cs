// Stand-in for the engine's SkinnedMeshRenderer: keeps its mesh and bone bindings.
namespace UnityEngine
{
    public class SkinnedMeshRenderer : Renderer
    {
        public Transform[] bones { get; set; } = new Transform[0];
        public Transform rootBone { get; set; }
        public Mesh sharedMesh { get; set; }
    }
}
