// Stand-in for the engine's LayerMask: a bit mask of layers with a fixed table of layer names (unknown names take the next free user layer).
using System;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Unlike the engine, where NameToLayer gives -1 for an undefined name, a new name here claims
    /// the first empty slot from 8, so GetMask includes it.
    /// </summary>
    public struct LayerMask
    {
        static readonly string[] names = new string[32];
        int m_Mask;

        static LayerMask()
        {
            string[] known = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "Snow", "Walls", "SeeThrough" };
            known.CopyTo(names, 0);
        }

        public int value
        {
            get { return m_Mask; }
            set { m_Mask = value; }
        }

        public static implicit operator int(LayerMask mask)
        {
            return mask.m_Mask;
        }

        public static implicit operator LayerMask(int intVal)
        {
            return new LayerMask { m_Mask = intVal };
        }

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
                return -1;
            lock (names)
            {
                int layer = Array.IndexOf(names, layerName);
                if (layer < 0 && (layer = Array.IndexOf(names, null, 8)) >= 0)
                    names[layer] = layerName;
                return layer;
            }
        }

        public static int GetMask(params string[] layerNames)
        {
            return layerNames.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (m, l) => m | 1 << l);
        }
    }
}
