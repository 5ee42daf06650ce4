// Stand-in for FullSerializer's fsSerializer: turns object graphs into fsData and back by reflection, with custom
// converters first, "$type" for polymorphism and "$id"/"$ref" for shared or cyclic references.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace FullSerializer
{
    public class fsSerializer
    {
        const string KeyId = "$id", KeyRef = "$ref", KeyType = "$type", KeyContent = "$content";
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        static readonly Dictionary<string, Type> typeNames = new Dictionary<string, Type>();
        readonly List<fsConverter> converters = new List<fsConverter>();
        readonly Dictionary<Type, fsConverter> converterCache = new Dictionary<Type, fsConverter>();
        readonly Dictionary<Type, MemberInfo[]> memberCache = new Dictionary<Type, MemberInfo[]>();
        readonly Dictionary<object, string> ids = new Dictionary<object, string>(new RefComparer());
        readonly Dictionary<string, fsData> definitions = new Dictionary<string, fsData>();
        readonly HashSet<string> referenced = new HashSet<string>();
        readonly Dictionary<string, object> objects = new Dictionary<string, object>();
        int depth;

        public void AddConverter(fsConverter converter)
        {
            converter.Serializer = this;
            converters.Insert(0, converter);
            converterCache.Clear();
        }

        public fsResult TrySerialize<T>(T instance, out fsData data)
        {
            return TrySerialize(typeof(T), instance, out data);
        }

        public fsResult TryDeserialize<T>(fsData data, ref T instance)
        {
            object obj = instance;
            var result = TryDeserialize(data, typeof(T), ref obj);
            instance = obj is T ? (T)obj : default(T);
            return result;
        }

        internal fsResult TrySerialize(Type storageType, object instance, out fsData data)
        {
            depth++;
            try
            {
                return Serialize(storageType, instance, out data);
            }
            finally
            {
                if (--depth == 0)
                {
                    ids.Clear();
                    definitions.Clear();
                    referenced.Clear();
                }
            }
        }

        internal fsResult TryDeserialize(fsData data, Type storageType, ref object result)
        {
            depth++;
            try
            {
                return Deserialize(data, storageType, ref result);
            }
            finally
            {
                if (--depth == 0) objects.Clear();
            }
        }

        internal static object CreateInstance(Type type)
        {
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsValueType) return Activator.CreateInstance(type);
            if (type.IsAbstract || type.IsInterface || type == typeof(string)) return null;
            var ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : FormatterServices.GetUninitializedObject(type);
        }

        /// <summary>
        /// No fsObjectProcessor hooks run around serializing in this stub, whereas FullSerializer
        /// calls OnBeforeSerialize and OnAfterSerialize on processors that accept the type.
        /// </summary>
        fsResult Serialize(Type storageType, object instance, out fsData data)
        {
            data = fsData.Null;
            if (instance == null) return fsResult.Success;
            storageType = Nullable.GetUnderlyingType(storageType) ?? storageType;
            var type = instance.GetType();
            var converter = GetConverter(type);
            if (converter == null && (typeof(UnityEngine.Object).IsAssignableFrom(type) || instance is Delegate)) return fsResult.Success;
            string id = null;
            if (converter != null ? converter.RequestCycleSupport(type) : !type.IsValueType && !IsScalar(type))
            {
                if (ids.TryGetValue(instance, out id))
                {
                    fsData definition;
                    if (referenced.Add(id) && definitions.TryGetValue(id, out definition)) AddMeta(definition, KeyId, id);
                    data = fsData.CreateDictionary();
                    data.AsDictionary[KeyRef] = new fsData(id);
                    return fsResult.Success;
                }
                ids[instance] = id = ids.Count.ToString(Inv);
            }
            var result = converter != null ? converter.TrySerialize(instance, out data, type) : SerializeBuiltIn(type, instance, out data);
            data = data ?? fsData.Null;
            if (type != storageType && !data.IsNull && (converter != null || !IsScalar(type))) AddMeta(data, KeyType, type.FullName);
            if (id != null)
            {
                definitions[id] = data;
                if (referenced.Contains(id)) AddMeta(data, KeyId, id);
            }
            return result;
        }

        fsResult SerializeBuiltIn(Type type, object instance, out fsData data)
        {
            var result = fsResult.Success;
            if (IsScalar(type))
            {
                data = new fsData(WriteScalar(instance, type));
                return result;
            }
            var dictionary = instance as IDictionary;
            if (dictionary != null)
            {
                var args = GenericArgs(type, typeof(IDictionary<,>)) ?? new[] { typeof(object), typeof(object) };
                var pairs = new List<KeyValuePair<fsData, fsData>>();
                foreach (DictionaryEntry entry in dictionary)
                {
                    fsData key, value;
                    result += TrySerialize(args[0], entry.Key, out key);
                    result += TrySerialize(args[1], entry.Value, out value);
                    pairs.Add(new KeyValuePair<fsData, fsData>(key, value));
                }
                data = pairs.All(p => p.Key.Type == fsDataType.String) ? new fsData(pairs.ToDictionary(p => p.Key.AsString, p => p.Value)) : new fsData(pairs.Select(p => Pair(p.Key, p.Value)).ToList());
                return result;
            }
            var elementType = ElementType(type);
            if (elementType != null)
            {
                var list = new List<fsData>();
                foreach (var item in (IEnumerable)instance)
                {
                    fsData value;
                    result += TrySerialize(elementType, item, out value);
                    list.Add(value);
                }
                data = new fsData(list);
                return result;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(KeyValuePair<,>))
            {
                fsData key, value;
                result += TrySerialize(type.GetGenericArguments()[0], type.GetProperty("Key").GetValue(instance, null), out key);
                result += TrySerialize(type.GetGenericArguments()[1], type.GetProperty("Value").GetValue(instance, null), out value);
                data = Pair(key, value);
                return result;
            }
            data = fsData.CreateDictionary();
            foreach (var member in GetMembers(type))
            {
                fsData value;
                var field = member as FieldInfo;
                result += field != null ? TrySerialize(field.FieldType, field.GetValue(instance), out value) : TrySerialize(((PropertyInfo)member).PropertyType, ((PropertyInfo)member).GetValue(instance, null), out value);
                data.AsDictionary[member.Name] = value;
            }
            return result;
        }

        /// <summary>
        /// No fsObjectProcessor hooks run around deserializing in this stub either, whereas
        /// FullSerializer calls OnBeforeDeserialize and OnAfterDeserialize on processors that
        /// accept the type.
        /// </summary>
        fsResult Deserialize(fsData data, Type storageType, ref object result)
        {
            if (data == null || data.IsNull)
            {
                result = null;
                return fsResult.Success;
            }
            var type = Nullable.GetUnderlyingType(storageType) ?? storageType;
            var content = data;
            string id = null;
            var dict = data.Value as Dictionary<string, fsData>;
            if (dict != null)
            {
                fsData meta;
                if (dict.TryGetValue(KeyRef, out meta))
                {
                    if (meta.Value is string && objects.TryGetValue((string)meta.Value, out result)) return fsResult.Success;
                    result = null;
                    return fsResult.Fail("Unknown reference " + fsJsonPrinter.CompressedJson(meta));
                }
                if (dict.TryGetValue(KeyType, out meta) && meta.Value is string)
                {
                    var named = ResolveType((string)meta.Value);
                    if (named != null && type.IsAssignableFrom(named)) type = named;
                }
                if (dict.TryGetValue(KeyId, out meta)) id = meta.Value as string;
                if (dict.TryGetValue(KeyContent, out meta)) content = meta;
            }
            if (type == typeof(object)) type = DefaultType(content);
            if (type.IsInterface && type.IsGenericType)
            {
                var args = type.GetGenericArguments();
                type = (args.Length == 2 ? typeof(Dictionary<,>) : typeof(List<>)).MakeGenericType(args);
            }
            var converter = GetConverter(type);
            if ((converter == null && typeof(UnityEngine.Object).IsAssignableFrom(type)) || typeof(Delegate).IsAssignableFrom(type))
            {
                result = null;
                return fsResult.Success;
            }
            if (converter != null)
            {
                if (result == null || result.GetType() != type) result = converter.CreateInstance(content, type);
                if (id != null) objects[id] = result;
                var converted = converter.TryDeserialize(content, ref result, type);
                if (id != null) objects[id] = result;
                return converted;
            }
            return DeserializeBuiltIn(content, type, id, ref result);
        }

        fsResult DeserializeBuiltIn(fsData data, Type type, string id, ref object result)
        {
            if (IsScalar(type)) return ReadScalar(data, type, out result);
            var fail = fsResult.Fail("Cannot read " + data.Type + " data into " + type);
            var list = data.Value as List<fsData>;
            var dict = data.Value as Dictionary<string, fsData>;
            var res = fsResult.Success;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(KeyValuePair<,>))
            {
                var args = type.GetGenericArguments();
                object key = null, value = null;
                fsData item;
                if (dict == null) return fail;
                if (dict.TryGetValue("Key", out item)) res += TryDeserialize(item, args[0], ref key);
                if (dict.TryGetValue("Value", out item)) res += TryDeserialize(item, args[1], ref value);
                result = Activator.CreateInstance(type, key ?? CreateInstance(args[0]), value ?? CreateInstance(args[1]));
                return res;
            }
            if (type.IsArray)
            {
                if (list == null) return fail;
                var array = Array.CreateInstance(type.GetElementType(), list.Count);
                Register(id, result = array);
                for (int i = 0; i < list.Count; i++)
                {
                    object item = null;
                    res += TryDeserialize(list[i], type.GetElementType(), ref item);
                    array.SetValue(item, i);
                }
                return res;
            }
            if (typeof(IDictionary).IsAssignableFrom(type))
            {
                var args = GenericArgs(type, typeof(IDictionary<,>)) ?? new[] { typeof(object), typeof(object) };
                var map = (IDictionary)CreateInstance(type);
                Register(id, result = map);
                var pairs = dict != null ? dict.Where(p => !IsMeta(p.Key)).Select(p => new KeyValuePair<fsData, fsData>(new fsData(p.Key), p.Value)) : list != null ? list.Select(PairOf) : null;
                if (pairs == null) return fail;
                foreach (var pair in pairs)
                {
                    object key = null, value = null;
                    res += TryDeserialize(pair.Key, args[0], ref key);
                    res += TryDeserialize(pair.Value, args[1], ref value);
                    if (key == null) res += fsResult.Fail("Null dictionary key in " + type);
                    else map[key] = value;
                }
                return res;
            }
            var elementType = ElementType(type);
            if (elementType != null)
            {
                if (list == null) return fail;
                result = CreateInstance(type);
                Register(id, result);
                var add = result is IList ? null : type.GetMethod("Add", new[] { elementType });
                foreach (var entry in list)
                {
                    object item = null;
                    res += TryDeserialize(entry, elementType, ref item);
                    if (add == null) ((IList)result).Add(item);
                    else add.Invoke(result, new[] { item });
                }
                return res;
            }
            if (dict == null) return fail;
            if (result == null || result.GetType() != type) result = CreateInstance(type);
            if (result == null) return fsResult.Fail("Cannot create an instance of " + type);
            Register(id, result);
            foreach (var member in GetMembers(type))
            {
                fsData item;
                if (!dict.TryGetValue(member.Name, out item)) continue;
                object value = null;
                var field = member as FieldInfo;
                var property = member as PropertyInfo;
                res += TryDeserialize(item, field != null ? field.FieldType : property.PropertyType, ref value);
                if (field != null) field.SetValue(result, value);
                else property.SetValue(result, value, null);
            }
            return res;
        }

        void Register(string id, object instance)
        {
            if (id != null) objects[id] = instance;
        }

        fsConverter GetConverter(Type type)
        {
            fsConverter converter;
            if (!converterCache.TryGetValue(type, out converter)) converterCache[type] = converter = converters.FirstOrDefault(c => c.CanProcess(type));
            return converter;
        }

        MemberInfo[] GetMembers(Type type)
        {
            MemberInfo[] found;
            if (memberCache.TryGetValue(type, out found)) return found;
            var members = new List<MemberInfo>();
            var names = new HashSet<string>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                members.AddRange(t.GetFields(Members).Where(f => Include(f, f.FieldType) && names.Add(f.Name)).Cast<MemberInfo>());
                members.AddRange(t.GetProperties(Members).Where(p => Include(p, p.PropertyType) && names.Add(p.Name)).Cast<MemberInfo>());
            }
            return memberCache[type] = members.ToArray();
        }

        static bool Include(MemberInfo member, Type memberType)
        {
            var field = member as FieldInfo;
            var ignore = fsConfig.IgnoreSerializeAttributes ?? Type.EmptyTypes;
            if (typeof(Delegate).IsAssignableFrom(memberType) || memberType.IsPointer || ignore.Any(a => Attribute.IsDefined(member, a, true))) return false;
            if (field != null && field.IsNotSerialized && ignore.Contains(typeof(NonSerializedAttribute))) return false;
            if (Attribute.IsDefined(member, typeof(UnityEngine.SerializeField), true)) return true;
            var mode = fsConfig.DefaultMemberSerialization;
            if (field != null) return field.Name.IndexOf('<') < 0 && (mode == fsMemberSerialization.OptOut || mode == fsMemberSerialization.Default && field.IsPublic);
            var property = (PropertyInfo)member;
            if (property.GetIndexParameters().Length > 0 || !property.CanRead || !property.CanWrite) return false;
            if (property.DeclaringType.GetField("<" + property.Name + ">k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic) == null) return false;
            return mode == fsMemberSerialization.OptOut || mode == fsMemberSerialization.Default && property.GetGetMethod() != null;
        }

        static bool IsScalar(Type type)
        {
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime) || typeof(Type).IsAssignableFrom(type);
        }

        static object WriteScalar(object value, Type type)
        {
            if (value is string || value is bool) return value;
            if (value is char) return value.ToString();
            if (type.IsEnum) return fsConfig.SerializeEnumsAsInteger ? (object)Convert.ToInt64(value, Inv) : value.ToString();
            if (value is Type) return ((Type)value).FullName;
            if (value is DateTime) return ((DateTime)value).ToString("o", Inv);
            if (value is float) return double.Parse(((float)value).ToString("R", Inv), Inv);
            if (value is double || value is decimal) return Convert.ToDouble(value, Inv);
            if (value is ulong) return unchecked((long)(ulong)value);
            return Convert.ToInt64(value, Inv);
        }

        static fsResult ReadScalar(fsData data, Type type, out object value)
        {
            var raw = data.Value;
            value = null;
            try
            {
                if (type == typeof(string)) value = (string)raw;
                else if (type.IsEnum) value = raw is string ? Enum.Parse(type, (string)raw) : Enum.ToObject(type, Convert.ToInt64(raw, Inv));
                else if (typeof(Type).IsAssignableFrom(type)) value = ResolveType((string)raw);
                else if (type == typeof(DateTime)) value = DateTime.Parse((string)raw, Inv, DateTimeStyles.RoundtripKind);
                else if (type == typeof(bool)) value = (bool)raw;
                else if (type == typeof(char)) value = ((string)raw)[0];
                else if (type == typeof(ulong) && raw is long) value = unchecked((ulong)(long)raw);
                else value = Convert.ChangeType(raw is string ? double.Parse((string)raw, Inv) : raw, type, Inv);
                return value == null ? fsResult.Fail("Unknown type " + raw) : fsResult.Success;
            }
            catch (Exception e)
            {
                return fsResult.Fail("Cannot read " + fsJsonPrinter.CompressedJson(data) + " as " + type + ": " + e.Message);
            }
        }

        static Type DefaultType(fsData data)
        {
            switch (data.Type)
            {
                case fsDataType.Boolean: return typeof(bool);
                case fsDataType.Int64: return typeof(long);
                case fsDataType.Double: return typeof(double);
                case fsDataType.String: return typeof(string);
                case fsDataType.Array: return typeof(List<object>);
                default: return typeof(Dictionary<string, object>);
            }
        }

        static Type ElementType(Type type)
        {
            if (type.IsArray) return type.GetElementType();
            var args = GenericArgs(type, typeof(ICollection<>));
            return args != null ? args[0] : typeof(IList).IsAssignableFrom(type) ? typeof(object) : null;
        }

        static Type[] GenericArgs(Type type, Type definition)
        {
            var match = type.GetInterfaces().Concat(new[] { type }).FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == definition);
            return match != null ? match.GetGenericArguments() : null;
        }

        static Type ResolveType(string name)
        {
            lock (typeNames)
            {
                Type type;
                if (!typeNames.TryGetValue(name, out type))
                {
                    typeNames[name] = type = Type.GetType(name) ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null);
                }
                return type;
            }
        }

        static bool IsMeta(string key)
        {
            return key == KeyId || key == KeyType || key == KeyRef || key == KeyContent;
        }

        static fsData Pair(fsData key, fsData value)
        {
            var pair = fsData.CreateDictionary();
            pair.AsDictionary["Key"] = key;
            pair.AsDictionary["Value"] = value;
            return pair;
        }

        static KeyValuePair<fsData, fsData> PairOf(fsData entry)
        {
            fsData key, value;
            var dict = entry.Value as Dictionary<string, fsData>;
            if (dict == null || !dict.TryGetValue("Key", out key)) key = fsData.Null;
            if (dict == null || !dict.TryGetValue("Value", out value)) value = fsData.Null;
            return new KeyValuePair<fsData, fsData>(key, value);
        }

        static void AddMeta(fsData data, string key, string value)
        {
            var old = data.Value as Dictionary<string, fsData> ?? new Dictionary<string, fsData> { { KeyContent, new fsData(data.Value) } };
            var dict = new Dictionary<string, fsData>(StringComparer.Ordinal) { { key, new fsData(value) } };
            foreach (var pair in old) dict[pair.Key] = pair.Value;
            data.Value = dict;
        }

        sealed class RefComparer : IEqualityComparer<object>
        {
            public new bool Equals(object a, object b)
            {
                return ReferenceEquals(a, b);
            }

            public int GetHashCode(object obj)
            {
                return RuntimeHelpers.GetHashCode(obj);
            }
        }
    }
}
