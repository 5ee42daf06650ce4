// The start's part of what the engine does at launch (not a stand-in): it loads the game's assets from data/, one
// FullSerializer JSON file an asset, {"$type": "<full type name>", ...members}, the file name being the asset's name.
// It creates them all, registers the balance assets in the BalanceObjectsRuntimeCache, then fills each from its file,
// references to other assets written as saves write them ({"bName", "bType"}) and found through the cache. The engine
// then gets them for the serialized asset fields of scene objects (Headless.AssetOfType) and for Resources.Load
// (Headless.AssetLoader). The start and the tests call Install once after Headless.SetFolders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Balance;
using FullInspector;
using FullSerializer;
using UnityEngine;
using Object = UnityEngine.Object;

public static class DataAssets
{
    const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
    static readonly MethodInfo deserialize = typeof(fsSerializer).GetMethods().First(m => m.Name == "TryDeserialize" && m.IsGenericMethod);

    public static void Install()
    {
        var files = Directory.GetFiles(Application.dataPath, "*.json", SearchOption.AllDirectories).Select(Path.GetFullPath).OrderBy(f => f, StringComparer.Ordinal).ToList();
        var data = files.ToDictionary(f => f, f => fsJsonParser.Parse(File.ReadAllText(f)));

        // First pass: every asset exists and is known to the cache and the engine before any is filled, so they may name
        // each other. A prefab is written as {"$type": "UnityEngine.GameObject", "components": [type names], "children": [...]};
        // other engine assets (an animator controller...) are made blank and filled like balance assets.
        var assets = new Dictionary<string, Object>();
        // The blanks of the new assets' balance-asset members are not taken from the assets of an earlier Install.
        Headless.AssetOfType = null;
        foreach (var file in files)
        {
            var typeName = data[file].AsDictionary["$type"].AsString;
            var type = FindType(typeName);
            var name = Path.GetFileNameWithoutExtension(file);
            if (type == typeof(GameObject))
                assets[file] = Headless.CreatePrefab(name);
            else if (type != null && typeof(ScriptableObject).IsAssignableFrom(type))
                assets[file] = ScriptableObject.CreateInstance(type);
            else if (type != null && typeof(Object).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type))
                assets[file] = (Object)Activator.CreateInstance(type, true);
            else
                throw new InvalidDataException(file + ": " + typeName + " is not an asset type");
            assets[file].name = name;
        }
        var cache = assets.Values.OfType<BalanceObjectsRuntimeCache>().FirstOrDefault();
        if (cache == null)
        {
            cache = ScriptableObject.CreateInstance<BalanceObjectsRuntimeCache>();
            cache.name = typeof(BalanceObjectsRuntimeCache).Name;
        }
        foreach (var balanceObject in assets.Values.OfType<BalanceObject>())
            cache.Add(balanceObject);
        SingletonBalanceObject<BalanceObjectsRuntimeCache>.Instance = cache;
        var all = assets.Values.OfType<ScriptableObject>().Concat(new[] { cache }).Distinct().ToList();
        Headless.AssetOfType = type => all.FirstOrDefault(a => a.GetType() == type) ?? all.FirstOrDefault(type.IsInstanceOfType);
        Headless.AssetLoader = (file, type) =>
        {
            Object asset;
            return assets.TryGetValue(Path.GetFullPath(file), out asset) ? asset : null;
        };

