// Stand-in for the engine's Resources: loads assets from the files of data/, once each.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        static string Root
        {
            get { return Application.dataPath; }
        }

        internal static void Reset()
        {
            loaded.Clear();
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        /// <summary>
        /// The path is resolved under Application.dataPath itself, whereas Unity resolves it under
        /// any folder named Resources.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            var folder = Path.GetDirectoryName(Path.Combine(Root, path));
            if (!Directory.Exists(folder))
                return null;
            var name = Path.GetFileName(path);
            return Directory.GetFiles(folder).Where(f => Path.GetFileNameWithoutExtension(f) == name).OrderBy(f => f)
                .Select(f => LoadFile(f, systemTypeInstance)).FirstOrDefault(o => o != null);
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            return LoadAll(path, typeof(T)).Cast<T>().ToArray();
        }

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            var folder = Path.Combine(Root, path);
            if (!Directory.Exists(folder))
                return new Object[0];
            return Directory.GetFiles(folder, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => LoadFile(f, systemTypeInstance)).Where(o => o != null).ToArray();
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            // FindObjectsOfType skips inactive objects, so inactive scene objects are missing
            // here, whereas Unity's FindObjectsOfTypeAll returns them too.
            return loaded.Values.OfType<T>().Concat(Object.FindObjectsOfType<T>()).Distinct().ToArray();
        }

        static Object LoadFile(string file, Type type)
        {
            Object asset;
            if (!loaded.TryGetValue(file, out asset) || asset == null)
            {
                var extension = Path.GetExtension(file).ToLowerInvariant();
                if (Headless.AssetLoader != null)
                    asset = Headless.AssetLoader(file, type);
                // Only these four extensions become a TextAsset here, whereas Unity also imports
                // others, such as .xml and .html, as text.
                if (asset == null && (extension == ".txt" || extension == ".json" || extension == ".bytes" || extension == ".csv"))
                    asset = new TextAsset(File.ReadAllBytes(file));
                if (asset == null)
                    return null;
                asset.name = Path.GetFileNameWithoutExtension(file);
                loaded[file] = asset;
            }
            // A prefab loaded as one of its component types answers with that component.
            if (asset is GameObject prefab && typeof(Component).IsAssignableFrom(type))
                return prefab.GetComponent(type);
            return type.IsInstanceOfType(asset) ? asset : null;
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] content;

        public TextAsset() : this(new byte[0])
        {
        }

        public TextAsset(string text) : this(System.Text.Encoding.UTF8.GetBytes(text))
        {
        }

        internal TextAsset(byte[] content)
        {
            this.content = content;
        }

        public string text
        {
            get { return System.Text.Encoding.UTF8.GetString(content); }
        }

        public byte[] bytes
        {
            get { return content; }
        }
    }
}
