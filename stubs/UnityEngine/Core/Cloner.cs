// Part of the engine stand-in: Object.Instantiate as a deep copy, references inside the copy remapped to the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (original == null)
                throw new ArgumentException("The Object you want to instantiate is null.");
            var sourceObject = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceObject == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
                copy.name = original.name + "(Clone)";
                return copy;
            }
            if (sourceObject.placeholder && !sourceObject.asset)
                Placeholders.MakePrefab(sourceObject);
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var root = CloneHierarchy(sourceObject, map);
            foreach (var pair in map.ToArray())
                if (pair.Key is Component from && !(from is Transform))
                    CopyFields(from, pair.Value, map);
            root.name = sourceObject.name + "(Clone)";
            root.transform.SetParent(parent, worldSpace);
            if (position.HasValue)
                root.transform.position = position.Value;
            if (rotation.HasValue)
                root.transform.rotation = rotation.Value;
            if (root.activeInHierarchy)
                Lifecycle.HierarchyActivationChanged(root, true);
            return (Object)map[original];
        }

        static GameObject CloneHierarchy(GameObject source, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name, source.transform is RectTransform, false);
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.active = source.active;
            copy.layer = source.layer;
            copy.tag = source.tag;
            copy.placeholder = source.placeholder;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            if (source.transform is RectTransform rect)
            {
                var copyRect = (RectTransform)copy.transform;
                copyRect.anchorMin = rect.anchorMin;
                copyRect.anchorMax = rect.anchorMax;
                copyRect.pivot = rect.pivot;
                copyRect.sizeDelta = rect.sizeDelta;
            }
            foreach (var component in source.components.Where(c => !(c is Transform) && !c.destroyed))
            {
                var clone = (Component)Activator.CreateInstance(component.GetType(), true);
                copy.Attach(clone);
                map[component] = clone;
            }
            foreach (var child in source.transform.children)
                CloneHierarchy(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }

        static FieldInfo[] Fields(Type type)
        {
            FieldInfo[] fields;
            if (fieldCache.TryGetValue(type, out fields))
                return fields;
            var list = new List<FieldInfo>();
            bool engineType = type.Assembly == typeof(Object).Assembly;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                list.AddRange(t.GetFields(Flags).Where(f => t.Assembly == typeof(Object).Assembly || Placeholders.IsSerialized(f)));
            if (typeof(Behaviour).IsAssignableFrom(type))
                list.Add(typeof(Behaviour).GetField("isEnabled", BindingFlags.Instance | BindingFlags.NonPublic));
            fields = list.ToArray();
            fieldCache[type] = fields;
            return fields;
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (var field in Fields(from.GetType()))
                field.SetValue(to, Copy(field.GetValue(from), map, 0));
        }

        static object Copy(object value, Dictionary<object, object> map, int depth)
        {
            if (value == null)
                return null;
            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || value is decimal)
                return value;
            if (value is Object obj)
            {
                object mapped;
                return map.TryGetValue(obj, out mapped) ? mapped : obj;
            }
            if (value is Delegate || depth > 12)
                return null;
            if (!type.IsValueType)
            {
                object done;
                if (map.TryGetValue(value, out done))
                    return done;
            }
            if (value is Array array)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                map[value] = copy;
                for (int i = 0; i < array.Length; i++)
                    copy.SetValue(Copy(array.GetValue(i), map, depth + 1), i);
                return copy;
            }
            // Dictionaries are deep-copied into the clone, whereas the engine does not serialize
            // dictionary fields, so its clone gets whatever the field initializer sets.
            if (value is IDictionary dictionary)
            {
                var copy = (IDictionary)Activator.CreateInstance(type, true);
                map[value] = copy;
                foreach (DictionaryEntry entry in dictionary)
                    copy[Copy(entry.Key, map, depth + 1)] = Copy(entry.Value, map, depth + 1);
                return copy;
            }
            if (value is IList list && type.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(type, true);
                map[value] = copy;
                foreach (var item in list)
                {
                    var itemCopy = Copy(item, map, depth + 1);
                    if (itemCopy != null || !(item is Delegate))
                        copy.Add(itemCopy);
                }
                return copy;
            }
            // An object of a type not marked Serializable is shared by reference between original
            // and clone here; the engine does not serialize such fields, so its clone keeps the
            // initializer value.
            if (!type.IsSerializable && !type.IsValueType)
                return value;
            var instance = FormatterServices.GetUninitializedObject(type);
            if (!type.IsValueType)
                map[value] = instance;
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var field in t.GetFields(Flags))
                    if (!field.IsNotSerialized || type.Assembly == typeof(Object).Assembly)
                        field.SetValue(instance, Copy(field.GetValue(value), map, depth + 1));
            return instance;
        }

        sealed class ReferenceEqualityComparer : IEqualityComparer<object>
        {
            internal static readonly ReferenceEqualityComparer Instance = new ReferenceEqualityComparer();

            public new bool Equals(object a, object b)
            {
                return ReferenceEquals(a, b);
            }

            public int GetHashCode(object o)
            {
                return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o);
            }
        }
    }
}
