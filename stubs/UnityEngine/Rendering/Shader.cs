// Stand-in for the engine's Shader: a named asset; Find returns the one shader object per name.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> all = new Dictionary<string, Shader>();

        public static Shader Find(string name)
        {
            if (!all.TryGetValue(name, out var s) || s == null)
                all[name] = s = new Shader { name = name };
            return s;
        }
    }
}
