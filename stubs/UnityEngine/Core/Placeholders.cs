// Part of the engine stand-in: scenes and prefabs are not written, so a new script's serialized references that
// a scene would have filled get blank placeholders (child objects, blank assets, new instances, empty lists); a child
// already named as the field (a prefab from data/ describes its children) is taken instead.
using System;
using System.Collections;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Placeholders
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        const int MaxDepth = 6;
        [ThreadStatic] static int depth;

        internal static bool IsSerialized(FieldInfo field)
        {
            if (field.IsStatic || field.IsInitOnly || typeof(Delegate).IsAssignableFrom(field.FieldType))
                return false;
            if (field.GetCustomAttributes(true).Any(a => a.GetType().Name == "NotSerializedAttribute"))
                return false;
            return field.IsPublic ? !field.IsNotSerialized : field.IsDefined(typeof(SerializeField), true);
        }

        internal static void Fill(object target, Component owner = null)
        {
            if (target.GetType().Assembly == typeof(Object).Assembly || depth >= MaxDepth)
                return;
            depth++;
            try
            {
                for (var t = target.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                    foreach (var field in t.GetFields(Flags).Where(IsSerialized))
                        if (field.GetValue(target) == null || (field.GetValue(target) is Object o && o == null))
                        {
                            var value = Make(field.FieldType, field.Name, target as Component ?? owner);
                            if (value != null)
                                field.SetValue(target, value);
                        }
            }
            finally
            {
                depth--;
            }
        }

        static object Make(Type type, string name, Component owner)
        {
            if (type == typeof(string))
                return "";
            if (type.IsArray)
                return type.GetArrayRank() == 1 ? Array.CreateInstance(type.GetElementType(), 0) : null;
            if (type.IsInterface || type.IsAbstract || type.IsGenericTypeDefinition)
                return null;
            if (typeof(IList).IsAssignableFrom(type) && type.IsGenericType)
                return Activator.CreateInstance(type);
            // A field named as a prefab stands for an asset, anything else for an object of the scene.
            if (name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0)
                owner = null;
            // A child the prefab already has under the field's name is the object the field names; deeper, one that data/ describes.
            var named = (owner?.transform.children.FirstOrDefault(c => c.name == name)
                ?? owner?.GetComponentsInChildren<Transform>(true).FirstOrDefault(c => c.name == name && !c.gameObject.placeholder && c.gameObject.asset))?.gameObject;
            if (type == typeof(GameObject))
                return named ?? Blank(name, owner);
            if (typeof(Component).IsAssignableFrom(type))
            {
                var found = named == null ? null : type == typeof(Transform) ? named.transform : named.GetComponent(type);
                if (found != null)
                    return found;
                var holder = Blank(name, owner);
                return type == typeof(Transform) ? holder.transform : holder.GetComponent(type);
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
                return Headless.AssetOfType?.Invoke(type) ?? ScriptableObject.CreateInstance(type);
            if (typeof(Object).IsAssignableFrom(type))
            {
                var asset = (Object)Activator.CreateInstance(type, true);
                asset.name = name;
                return asset;
            }
            if (type.IsSerializable && !type.IsValueType && type.GetConstructor(Type.EmptyTypes) != null && type.Namespace?.StartsWith("System") != true)
            {
                var instance = Activator.CreateInstance(type);
                Fill(instance, owner);
                return instance;
            }
            return null;
        }

        /// <summary>A placeholder the code instantiates stands for a prefab: it leaves the scene and becomes an asset.</summary>
        internal static void MakePrefab(GameObject go)
        {
            if (go.activeInHierarchy)
                Lifecycle.HierarchyActivationChanged(go, false);
            go.transform.parent?.children.Remove(go.transform);
            go.transform.ParentTo(null);
            foreach (var t in go.GetComponentsInChildren<Transform>(true))
            {
                t.gameObject.asset = true;
                Headless.Unregister(t.gameObject);
            }
        }

        /// <summary>A blank object standing for a scene or prefab object: a child of the script's object, or an asset.</summary>
        internal static GameObject Blank(string name, Component owner)
        {
            bool underOwner = owner != null && owner.gameObject != null;
            // Under a UI element a blank is a UI element too, with a RectTransform.
            var go = new GameObject(name, underOwner && owner.transform is RectTransform, underOwner ? owner.gameObject.asset : true) { placeholder = true };
            if (underOwner)
                go.transform.SetParent(owner.transform, false);
            return go;
        }
    }
}
