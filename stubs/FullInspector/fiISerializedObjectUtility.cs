// Stand-in for FullInspector's fiISerializedObjectUtility: saves/restores an ISerializedObject's members through its serializer.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using FullSerializer;
using UnityEngine;

namespace FullInspector.Internal
{
    internal static class fiISerializedObjectUtility
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, BaseSerializer> serializers = new Dictionary<Type, BaseSerializer>();
        static readonly Dictionary<Type, MemberInfo[]> members = new Dictionary<Type, MemberInfo[]>();

        /// <summary>Writes every serialized member of obj (declared below baseType) into its state lists.</summary>
        internal static void SaveState(ISerializedObject obj, Type serializerType, Type baseType)
        {
            var serializer = Serializer(serializerType);
            var references = new List<UnityEngine.Object>();
            var keys = new List<string>();
            var values = new List<string>();
            foreach (var member in Members(obj.GetType(), baseType))
            {
                try
                {
                    var field = member as FieldInfo;
                    var value = field != null ? field.GetValue(obj) : ((PropertyInfo)member).GetValue(obj, null);
                    values.Add(serializer.Serialize(TypeOf(member), value, references));
                    keys.Add(member.Name);
                }
                catch (Exception e)
                {
                    Debug.LogError("Failed to serialize " + member.Name + " of " + obj + ": " + e.Message);
                }
            }
            obj.SerializedObjectReferences = references;
            obj.SerializedStateKeys = keys;
            obj.SerializedStateValues = values;
        }

        /// <summary>Sets each member named in the state from its value; IsRestored tells whether all of them succeeded.</summary>
        internal static void RestoreState(ISerializedObject obj, Type serializerType, Type baseType)
        {
            bool success = true;
            var keys = obj.SerializedStateKeys ?? new List<string>();
            var values = obj.SerializedStateValues ?? new List<string>();
            var references = obj.SerializedObjectReferences ?? new List<UnityEngine.Object>();
            var all = keys.Count > 0 ? Members(obj.GetType(), baseType) : null;
            for (int i = 0; i < keys.Count && i < values.Count; i++)
            {
                var member = all.FirstOrDefault(m => m.Name == keys[i]);
                if (member == null)
                    continue;
                try
                {
                    var value = Serializer(serializerType).Deserialize(TypeOf(member), values[i], references);
                    if (member is FieldInfo field)
                        field.SetValue(obj, value);
                    else
                        ((PropertyInfo)member).SetValue(obj, value, null);
                }
                catch (Exception e)
                {
                    success = false;
                    Debug.LogError("Failed to deserialize " + keys[i] + " of " + obj + ": " + e.Message);
                }
            }
            obj.IsRestored = success;
        }

        static Type TypeOf(MemberInfo member)
        {
            return member is FieldInfo field ? field.FieldType : ((PropertyInfo)member).PropertyType;
        }

        static BaseSerializer Serializer(Type type)
        {
            BaseSerializer serializer;
            if (!serializers.TryGetValue(type, out serializer))
                serializers[type] = serializer = (BaseSerializer)Activator.CreateInstance(type);
            return serializer;
        }

        static MemberInfo[] Members(Type type, Type baseType)
        {
            MemberInfo[] found;
            if (members.TryGetValue(type, out found))
                return found;
            var list = new List<MemberInfo>();
            for (var t = type; t != null && t != baseType && t != typeof(object); t = t.BaseType)
            {
                list.AddRange(t.GetFields(Flags).Where(f => !f.IsInitOnly && !f.IsNotSerialized && f.Name.IndexOf('<') < 0
                    && Include(f, f.FieldType, f.IsPublic)));
                list.AddRange(t.GetProperties(Flags).Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0
                    && t.GetField("<" + p.Name + ">k__BackingField", Flags) != null && Include(p, p.PropertyType, p.GetGetMethod() != null)));
            }
            return members[type] = list.ToArray();
        }

        static bool Include(MemberInfo member, Type type, bool isPublic)
        {
            if (typeof(Delegate).IsAssignableFrom(type) || member.IsDefined(typeof(NotSerializedAttribute), true) || member.IsDefined(typeof(fsIgnoreAttribute), true))
                return false;
            return isPublic || member.IsDefined(typeof(SerializeField), true);
        }
    }
}
