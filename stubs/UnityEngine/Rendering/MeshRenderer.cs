// Stand-in for the engine's MeshRenderer: a Renderer for a MeshFilter's mesh.
namespace UnityEngine
{
    public class MeshRenderer : Renderer
    {
    }
}