        // Second pass: members, with the game's load settings. The FullInspector state lists stay empty, so an asset's
        // restore on enable leaves the filled members as they are.
        var memberSerialization = fsConfig.DefaultMemberSerialization;
        var ignoreAttributes = fsConfig.IgnoreSerializeAttributes;
        var errors = new List<string>();
        try
        {
            fsConfig.DefaultMemberSerialization = fsMemberSerialization.Default;
            fsConfig.IgnoreSerializeAttributes = fsConfig.IgnoreSerializeAttributes.AddElementToTail(typeof(NotSerializedAttribute));
            var serializer = new fsSerializer();
            serializer.AddConverter(new AssetReference(cache, all.Cast<Object>().Concat(assets.Values.Where(a => !(a is ScriptableObject) && !(a is GameObject)))));
            serializer.AddConverter(new BalanceAssetRefDeserializer());
            serializer.AddConverter(new Prefab());
            // Prefabs first, so an asset naming one of their components finds it.
            foreach (var file in files.OrderBy(f => assets[f] is GameObject ? 0 : 1))
            {
                if (assets[file] is GameObject)
                    Read(serializer, typeof(GameObject), data[file], assets[file], errors, Path.GetFileName(file));
                else
                    Fill(serializer, assets[file], data[file].AsDictionary, errors, Path.GetFileName(file));
            }
        }
        finally
        {
            fsConfig.DefaultMemberSerialization = memberSerialization;
            fsConfig.IgnoreSerializeAttributes = ignoreAttributes;
        }
        if (errors.Count > 0)
            throw new InvalidDataException(string.Join("\n", errors));
    }

    /// <summary>Reads data as a value of type, into value where it can; a failure goes to errors under label.</summary>
    static object Read(fsSerializer serializer, Type type, fsData data, object value, List<string> errors, string label)
    {
        var args = new[] { data, value };
        var result = (fsResult)deserialize.MakeGenericMethod(type).Invoke(serializer, args);
        if (result.Failed)
            errors.Add(label + ": " + Messages(result));
        return args[1];
    }

    static void Fill(fsSerializer serializer, Object asset, Dictionary<string, fsData> members, List<string> errors, string label)
    {
        foreach (var pair in members.Where(p => !p.Key.StartsWith("$")))
        {
            FieldInfo field = null;
            PropertyInfo property = null;
            for (var t = asset.GetType(); t != null && field == null && property == null; t = t.BaseType)
            {
                field = t.GetField(pair.Key, Members | BindingFlags.DeclaredOnly);
                property = field == null ? t.GetProperty(pair.Key, Members | BindingFlags.DeclaredOnly) : null;
            }
            if (field != null)
                field.SetValue(asset, Read(serializer, field.FieldType, pair.Value, field.GetValue(asset), errors, label + " " + pair.Key));
            else if (property != null && property.CanWrite)
                property.SetValue(asset, Read(serializer, property.PropertyType, pair.Value, property.GetValue(asset, null), errors, label + " " + pair.Key), null);
            else
                errors.Add(label + ": no member " + pair.Key + " in " + asset.GetType());
        }
    }

    static Type FindType(string name)
    {
        return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null);
    }

    static string Messages(fsResult result)
    {
        try
        {
            result.AssertSuccess();
            return "";
        }
        catch (Exception e)
        {
            return e.Message;
        }
    }

    /// <summary>
    /// A prefab reads {"children": [{"name": ..., "components": ..., ...}], "components": [type names], "members": {name: value or {"child": path}}, "empty": [member names], "onClick": method, "inactive": true},
    /// or names one, {"bName": path}, a child of the prefab being built or a prefab of data/:
    /// the children and components are put on the blank prefab of the file, or the one the engine made for the member; a
    /// component's member named as a child refers to it (the engine's placeholders take it), an array member lists children by name, members in "empty" stay unset.
    /// </summary>
    sealed class Prefab : fsConverter
    {
        readonly List<Func<fsResult>> clicks = new List<Func<fsResult>>();

        public override bool CanProcess(Type type)
        {
            return type == typeof(GameObject);
        }

        public override bool RequestCycleSupport(Type storageType)
        {
            return false;
        }

        public override object CreateInstance(fsData data, Type storageType)
        {
            return null;
        }

        public override fsResult TryDeserialize(fsData data, ref object instance, Type storageType)
        {
            // A named one ({"bName": path}): the child at that path of the prefab being built, else the prefab of that name.
            if (data.Type == fsDataType.Object && data.AsDictionary.ContainsKey("bName"))
            {
                var name = data.AsDictionary["bName"].AsString;
                var child = Building != null ? Building.transform.Find(name) : null;
                instance = child != null ? child.gameObject : Resources.Load<GameObject>(name);
                return instance != null ? fsResult.Success : fsResult.Fail("No prefab " + name);
            }
            var prefab = instance as GameObject;
            if (prefab == null)
                return fsResult.Fail("No blank prefab to fill");
            var result = this.Build(prefab, data.AsDictionary);
            // Clicks last, when the components above the buttons are there.
            foreach (var click in this.clicks)
                result += click();
            this.clicks.Clear();
            return result;
        }

        /// <summary>The prefab whose members are being read, for the references to its own objects.</summary>
        internal static GameObject Building;

        fsResult Build(GameObject prefab, Dictionary<string, fsData> data)
        {
            // Children first, so the components' members named as a child refer to it.
            Headless.Describe(prefab);
            var result = fsResult.Success;
            fsData children;
            if (data.TryGetValue("children", out children))
            {
                foreach (var child in children.AsList.Select(c => c.AsDictionary))
                {
                    var go = prefab.transform.Find(child["name"].AsString)?.gameObject;
                    if (go == null)
                    {
                        go = Headless.CreatePrefab(child["name"].AsString);
                        go.transform.SetParent(prefab.transform, false);
                    }
                    result += this.Build(go, child);
                }
            }
            List<string> components = null;
            if (data.ContainsKey("components"))
                result += DeserializeMember(data, "components", out components);
            foreach (var name in components ?? new List<string>())
            {
                var type = FindType(name);
                if (type == null || !typeof(Component).IsAssignableFrom(type))
                    result += fsResult.Fail("No component type " + name);
                else if (prefab.GetComponent(type) == null)
                    prefab.AddComponent(type);
            }
            // A button's click saved with the prefab ({"onClick": method}): the method of the component above it that has it.
            fsData click;
            if (data.TryGetValue("onClick", out click))
            {
                this.clicks.Add(() =>
                {
                    var target = prefab.GetComponentsInParent<Component>(true).FirstOrDefault(c => c.GetType().GetMethod(click.AsString, Type.EmptyTypes) != null);
                    if (target == null || prefab.GetComponent<UnityEngine.UI.Button>() == null)
                        return fsResult.Fail("No button or no method " + click.AsString + " for " + prefab.name);
                    prefab.GetComponent<UnityEngine.UI.Button>().onClick.AddPersistentListener(target, click.AsString);
                    return fsResult.Success;
                });
            }
            // Values the prefab gives its components' members ({"members": {name: value}}), each read into the component declaring it.
            fsData values;
            var outer = Building;
            Building = prefab;
            if (data.TryGetValue("members", out values))
            {
                foreach (var pair in values.AsDictionary)
                {
                    var member = prefab.GetComponents<Component>().Select(c => new { c, f = Field(c.GetType(), pair.Key), p = Property(c.GetType(), pair.Key) }).FirstOrDefault(m => m.f != null || (m.p != null && m.p.CanWrite));
                    if (member == null)
                    {
                        result += fsResult.Fail("No member " + pair.Key + " on " + prefab.name);
                        continue;
                    }
                    // An array of objects lists the prefab's children by name.
                    if (member.f != null && member.f.FieldType == typeof(GameObject[]) && pair.Value.Type == fsDataType.Array)
                    {
                        member.f.SetValue(member.c, pair.Value.AsList.Select(n => prefab.transform.Find(n.AsString).gameObject).ToArray());
                        continue;
                    }
                    // A component's serialized property (a collider's isTrigger...) is set as a field is; {"child": path} names
                    // an object of the prefab (a button's target graphic...).
                    var memberType = member.f != null ? member.f.FieldType : member.p.PropertyType;
                    var args = new[] { pair.Value, member.f != null ? member.f.GetValue(member.c) : member.p.GetValue(member.c, null) };
                    var child = pair.Value.Type == fsDataType.Object && pair.Value.AsDictionary.ContainsKey("child") ? prefab.transform.Find(pair.Value.AsDictionary["child"].AsString) : null;
                    if (child != null)
                        args[1] = memberType == typeof(GameObject) ? (object)child.gameObject : child.GetComponent(memberType);
                    else
                    {
                        result += (fsResult)deserialize.MakeGenericMethod(memberType).Invoke(Serializer, args);
                    }
                    if (member.f != null)
                        member.f.SetValue(member.c, args[1]);
                    else
                        member.p.SetValue(member.c, args[1], null);
                }
            }
            Building = outer;
            // Members the prefab leaves empty: references to scene objects, which a prefab cannot hold; their blanks go.
            List<string> empty = null;
            if (data.ContainsKey("empty"))
                result += DeserializeMember(data, "empty", out empty);
            foreach (var name in empty ?? new List<string>())
            {
                var member = prefab.GetComponents<Component>().Select(c => new { c, f = c.GetType().GetField(name, Members) }).FirstOrDefault(m => m.f != null);
                if (member == null)
                {
                    result += fsResult.Fail("No member " + name + " on " + prefab.name);
                    continue;
                }
                var blank = member.f.GetValue(member.c) as Component;
                member.f.SetValue(member.c, null);
                if (blank != null && blank.transform.parent == prefab.transform)
                    Object.DestroyImmediate(blank.gameObject);
            }
            if (data.ContainsKey("inactive"))
                prefab.SetActive(false);
            return result;
        }

        public override fsResult TrySerialize(object instance, out fsData serialized, Type storageType)
        {
            serialized = fsData.Null;
            return fsResult.Fail("Prefabs are only read");
        }

        static PropertyInfo Property(Type type, string name)
        {
            for (; type != null; type = type.BaseType)
            {
                var property = type.GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (property != null)
                    return property;
            }
            return null;
        }

        static FieldInfo Field(Type type, string name)
        {
            for (; type != null; type = type.BaseType)
            {
                var field = type.GetField(name, Members | BindingFlags.DeclaredOnly);
                if (field != null)
                    return field;
            }
            return null;
        }
    }

    /// <summary>A member holding an asset (a scriptable object, an animator controller, a clip, a prefab's component...) reads {"bName", "bType"}: a balance asset from the cache, a prefab of data/ by its path (as a component or object), any other by name; in a prefab, {"child": path} names one of its own objects.</summary>
    sealed class AssetReference : fsConverter
    {
        readonly BalanceObjectsRuntimeCache cache;
        readonly List<Object> assets;

        public AssetReference(BalanceObjectsRuntimeCache cache, IEnumerable<Object> assets)
        {
            this.cache = cache;
            this.assets = assets.ToList();
        }

        public override bool CanProcess(Type type)
        {
            return typeof(Object).IsAssignableFrom(type) && !typeof(GameObject).IsAssignableFrom(type);
        }

        public override bool RequestCycleSupport(Type storageType)
        {
            return false;
        }

        public override object CreateInstance(fsData data, Type storageType)
        {
            return null;
        }

        public override fsResult TryDeserialize(fsData data, ref object instance, Type storageType)
        {
            // A prefab's member may name an object of the prefab itself, {"child": "path/under/it"}.
            fsData child;
            if (data.Type == fsDataType.Object && data.AsDictionary.TryGetValue("child", out child) && Prefab.Building != null)
            {
                instance = Prefab.Building.transform.Find(child.AsString)?.gameObject;
                return instance != null ? fsResult.Success : fsResult.Fail("No child " + child.AsString + " in " + Prefab.Building.name);
            }
            // An engine object written inline (not a reference) is left empty, as the serializer leaves it.
            if (!typeof(ScriptableObject).IsAssignableFrom(storageType) && !(data.Type == fsDataType.Object && data.AsDictionary.ContainsKey("bName")))
            {
                instance = null;
                return fsResult.Success;
            }
            string name;
            Type type;
            var result = DeserializeMember(data.AsDictionary, "bName", out name) + DeserializeMember(data.AsDictionary, "bType", out type);
            if (result.Failed || type == null)
                return result + fsResult.Fail("Bad asset reference " + fsJsonPrinter.CompressedJson(data));
            BalanceObject balanceObject;
            instance = typeof(BalanceObject).IsAssignableFrom(type)
                ? (cache.GetBalanceObject(type, name, out balanceObject) ? balanceObject : null)
                : typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject)
                ? Resources.Load(name, type)
                : assets.FirstOrDefault(a => a.name == name && type.IsInstanceOfType(a));
            return instance != null && storageType.IsInstanceOfType(instance) ? result : result + fsResult.Fail("No asset " + fsJsonPrinter.CompressedJson(data));
        }

        public override fsResult TrySerialize(object instance, out fsData serialized, Type storageType)
        {
            serialized = fsData.Null;
            return fsResult.Fail("Asset references are only read");
        }
    }
}
