// Stand-in for Unity's scene and prefab files: builds GameObjects from the JSON views under Resources, and gives unset serialized references blank placeholders.
//
// View format (plain JSON):
//   Prefab   Resources/<path>.json          a node
//   Scene    Resources/Scenes/<name>.json   {"roots": [node, ...]}  (or just [node, ...])
//   Asset    Resources/<path>.json          {"type": "ClassName", "fields": {...}}  (a ScriptableObject or other non-GameObject asset)
//   node = {
//     "name": "X",                 default: the file name for a prefab root, else "GameObject"
//     "view": "Popups/Base",       optional: start from a copy of another prefab view, then apply this node on top
//     "active": true, "tag": "Untagged", "layer": 0,
//     "position": [x,y,z], "rotation": [x,y,z] (Euler), "scale": [x,y,z]            local values, optional
//     "anchoredPosition": [x,y], "sizeDelta": [w,h], "anchorMin", "anchorMax", "pivot"  RectTransform values, optional
//     "components": [{"type": "MenuStateController", "enabled": true, "fields": {"state": "PLAY_VIEW"}}],
//     "children": [node, ...]
//   }
//   Every view object has a RectTransform. A component type is a simple or full class name.
//   Field values: plain JSON for numbers, strings, enums (by name), lists, [Serializable] classes (by field name);
//   Vector2/3/4, Color, Rect, Quaternion as [x,y,...] (a Quaternion from 3 numbers is Euler angles) or {"x":..}.
//   References: {"ref": "Child/Path"} from the view root ("." is the root; in a scene the path starts with a root's name)
//   gives that GameObject, or its component of the field's type; {"asset": "Popups/X"} is Resources.Load of the field's type.
//   Lists and arrays of references work too. A member that is not a field may be a settable property.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    internal static class ViewLoader
    {
        class Context
        {
            public GameObject root;
            public List<GameObject> sceneRoots;
            public string file;
            public readonly List<(object target, JObject fields)> wires = new List<(object, JObject)>();
            public readonly List<Component> built = new List<Component>();
        }

        internal static Object LoadAsset(string file, string name)
        {
            var token = JToken.Parse(File.ReadAllText(file));
            if (!(token is JObject node)) return null;
            if (node["type"] != null && node["components"] == null && node["children"] == null)
            {
                Type t = FindType((string)node["type"]);
                if (t == null || !typeof(Object).IsAssignableFrom(t) || typeof(Component).IsAssignableFrom(t) || t == typeof(GameObject))
                {
                    Debug.LogError("View " + file + ": unknown asset type " + node["type"]);
                    return null;
                }
                var asset = (Object)Object.NewInstance(t);
                asset.name = name;
                var ctx = new Context { file = file };
                if (node["fields"] is JObject f) Assign(asset, f, ctx);
                Placeholders.Fill(asset, 1, null);
                if (asset is ScriptableObject) { Messages.Call(asset, "Awake"); Messages.Call(asset, "OnEnable"); }
                return asset;
            }
            var c = new Context { file = file };
            c.root = BuildNode(node, null, c, name);
            Wire(c);
            return c.root;
        }

        internal static void BuildScene(string file, int handle)
        {
            var token = JToken.Parse(File.ReadAllText(file));
            var nodes = token as JArray ?? token["roots"] as JArray ?? new JArray();
            var ctx = new Context { file = file, sceneRoots = new List<GameObject>() };
            foreach (var n in nodes.OfType<JObject>()) ctx.sceneRoots.Add(BuildNode(n, null, ctx, "GameObject"));
            Wire(ctx);
            foreach (var r in ctx.sceneRoots) World.AddRoot(r, handle);
            foreach (var r in ctx.sceneRoots) if (!r.isDestroyed) World.AfterBuild(r);
        }

        static GameObject BuildNode(JObject n, Transform parent, Context ctx, string defaultName)
        {
            GameObject go = null;
            string baseView = (string)n["view"];
            if (baseView != null)
            {
                var prefab = Resources.Load<GameObject>(baseView);
                if (prefab != null) go = Object.CloneDetached(prefab, out _);
                else Debug.LogError("View " + ctx.file + ": no view " + baseView);
            }
            go = go ?? new GameObject(defaultName, true, false);
            if (n["name"] != null) go.name = (string)n["name"];
            if (n["active"] != null) go.activeSelfFlag = (bool)n["active"];
            if (n["tag"] != null) go.tag = (string)n["tag"];
            if (n["layer"] != null) go.layer = (int)n["layer"];
            if (parent != null) go.transform.SetParentRaw(parent);

            var tr = go.transform;
            if (n["position"] != null) tr.localPosition = (Vector3)Convert(n["position"], typeof(Vector3), ctx);
            if (n["rotation"] != null) tr.localEulerAngles = (Vector3)Convert(n["rotation"], typeof(Vector3), ctx);
            if (n["scale"] != null) tr.localScale = (Vector3)Convert(n["scale"], typeof(Vector3), ctx);
            var rectFields = new JObject(n.Properties().Where(p => p.Name == "anchoredPosition" || p.Name == "sizeDelta" || p.Name == "anchorMin" || p.Name == "anchorMax" || p.Name == "pivot"));
            if (rectFields.HasValues) Assign(go.AddComponent<RectTransform>(), rectFields, ctx);

            foreach (var cn in (n["components"] as JArray ?? new JArray()).OfType<JObject>())
            {
                string typeName = (string)cn["type"];
                Type t = FindType(typeName);
                if (t == null || !typeof(Component).IsAssignableFrom(t))
                {
                    Debug.LogError("View " + ctx.file + ": unknown component type " + typeName);
                    continue;
                }
                Component c = typeof(Transform).IsAssignableFrom(t) || baseView != null ? go.components.FirstOrDefault(x => x.GetType() == t) : null;
                c = c ?? go.AddComponent(t);
                if (c is Behaviour b && cn["enabled"] != null) b.enabled = (bool)cn["enabled"];
                if (cn["fields"] is JObject fields) ctx.wires.Add((c, fields));
                if (!(c is Transform)) ctx.built.Add(c);
            }
            foreach (var child in (n["children"] as JArray ?? new JArray()).OfType<JObject>())
                BuildNode(child, go.transform, ctx, "GameObject");
            return go;
        }

        // Fields are set once the whole view stands, so references can point anywhere in it; then the placeholders.
        static void Wire(Context ctx)
        {
            foreach (var (target, fields) in ctx.wires) Assign(target, fields, ctx);
            foreach (var c in ctx.built) if (!c.isDestroyed) Placeholders.Fill(c, 1, c.gameObject);
        }

        static void Assign(object target, JObject fields, Context ctx)
        {
            foreach (var p in fields.Properties())
            {
                var (f, prop) = FindMember(target.GetType(), p.Name);
                try
                {
                    if (f != null) f.SetValue(target, Convert(p.Value, f.FieldType, ctx));
                    else if (prop != null) prop.SetValue(target, Convert(p.Value, prop.PropertyType, ctx));
                    else Debug.LogWarning("View " + ctx.file + ": " + target.GetType().Name + " has no field " + p.Name);
                }
                catch (Exception e) when (!(e is OutOfMemoryException))
                {
                    Debug.LogError("View " + ctx.file + ": can't set " + target.GetType().Name + "." + p.Name + ": " + (e.InnerException ?? e).Message);
                }
            }
        }

        static (FieldInfo, PropertyInfo) FindMember(Type type, string name)
        {
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null; t = t.BaseType)
            {
                var f = t.GetField(name, all);
                if (f != null && !f.IsLiteral) return (f, null);
            }
            for (Type t = type; t != null; t = t.BaseType)
            {
                var p = t.GetProperty(name, all);
                if (p != null && p.CanWrite && p.GetIndexParameters().Length == 0) return (null, p);
            }
            return (null, null);
        }

        static object Convert(JToken tok, Type t, Context ctx)
        {
            if (tok == null || tok.Type == JTokenType.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (typeof(Object).IsAssignableFrom(t))
            {
                if (tok is JObject o && o["ref"] != null) return Resolve((string)o["ref"], t, ctx);
                if (tok is JObject a && a["asset"] != null)
                {
                    var asset = Resources.Load((string)a["asset"], t);
                    if (asset == null) Debug.LogWarning("View " + ctx.file + ": no asset " + a["asset"] + " of type " + t.Name);
                    return asset;
                }
                Debug.LogWarning("View " + ctx.file + ": " + tok + " is not a reference");
                return null;
            }
            if (t.IsArray && tok is JArray arr)
            {
                var et = t.GetElementType();
                var result = Array.CreateInstance(et, arr.Count);
                for (int i = 0; i < arr.Count; i++) result.SetValue(Convert(arr[i], et, ctx), i);
                return result;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && tok is JArray items)
            {
                var et = t.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(t);
                foreach (var item in items) list.Add(Convert(item, et, ctx));
                return list;
            }
            if (tok is JArray nums && t.IsValueType && !t.IsPrimitive)
            {
                if (t == typeof(Quaternion) && nums.Count == 3) return Quaternion.Euler((float)nums[0], (float)nums[1], (float)nums[2]);
                object boxed = Activator.CreateInstance(t);
                var fs = t.GetFields(BindingFlags.Instance | BindingFlags.Public);
                if (t == typeof(Color) && nums.Count == 3) ((FieldInfo)fs[3]).SetValue(boxed, 1f);
                for (int i = 0; i < nums.Count && i < fs.Length; i++) fs[i].SetValue(boxed, nums[i].ToObject(fs[i].FieldType));
                return boxed;
            }
            if (tok is JObject obj && (t.IsValueType && !t.IsPrimitive || t.IsDefined(typeof(SerializableAttribute), false)) && !typeof(IEnumerable).IsAssignableFrom(t) && t != typeof(object) && !t.IsAbstract)
            {
                object inst = t.IsValueType ? Activator.CreateInstance(t) : Object.NewInstance(t);
                Assign(inst, obj, ctx);
                if (!t.IsValueType) Placeholders.Defaults(inst, 0);
                return inst;
            }
            return tok.ToObject(t);
        }

        static Object Resolve(string path, Type t, Context ctx)
        {
            GameObject go = null;
            if (ctx.root != null) go = path == "." || path == "" ? ctx.root : ctx.root.transform.Find(path)?.gameObject;
            else if (ctx.sceneRoots != null)
            {
                int slash = path.IndexOf('/');
                string first = slash < 0 ? path : path.Substring(0, slash);
                var r = ctx.sceneRoots.FirstOrDefault(x => x.name == first);
                go = r == null ? null : slash < 0 ? r : r.transform.Find(path.Substring(slash + 1))?.gameObject;
            }
            if (go == null) { Debug.LogWarning("View " + ctx.file + ": no object at " + path); return null; }
            if (t == typeof(GameObject) || t == typeof(Object)) return go;
            var c = go.Find(t);
            if (c == null) Debug.LogWarning("View " + ctx.file + ": " + path + " has no " + t.Name);
            return c;
        }

        // ---- class names ----
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        static int indexedAssemblies = -1;
        static bool triedGame;

        internal static Type FindType(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            lock (types)
            {
                if (types.TryGetValue(name, out var t)) return t;
                if (!triedGame)
                {
                    triedGame = true;
                    try { AppDomain.CurrentDomain.Load("Game"); } catch (Exception) { }
                }
                var asms = World.GameAssemblies().ToList();
                if (asms.Count != indexedAssemblies)
                {
                    indexedAssemblies = asms.Count;
                    // The game's own classes win when simple names clash, the stand-ins' come last.
                    foreach (var a in asms.OrderBy(a => a.GetName().Name == "Game" ? 0 : a == typeof(Object).Assembly ? 2 : 1))
                        foreach (var type in World.TypesOf(a))
                        {
                            if (type.FullName == null || type.IsGenericTypeDefinition) continue;
                            if (!types.ContainsKey(type.FullName)) types[type.FullName] = type;
                            if (!types.ContainsKey(type.Name)) types[type.Name] = type;
                        }
                }
                types.TryGetValue(name, out t);
                return t;
            }
        }
    }

    // Blank placeholders: a serialized field of a UnityEngine.Object type still null on a component from a view
    // (or on a placeholder) gets a child GameObject named after the field (with the component, for a component type)
    // or a blank asset. Two levels deep at most. Strings, lists, arrays and [Serializable] classes get Unity's empty values.
    internal static class Placeholders
    {
        const int MaxDepth = 2;
        static readonly Dictionary<Type, FieldInfo[]> serialized = new Dictionary<Type, FieldInfo[]>();

        static FieldInfo[] Serialized(Type type)
        {
            lock (serialized)
            {
                if (serialized.TryGetValue(type, out var fs)) return fs;
                var list = new List<FieldInfo>();
                for (Type t = type; t != null && !World.IsCoreType(t); t = t.BaseType)
                    list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(World.IsSerialized));
                return serialized[type] = list.ToArray();
            }
        }

        internal static void Fill(object target, int depth, GameObject host)
        {
            bool stub = target.GetType().Assembly == typeof(Object).Assembly;
            foreach (var f in Serialized(target.GetType()))
            {
                Type ft = f.FieldType;
                if (!typeof(Object).IsAssignableFrom(ft))
                {
                    if (!stub) DefaultValue(target, f, 0);
                    continue;
                }
                if (f.GetValue(target) != null || ft.IsAbstract || ft.IsInterface || ft == typeof(Object) || depth > MaxDepth) continue;
                object value;
                if (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft))
                {
                    var pg = new GameObject(f.Name, true, false) { placeholderDepth = depth };
                    value = ft == typeof(GameObject) ? pg : (object)pg.AddComponent(ft);
                    if (host != null)
                    {
                        pg.transform.SetParentRaw(host.transform);
                        World.AfterBuild(pg);
                    }
                }
                else
                {
                    var asset = Resources.Blank(ft, f.Name);
                    if (asset is ScriptableObject) Fill(asset, depth + 1, null);
                    value = asset;
                }
                f.SetValue(target, value);
            }
        }

        internal static void Defaults(object target, int level)
        {
            foreach (var f in Serialized(target.GetType()))
                if (!typeof(Object).IsAssignableFrom(f.FieldType)) DefaultValue(target, f, level);
        }

        static void DefaultValue(object target, FieldInfo f, int level)
        {
            if (f.GetValue(target) != null) return;
            Type t = f.FieldType;
            if (t == typeof(string)) f.SetValue(target, "");
            else if (t.IsArray) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
            else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(t));
            else if (level < 5 && t.IsClass && !t.IsAbstract)
            {
                var inst = Object.NewInstance(t);
                Defaults(inst, level + 1);
                f.SetValue(target, inst);
            }
        }
    }
}
