// Stand-in for Unity's player loop: the world of live objects, life-cycle messages (found by name, private ones too), coroutines, Invoke, deferred Destroy, and the frame loop that the start and the tests drive.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        public static bool QuitRequested { get; set; }
        internal static bool inFrame;
        static bool initialized;

        public static void Reset()
        {
            foreach (var go in World.roots.ToArray()) World.DestroyNow(go);
            World.Clear();
            SceneManager.ResetScenes();
            PlayerPrefs.ResetCache();
            Resources.ClearCache();
            Time.ResetClock();
            QuitRequested = false;
            inFrame = false;
            initialized = false;
            EnsureInitialized();
        }

        static List<(MethodInfo m, RuntimeInitializeLoadType t)> initMethods;
        static int scannedAssemblies;

        // Runs the [RuntimeInitializeOnLoadMethod] methods once, as entering play mode does.
        internal static void EnsureInitialized()
        {
            if (initialized) return;
            initialized = true;
            int count = AppDomain.CurrentDomain.GetAssemblies().Length;
            if (initMethods == null || count != scannedAssemblies) { scannedAssemblies = count; initMethods = FindInitMethods(); }
            foreach (var (m, _) in initMethods)
            {
                try { m.Invoke(null, null); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            }
        }

        static List<(MethodInfo, RuntimeInitializeLoadType)> FindInitMethods()
        {
            var methods = new List<(MethodInfo m, RuntimeInitializeLoadType t)>();
            foreach (var asm in World.GameAssemblies())
                foreach (var type in World.TypesOf(asm))
                    foreach (var m in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>() is RuntimeInitializeOnLoadMethodAttribute a && m.GetParameters().Length == 0)
                            methods.Add((m, a.loadType));
            int Order(RuntimeInitializeLoadType t) => t == RuntimeInitializeLoadType.SubsystemRegistration ? 0 : t == RuntimeInitializeLoadType.AfterAssembliesLoaded ? 1 :
                t == RuntimeInitializeLoadType.BeforeSplashScreen ? 2 : t == RuntimeInitializeLoadType.BeforeSceneLoad ? 3 : 4;
            return methods.OrderBy(x => Order(x.t)).ToList();
        }

        public static void Step()
        {
            EnsureInitialized();
            inFrame = true;
            try
            {
                Time.frames++;
                Time.time0 += Time.delta;
                World.RunFrame();
            }
            finally { inFrame = false; }
            SceneManager.LoadPending();
        }

        public static void Run(int maxFrames = -1)
        {
            var clock = Stopwatch.StartNew();
            for (int n = 0; !QuitRequested && (maxFrames < 0 || n < maxFrames); n++)
            {
                Step();
                double wait = (n + 1) * (double)Time.delta - clock.Elapsed.TotalSeconds;
                if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
            }
            if (QuitRequested) World.BroadcastAll("OnApplicationQuit");
        }

        public static bool RunUntil(Func<bool> condition, double timeoutSeconds = 10)
        {
            var clock = Stopwatch.StartNew();
            while (true)
            {
                if (condition()) return true;
                if (clock.Elapsed.TotalSeconds > timeoutSeconds) return false;
                Step();
            }
        }
    }

    internal static class Messages
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

        // The most derived class first, private ones too; the first match wins.
        internal static MethodInfo FindMethod(Type type, string name, int argc)
        {
            var key = (type, name, argc);
            lock (cache)
            {
                if (cache.TryGetValue(key, out var found)) return found;
                MethodInfo result = null;
                for (Type t = type; t != null && result == null; t = t.BaseType)
                    foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.Name == name && m.GetParameters().Length == argc && !m.IsGenericMethodDefinition) { result = m; break; }
                return cache[key] = result;
            }
        }

        internal static bool Has(object target, string name) => FindMethod(target.GetType(), name, 0) != null;

        internal static void Call(object target, string name)
        {
            var m = FindMethod(target.GetType(), name, 0);
            if (m == null) return;
            try
            {
                object r = m.Invoke(target, null);
                if (r is IEnumerator e && target is MonoBehaviour mb) World.StartCoroutine(mb, e);
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
        }
    }

    internal static class World
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<Component> updatables = new List<Component>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<(Object obj, double at)> pendingDestroy = new List<(Object, double)>();
        static bool endOfFramePhase;
        static double fixedAccumulator;

        class InvokeEntry { public MonoBehaviour owner; public string method; public double at; public float repeat; public bool cancelled; }

        internal static void Clear()
        {
            roots.Clear(); updatables.Clear(); coroutines.Clear(); invokes.Clear(); pendingDestroy.Clear();
            fixedAccumulator = 0;
        }

        static readonly HashSet<Type> coreTypes = new HashSet<Type> { typeof(Object), typeof(GameObject), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject), typeof(Transform), typeof(RectTransform) };
        internal static bool IsCoreType(Type t) => coreTypes.Contains(t);

        // Unity's rule: public or [SerializeField], instance, not readonly, not [NonSerialized], of a serializable type.
        internal static bool IsSerialized(FieldInfo f) =>
            !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute)) &&
            (f.IsPublic || f.IsDefined(typeof(SerializeField))) && IsSerializableType(f.FieldType, 0);

        static bool IsSerializableType(Type t, int depth)
        {
            if (depth > 2 || typeof(Delegate).IsAssignableFrom(t) || t.IsPointer || t == typeof(object)) return false;
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), depth + 1);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0], depth + 1);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Nullable<>)) return false;
            return t.IsValueType || (t.IsDefined(typeof(SerializableAttribute), false) && !typeof(IEnumerable).IsAssignableFrom(t));
        }

        internal static IEnumerable<Assembly> GameAssemblies() =>
            AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic && (a == typeof(Object).Assembly || a.GetReferencedAssemblies().Any(r => r.Name == "Stubs")));

        internal static Type[] TypesOf(Assembly a)
        {
            try { return a.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
        }

        // ---- the hierarchy ----
        internal static void AddRoot(GameObject go, int scene)
        {
            go.sceneHandle = scene;
            if (scene != 0 && !roots.Contains(go)) roots.Add(go);
        }
        internal static void RemoveRoot(GameObject go) => roots.Remove(go);

        static IEnumerable<GameObject> Tree(GameObject go)
        {
            if (!go.activeSelf) yield break;
            yield return go;
            foreach (var child in go.transform.children.ToArray())
                foreach (var g in Tree(child.gameObject)) yield return g;
        }
        internal static IEnumerable<GameObject> AllLive() => roots.ToArray().SelectMany(Tree).Where(g => !g.isDestroyed);

        internal static IEnumerable<Object> FindAll(Type type)
        {
            foreach (var go in AllLive())
            {
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (var c in go.components.ToArray())
                    if (!c.isDestroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        // ---- life cycle ----
        internal static void AfterBuild(GameObject go)
        {
            if (go.Live) Activate(go);
        }

        internal static void ActiveChanged(GameObject go, bool wasLive)
        {
            bool now = go.Live;
            if (!wasLive && now) Activate(go);
            else if (wasLive && !now) Deactivate(go);
        }

        static void Activate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
                if (!c.isDestroyed && go.Live) Awaken(c);
            foreach (var child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf && child.gameObject.Live) Activate(child.gameObject);
        }

        internal static void Awaken(Component c)
        {
            if (!c.awoken)
            {
                c.awoken = true;
                if (Messages.Has(c, "Update") || Messages.Has(c, "LateUpdate") || Messages.Has(c, "Start") || Messages.Has(c, "FixedUpdate"))
                    updatables.Add(c);
                Messages.Call(c, "Awake");
            }
            if (c.isDestroyed || !c.gameObject.Live) return;
            if (!c.enableCalled && (!(c is Behaviour b) || b.enabled))
            {
                c.enableCalled = true;
                Messages.Call(c, "OnEnable");
            }
        }

        static void Deactivate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb) StopCoroutines(mb, _ => true);
                Disable(c);
            }
            foreach (var child in go.transform.children.ToArray()) Deactivate(child.gameObject);
        }

        static void Disable(Component c)
        {
            if (!c.enableCalled) return;
            c.enableCalled = false;
            Messages.Call(c, "OnDisable");
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.enabled) Awaken(b); else Disable(b);
        }

        static bool Running(Component c) => !c.isDestroyed && c.awoken && (!(c is Behaviour b) || b.enabled) && c.gameObject.Live;

        internal static void BroadcastAll(string message)
        {
            foreach (var go in AllLive().ToArray())
                foreach (var c in go.components.ToArray())
                    if (!c.isDestroyed) Messages.Call(c, message);
        }

        // ---- destroy ----
        internal static void QueueDestroy(Object obj, float t) => pendingDestroy.Add((obj, t <= 0 ? -1 : Time.time0 + t));

        internal static void DestroyNow(Object obj)
        {
            if (!Object.Alive(obj)) return;
            switch (obj)
            {
                case GameObject go:
                    if (go.Live) Deactivate(go);
                    DestroyTree(go);
                    var parent = go.transform.parentTr;
                    if (parent is null) roots.Remove(go); else parent.children.Remove(go.transform);
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not allowed.");
                    break;
                case Component c:
                    if (c is MonoBehaviour mb) { StopCoroutines(mb, _ => true); CancelInvoke(mb, null); }
                    Disable(c);
                    if (c.awoken) Messages.Call(c, "OnDestroy");
                    c.isDestroyed = true;
                    c.gameObject.components.Remove(c);
                    break;
                default:
                    if (obj is ScriptableObject) { Messages.Call(obj, "OnDisable"); Messages.Call(obj, "OnDestroy"); }
                    obj.isDestroyed = true;
                    break;
            }
        }

        static void DestroyTree(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb) { StopCoroutines(mb, _ => true); CancelInvoke(mb, null); }
                if (c.awoken && !c.isDestroyed) Messages.Call(c, "OnDestroy");
                c.isDestroyed = true;
            }
            foreach (var child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
            go.isDestroyed = true;
        }

        static void RunDestroys()
        {
            var due = pendingDestroy.Where(p => p.at <= Time.time0 + 1e-6).ToList();
            pendingDestroy.RemoveAll(p => p.at <= Time.time0 + 1e-6);
            foreach (var p in due) DestroyNow(p.obj);
        }

        // ---- the frame ----
        internal static void RunFrame()
        {
            updatables.RemoveAll(c => c.isDestroyed);
            var snapshot = updatables.ToArray();
            foreach (var c in snapshot)
                if (!c.started && Running(c)) { c.started = true; Messages.Call(c, "Start"); }
            fixedAccumulator += Time.deltaTime;
            for (int i = 0; fixedAccumulator >= Time.fixedDeltaTime && i < 5; i++)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                foreach (var c in snapshot) if (c.started && Running(c)) Messages.Call(c, "FixedUpdate");
            }
            foreach (var c in snapshot) if (c.started && Running(c)) Messages.Call(c, "Update");
            RunCoroutines(false);
            RunInvokes();
            foreach (var c in snapshot) if (c.started && Running(c)) Messages.Call(c, "LateUpdate");
            UI.CanvasUpdateRegistry.PerformUpdate();
            RunCoroutines(true);
            RunDestroys();
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
            if (!Object.Alive(owner) || !owner.gameObject.Live)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner?.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var co in coroutines.ToArray())
                if (co.owner == (object)owner && which(co)) Finish(co);
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            coroutines.Remove(co);
        }

        static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                if (co.stack.Count == 0) { Finish(co); return; }
                var e = co.stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); Finish(co); return; }
                if (co.done) return;
                if (!Object.Alive(co.owner)) { Finish(co); return; }
                if (!more) { co.stack.Pop(); continue; }
                object cur = e.Current;
                if (cur is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.waitingOn = cur;
                if (cur is WaitForSeconds w) co.resumeAt = Time.time0 + w.seconds;
                co.readyFrame = cur is WaitForEndOfFrame && !endOfFramePhase ? Time.frames : Time.frames + 1;
                return;
            }
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            switch (co.waitingOn)
            {
                case WaitForEndOfFrame _: return endOfFrame && Time.frames >= co.readyFrame;
                case WaitForSeconds _: return !endOfFrame && Time.time0 + 1e-6 >= co.resumeAt;
                case AsyncOperation op: return !endOfFrame && op.isDone;
                case Coroutine other: return !endOfFrame && other.done;
                default: return !endOfFrame && Time.frames >= co.readyFrame;
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            endOfFramePhase = endOfFrame;
            try
            {
                foreach (var co in coroutines.ToArray())
                {
                    if (co.done) continue;
                    if (!Object.Alive(co.owner)) { Finish(co); continue; }
                    if (Ready(co, endOfFrame)) Advance(co);
                }
            }
            finally { endOfFramePhase = false; }
        }

        // ---- Invoke ----
        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat) =>
            invokes.Add(new InvokeEntry { owner = owner, method = method, at = Time.time0 + Math.Max(0, time), repeat = repeat });

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            foreach (var e in invokes)
                if (e.owner == (object)owner && (method == null || e.method == method)) e.cancelled = true;
            invokes.RemoveAll(e => e.cancelled);
        }

        static void RunInvokes()
        {
            foreach (var e in invokes.ToArray())
            {
                if (e.cancelled) continue;
                if (!Object.Alive(e.owner)) { e.cancelled = true; continue; }
                if (Time.time0 + 1e-6 < e.at) continue;
                if (e.repeat > 0) e.at += e.repeat; else e.cancelled = true;
                Messages.Call(e.owner, e.method);
            }
            invokes.RemoveAll(e => e.cancelled);
        }
    }
}
