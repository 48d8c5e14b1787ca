// Stand-in for UnityEngine.Resources: loads prefab files (<path>.prefab.json) and text assets from the Resources folder.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        static string root;
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        static readonly string[] textExtensions = { ".txt", ".csv", ".json" };

        // The folder read by Load: "Resources" beside Stubs.dll, else src/Resources found walking up from the current
        // directory.
        static string ResourcesRoot
        {
            get
            {
                if (root == null) root = DefaultRoot();
                return root;
            }
        }

        static string DefaultRoot()
        {
            string beside = Path.Combine(Path.GetDirectoryName(typeof(Resources).Assembly.Location), "Resources");
            if (Directory.Exists(beside)) return beside;
            for (DirectoryInfo d = new DirectoryInfo(Environment.CurrentDirectory); d != null; d = d.Parent)
            {
                string candidate = Path.Combine(d.FullName, "src", "Resources");
                if (Directory.Exists(candidate)) return candidate;
            }
            return beside;
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        static Object Load(string path, Type type)
        {
            if (path == null) return null;
            bool textFirst = type == typeof(TextAsset);
            Object asset = textFirst ? LoadText(path) : LoadPrefab(path);
            if (asset == null && (type == typeof(Object) || type == typeof(TextAsset))) asset = textFirst ? null : LoadText(path);
            GameObject go = asset as GameObject;
            if (go != null && typeof(Component).IsAssignableFrom(type))
            {
                // Unity's Load<SomeComponent> gives the component on the prefab's root.
                foreach (Component c in go.GetComponents<Component>())
                {
                    if (type.IsInstanceOfType(c)) return c;
                }
                return null;
            }
            return type.IsInstanceOfType(asset) ? asset : null;
        }

        static Object LoadPrefab(string path)
        {
            return Cached("prefab:" + path, Path.Combine(ResourcesRoot, path + ".prefab.json"), PrefabReader.Read);
        }

        static Object LoadText(string path)
        {
            foreach (string ext in textExtensions)
            {
                Object t = Cached("text:" + path, Path.Combine(ResourcesRoot, path + ext), TextAsset.Read);
                if (t != null) return t;
            }
            return null;
        }

        static Object Cached(string key, string file, Func<string, Object> read)
        {
            lock (loaded)
            {
                Object o;
                if (loaded.TryGetValue(key, out o) && o != null) return o;
                if (!File.Exists(file)) return null;
                o = read(file);
                loaded[key] = o;
                return o;
            }
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            return AsyncOperation.Done();
        }
    }
}
