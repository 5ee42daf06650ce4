// Stand-in for the engine's Renderer: keeps materials (instancing them on .material access) and settings.
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] shared = new Material[0];
        bool[] owned = new bool[0];

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;

        public Material[] sharedMaterials
        {
            get => (Material[])shared.Clone();
            set
            {
                shared = (Material[])value.Clone();
                owned = new bool[shared.Length];
            }
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < shared.Length; i++)
                    Own(i);
                return (Material[])shared.Clone();
            }
            set
            {
                shared = (Material[])value.Clone();
                owned = new bool[shared.Length];
                for (int i = 0; i < owned.Length; i++)
                    owned[i] = true;
            }
        }

        public Material material
        {
            get => shared.Length > 0 ? Own(0) : null;
            set => materials = new[] { value };
        }

        Material Own(int i)
        {
            if (!owned[i] && shared[i] != null)
            {
                shared = (Material[])shared.Clone();
                owned = (bool[])owned.Clone();
                shared[i] = new Material(shared[i]) { name = shared[i].name + " (Instance)" };
                owned[i] = true;
            }
            return shared[i];
        }
    }
}
