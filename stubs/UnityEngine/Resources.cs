// Stand-in for Unity's Resources and TextAsset: assets are read from the Resources folder as JSON views (see ViewLoader.cs) or plain files; missing art is a blank placeholder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text => Encoding.UTF8.GetString(data);
        public override string ToString() => text;
    }

    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();
        static readonly string[] textExtensions = { ".json", ".txt", ".bytes" };

        internal static string Root
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("UNITY_RESOURCES_PATH");
                return string.IsNullOrEmpty(p) ? Path.Combine(AppContext.BaseDirectory, "Resources") : p;
            }
        }

        internal static void ClearCache() { lock (cache) cache.Clear(); }

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type type)
        {
            path = path.Replace('\\', '/').Trim('/');
            string file = Path.Combine(Root, path);
            lock (cache)
            {
                if (type == typeof(TextAsset))
                    return Cached(path, type, () =>
                    {
                        string ext = textExtensions.FirstOrDefault(e => File.Exists(file + e));
                        return ext == null ? null : new TextAsset(File.ReadAllBytes(file + ext)) { name = Path.GetFileName(path) };
                    });
                Object view = Cached(path, typeof(void), () => File.Exists(file + ".json") ? ViewLoader.LoadAsset(file + ".json", Path.GetFileName(path)) : null);
                if (view is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.Find(type);
                if (view != null) return type.IsInstanceOfType(view) ? view : null;
                if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || typeof(ScriptableObject).IsAssignableFrom(type)) return null;
                return Cached(path, type, () => Blank(type, Path.GetFileName(path)));
            }
        }

        static Object Cached(string path, Type type, Func<Object> make)
        {
            if (cache.TryGetValue((path, type), out var hit) && (hit is null || !hit.isDestroyed)) return hit;
            return cache[(path, type)] = make();
        }

        // A blank asset: missing art (a Sprite, Texture, AudioClip, Material...) still loads.
        internal static Object Blank(Type type, string name)
        {
            if (type.IsAbstract || type.IsInterface || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
            var o = (Object)Object.NewInstance(type);
            o.name = name;
            return o;
        }

        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
        static Object[] LoadAll(string path, Type type)
        {
            string dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir)) return new Object[0];
            var result = new List<Object>();
            foreach (var f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
            {
                string rel = Path.GetRelativePath(Root, f).Replace('\\', '/');
                rel = rel.Substring(0, rel.Length - Path.GetExtension(rel).Length);
                if (type != typeof(TextAsset) && !f.EndsWith(".json")) continue;
                var o = Load(rel, type);
                if (o != null && type.IsInstanceOfType(o)) result.Add(o);
            }
            return result.ToArray();
        }

        class Done : AsyncOperation { public Done() { SetDone(); } }

        // Blank art is held by nothing but the cache, so it goes; the next Load makes it anew.
        public static AsyncOperation UnloadUnusedAssets()
        {
            lock (cache)
                foreach (var key in cache.Keys.Where(k => k.Item2 != typeof(void) && k.Item2 != typeof(TextAsset)).ToList()) cache.Remove(key);
            return new Done();
        }
    }
}
