// Stand-in for Unity's UnityEngine.SceneManagement: scenes are views read from Resources/Scenes/<name>.json (see ViewLoader.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }

    public struct Scene : IEquatable<Scene>
    {
        internal int handle;
        internal Scene(int handle) { this.handle = handle; }
        public string name => SceneManager.NameOf(handle);
        public bool Equals(Scene o) => handle == o.handle;
        public override bool Equals(object o) => o is Scene s && Equals(s);
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        internal const int dontDestroyHandle = -1;
        internal static int activeHandle = 1;
        static int lastHandle = 1;
        static readonly Dictionary<int, string> loaded = new Dictionary<int, string> { { 1, "" } };
        static readonly List<(string name, LoadSceneMode mode)> pending = new List<(string, LoadSceneMode)>();

        public static event Action<Scene, LoadSceneMode> sceneLoaded;


        internal static void ResetScenes()
        {
            loaded.Clear();
            loaded[1] = "";
            activeHandle = lastHandle = 1;
            pending.Clear();
            sceneLoaded = null;
        }

        internal static string NameOf(int handle) => handle == dontDestroyHandle ? "DontDestroyOnLoad" : loaded.TryGetValue(handle, out var n) ? n : null;

        public static Scene GetActiveScene() => new Scene(activeHandle);
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);

        // During a frame the load takes effect at the end of that frame; outside a frame, at once.
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (PlayerLoop.inFrame) pending.Add((sceneName, mode));
            else LoadNow(sceneName, mode);
        }

        internal static void LoadPending()
        {
            while (pending.Count > 0)
            {
                var p = pending[0];
                pending.RemoveAt(0);
                LoadNow(p.name, p.mode);
            }
        }

        static void LoadNow(string sceneName, LoadSceneMode mode)
        {
            PlayerLoop.EnsureInitialized();
            string name = Path.GetFileNameWithoutExtension(sceneName.Replace('\\', '/'));
            string file = Path.Combine(Resources.Root, "Scenes", name + ".json");
            if (!File.Exists(file))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded: no view " + file);
                return;
            }
            if (mode == LoadSceneMode.Single)
            {
                foreach (var root in World.roots.ToArray())
                    if (root.sceneHandle != dontDestroyHandle) Object.DestroyImmediate(root);
                loaded.Clear();
            }
            int handle = ++lastHandle;
            loaded[handle] = name;
            if (mode == LoadSceneMode.Single) activeHandle = handle;
            ViewLoader.BuildScene(file, handle);
            sceneLoaded?.Invoke(new Scene(handle), mode);
        }
    }
}
