// Stand-in for the engine's ScriptableObject: a data asset, created blank or loaded from data/.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            var asset = (ScriptableObject)Activator.CreateInstance(type, true);
            Placeholders.Fill(asset);
            Lifecycle.Call(asset, "Awake", null);
            Lifecycle.Call(asset, "OnEnable", null);
            return asset;
        }

        public static ScriptableObject CreateInstance(string className)
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                var type = assembly.GetType(className);
                if (type != null)
                    return CreateInstance(type);
            }
            return null;
        }
    }
}
