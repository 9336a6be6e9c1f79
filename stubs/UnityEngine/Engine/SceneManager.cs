// Stand-in for the Unity engine (not served by any registry): UnityEngine.SceneManagement (scenes are built by code a host registers).
//
// Host-facing: SceneManager.Register(sceneName, build) names a scene and the code that builds its root objects (e.g. a GameObject
// with the scene's root components). LoadScene(name) takes effect at the end of the frame: every root object not kept by
// DontDestroyOnLoad is destroyed, the scene becomes the active one and its builder runs. Scenes registered get build indexes in order.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene : IEquatable<Scene>
    {
        internal int m_Handle;
        internal Scene(int handle) { m_Handle = handle; }
        public string name { get { return SceneManager.NameOf(m_Handle); } }
        /// <summary>
        /// The path is built from the name under a fixed folder; Unity returns the scene asset's
        /// real path from the build settings.
        /// </summary>
        public string path { get { return name == null ? null : "Assets/Scenes/" + name + ".unity"; } }
        public int buildIndex { get { return m_Handle > 0 ? m_Handle - 1 : -1; } }
        public bool isLoaded { get { return m_Handle != 0 && SceneManager.IsLoaded(m_Handle); } }
        public bool IsValid() { return m_Handle != 0; }
        public int rootCount { get { return GetRootGameObjects().Length; } }
        public GameObject[] GetRootGameObjects() { var h = m_Handle; return GameObject.Roots().Where(g => g.m_Scene.m_Handle == h && !g.m_IsAsset).ToArray(); }
        public bool Equals(Scene o) { return m_Handle == o.m_Handle; }
        public override bool Equals(object o) { return o is Scene s && Equals(s); }
        public override int GetHashCode() { return m_Handle; }
        public static bool operator ==(Scene a, Scene b) { return a.m_Handle == b.m_Handle; }
        public static bool operator !=(Scene a, Scene b) { return a.m_Handle != b.m_Handle; }
    }

    public static class SceneManager
    {
        const int DontDestroyHandle = -1;
        static readonly List<(string name, Action build)> s_Scenes = new List<(string, Action)>();
        static readonly HashSet<int> s_Loaded = new HashSet<int>();
        static Scene s_Active;
        static (int handle, LoadSceneMode mode, AsyncOperation op)? s_Pending;

        internal static Scene DontDestroyScene { get { return new Scene(DontDestroyHandle); } }
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;
        public static int sceneCount { get { return s_Loaded.Count; } }
        public static int sceneCountInBuildSettings { get { return s_Scenes.Count; } }

        /// <summary>Host: names a scene and the code that builds it (registering a name again replaces its builder).</summary>
        public static void Register(string sceneName, Action build)
        {
            var i = s_Scenes.FindIndex(s => s.name == sceneName);
            if (i >= 0) s_Scenes[i] = (sceneName, build); else s_Scenes.Add((sceneName, build));
        }
        internal static string NameOf(int handle)
        {
            if (handle == DontDestroyHandle) return "DontDestroyOnLoad";
            return handle > 0 && handle <= s_Scenes.Count ? s_Scenes[handle - 1].name : null;
        }
        internal static bool IsLoaded(int handle) { return handle == DontDestroyHandle || s_Loaded.Contains(handle); }

        public static Scene GetActiveScene() { return s_Active; }
        public static bool SetActiveScene(Scene scene) { if (!scene.isLoaded) return false; var old = s_Active; s_Active = scene; activeSceneChanged?.Invoke(old, scene); return true; }
        /// <summary>
        /// This looks through every registered scene, loaded or not, while Unity's GetSceneByName
        /// searches only loaded scenes.
        /// </summary>
        public static Scene GetSceneByName(string name) { var i = s_Scenes.FindIndex(s => s.name == name); return i < 0 ? default(Scene) : new Scene(i + 1); }
        public static Scene GetSceneByBuildIndex(int index) { return index >= 0 && index < s_Scenes.Count ? new Scene(index + 1) : default(Scene); }
        public static Scene GetSceneAt(int index) { return new Scene(s_Loaded.OrderBy(h => h).ElementAt(index)); }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(int sceneBuildIndex) { LoadScene(sceneBuildIndex, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Queue(Handle(sceneName), mode); }
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { Queue(sceneBuildIndex >= 0 && sceneBuildIndex < s_Scenes.Count ? sceneBuildIndex + 1 : 0, mode); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return Queue(Handle(sceneName), mode); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) { return Queue(sceneBuildIndex >= 0 && sceneBuildIndex < s_Scenes.Count ? sceneBuildIndex + 1 : 0, mode); }
        /// <summary>
        /// In Unity, unloading runs over later frames. This stub instead removes the scene,
        /// destroys its roots and raises sceneUnloaded before returning.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            var h = Handle(sceneName);
            if (h != 0 && s_Loaded.Remove(h)) { DestroyRoots(h); sceneUnloaded?.Invoke(new Scene(h)); }
            return new AsyncOperation();
        }

        static int Handle(string name)
        {
            var i = s_Scenes.FindIndex(s => s.name == name || (name != null && name.EndsWith("/" + s.name + ".unity")));
            return i + 1;
        }
        static AsyncOperation Queue(int handle, LoadSceneMode mode)
        {
            if (handle == 0) { Debug.LogError("Scene couldn't be loaded because it has not been added to the build settings (SceneManager.Register)."); return null; }
            var op = new AsyncOperation { isDone = false };
            s_Pending = (handle, mode, op);
            return op;
        }

        /// <summary>Called by the player loop at the end of a frame.</summary>
        internal static void FinishLoad()
        {
            if (s_Pending == null) return;
            var (handle, mode, op) = s_Pending.Value;
            s_Pending = null;
            if (mode == LoadSceneMode.Single)
            {
                foreach (var h in s_Loaded.ToArray()) { DestroyRoots(h); sceneUnloaded?.Invoke(new Scene(h)); }
                DestroyRoots(0);
                s_Loaded.Clear();
            }
            var scene = new Scene(handle);
            s_Loaded.Add(handle);
            var old = s_Active;
            if (mode == LoadSceneMode.Single) s_Active = scene;
            PlayerLoop.s_LevelLoadTime = Time.time;
            // Objects the builder makes belong to the scene being built.
            var active = s_Active; s_Active = scene;
            try { s_Scenes[handle - 1].build?.Invoke(); }
            catch (Exception e) { Debug.LogException(e); }
            finally { s_Active = mode == LoadSceneMode.Single ? scene : active; }
            if (old != s_Active) activeSceneChanged?.Invoke(old, s_Active);
            sceneLoaded?.Invoke(scene, mode);
            op.Complete();
        }
        static void DestroyRoots(int handle)
        {
            foreach (var g in GameObject.Roots().Where(g => g.m_Scene.m_Handle == handle && !g.m_IsAsset).ToArray()) Object.DestroyImmediate(g);
        }
    }
}
