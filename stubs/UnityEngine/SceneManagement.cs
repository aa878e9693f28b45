// Stand-in of the Unity engine: scenes that the host registers by name and build index, loaded by SceneManager.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement {
    public enum LoadSceneMode { Single, Additive }

    public struct Scene : IEquatable<Scene> {
        internal int handle;
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
        public GameObject[] GetRootGameObjects() {
            int h = handle;
            return GameObject.all.Where(g => !g.destroyed && g.transform.parent == null && g.sceneOf.handle == h).ToArray();
        }
        public bool Equals(Scene other) { return handle == other.handle; }
        public override bool Equals(object o) { return o is Scene s && Equals(s); }
        public override int GetHashCode() { return handle; }
        public static bool operator ==(Scene a, Scene b) { return a.handle == b.handle; }
        public static bool operator !=(Scene a, Scene b) { return a.handle != b.handle; }
    }

    public static class SceneManager {
        class Entry { public string name; public int index; public Action build; }
        static readonly List<Entry> registry = new List<Entry>();
        static int handles;
        internal static Scene active;
        static Entry pending;
        static AsyncOperation pendingOperation;
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        /// The host's part: a scene as the build settings list it, built in code as its file would place it.
        public static void Register(string name, int buildIndex, Action build) {
            registry.RemoveAll(e => e.name == name);
            registry.Add(new Entry { name = name, index = buildIndex, build = build });
        }
        public static int sceneCountInBuildSettings { get { return registry.Count(e => e.index >= 0); } }
        public static Scene GetActiveScene() { return active; }

        public static void LoadScene(string sceneName) { Request(Named(sceneName)); }
        public static void LoadScene(int sceneBuildIndex) { Request(Indexed(sceneBuildIndex)); }
        /// <summary>
        /// The mode is ignored here: Additive loads like Single and replaces the active scene,
        /// whereas Unity keeps the loaded scenes and adds the new one.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode) { LoadScene(sceneName); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { Request(Named(sceneName)); return pendingOperation = new AsyncOperation(); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { Request(Indexed(sceneBuildIndex)); return pendingOperation = new AsyncOperation(); }

        static Entry Named(string n) { return registry.FirstOrDefault(e => e.name == n || e.name.EndsWith("/" + n)); }
        static Entry Indexed(int i) { return registry.FirstOrDefault(e => e.index == i); }
        static void Request(Entry e) {
            if (e == null) { Debug.LogError("Scene couldn't be loaded because it has not been added to the build settings"); return; }
            pending = e;
            pendingOperation = null;
        }

        /// Starts a scene at once, as the player does with the first scene in the build settings.
        public static void Start(string sceneName) { Request(Named(sceneName)); LoadPending(); }

        internal static void LoadPending() {
            if (pending == null) return;
            Entry e = pending;
            AsyncOperation op = pendingOperation;
            pending = null; pendingOperation = null;
            PlayerLoop.DestroyScene(active);
            active = new Scene { handle = ++handles, name = e.name, buildIndex = e.index };
            Time.LevelLoaded();
            PlayerLoop.Deferred(e.build);
            if (op != null) op.Finish();
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
        }
        internal static void Reset() { registry.Clear(); pending = null; pendingOperation = null; active = default(Scene); sceneLoaded = null; }
    }
}

namespace UnityEngine {
    public class AsyncOperation : YieldInstruction {
        public bool isDone { get; private set; }
        /// <summary>
        /// Progress is fixed at 0.9 until the load finishes, whereas in Unity the value climbs from
        /// 0 as the load proceeds.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0.9f; } }
        public int priority;
        internal void Finish() { isDone = true; }
    }
}
