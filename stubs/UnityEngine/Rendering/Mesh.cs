// Stand-in for the engine's Mesh: vertices and per-submesh triangle lists; CombineMeshes merges them.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// CombineMeshes here merges only vertex positions and triangle indices, while Unity also
    /// carries normals, UVs, colours and other vertex data into the combined mesh.
    /// </summary>
    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public int subMeshIndex { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    public class Mesh : Object
    {
        Vector3[] verts = new Vector3[0];
        List<int[]> subs = new List<int[]> { new int[0] };

        public Vector3[] vertices { get => (Vector3[])verts.Clone(); set => verts = (Vector3[])value.Clone(); }
        public int[] triangles { get => subs.SelectMany(s => s).ToArray(); set => subs = new List<int[]> { (int[])value.Clone() }; }

        public int subMeshCount
        {
            get => subs.Count;
            set
            {
                while (subs.Count < value)
                    subs.Add(new int[0]);
                subs.RemoveRange(value, subs.Count - value);
            }
        }

        public void Clear()
        {
            verts = new Vector3[0];
            subs = new List<int[]> { new int[0] };
        }

        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes = true, bool useMatrices = true)
        {
            var v = new List<Vector3>();
            var s = new List<int[]>();
            var merged = new List<int>();
            foreach (var c in combine)
            {
                if (c.mesh == null)
                    continue;
                int b = v.Count;
                var m = c.transform;
                v.AddRange(useMatrices ? c.mesh.verts.Select(p => m.MultiplyPoint3x4(p)) : c.mesh.verts);
                var tri = c.mesh.subs[c.subMeshIndex].Select(i => i + b).ToArray();
                if (mergeSubMeshes)
                    merged.AddRange(tri);
                else
                    s.Add(tri);
            }
            verts = v.ToArray();
            subs = mergeSubMeshes ? new List<int[]> { merged.ToArray() } : s;
        }
    }
}
