// Stand-in for UnityEngine.SceneManagement: scenes are built from the player's scene table
// (SceneManager.table), loads complete on the next frame, Single loads destroy every object
// not kept by DontDestroyOnLoad.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    /// <summary>What the player holds: the scenes it can build.</summary>
    public interface ISceneTable
    {
        bool Has(string sceneName);
        /// <summary>Creates the scene's objects (SceneBuilder helps); Awake runs once it returns.</summary>
        void Build(string sceneName);
    }

    public struct Scene
    {
        internal const int DontDestroyOnLoadHandle = -1;
        internal readonly int handle;
        internal Scene(int handle) { this.handle = handle; }
        public string name => SceneManager.names.TryGetValue(handle, out var n) ? n : null;
        public bool isLoaded { get { int h = handle; return SceneManager.loaded.Any(s => s.handle == h); } }
        public bool IsValid() => handle != 0;
        public GameObject[] GetRootGameObjects() { int h = handle; return GameObject.all.Where(g => !g.destroyed && g.transform.parent == null && g.sceneHandle == h).ToArray(); }
        public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
        public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
        public override bool Equals(object o) => o is Scene s && s.handle == handle;
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        internal class Loaded { public int handle; public string name; }
        internal static readonly List<Loaded> loaded = new List<Loaded>();
        internal static readonly Dictionary<int, string> names = new Dictionary<int, string> { [Scene.DontDestroyOnLoadHandle] = "DontDestroyOnLoad" };
        static int nextHandle = 1, building, active;

        /// <summary>The player's scene table.</summary>
        public static ISceneTable table;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;

        internal static int HandleForNewObject() => building != 0 ? building : active;
        internal static bool IsBuilding => building != 0;

        internal static void Reset() { loaded.Clear(); active = building = 0; }

        public static int sceneCount => loaded.Count;
        public static Scene GetSceneAt(int index) => new Scene(loaded[index].handle);
        public static Scene GetActiveScene() => new Scene(active);
        /// <summary>
        /// Only a loaded scene whose name matches exactly is found here, while Unity's
        /// GetSceneByName also accepts the scene's path. A name that is not found gives a scene
        /// with handle 0, which IsValid reports as invalid.
        /// </summary>
        public static Scene GetSceneByName(string name) => new Scene(loaded.FirstOrDefault(s => s.name == name)?.handle ?? 0);

        public static void LoadScene(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => LoadSceneAsync(sceneName, mode);
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (table == null || !table.Has(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            var op = new AsyncOperation();
            UnityLoop.Post(() => { Load(sceneName, mode); op.Complete(); });
            return op;
        }

        /// <summary>Builds a scene now (the player's start, and the loads above on the next frame).</summary>
        public static Scene Load(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (var s in loaded.ToList()) Unload(s);
            var scene = new Loaded { handle = nextHandle++, name = sceneName };
            loaded.Add(scene);
            names[scene.handle] = sceneName;
            if (mode == LoadSceneMode.Single || active == 0) active = scene.handle;
            building = scene.handle;
            Lifecycle.suspended++;
            try { table.Build(sceneName); SceneBuilder.FillPending(); }
            finally { Lifecycle.suspended--; building = 0; }
            foreach (var root in new Scene(scene.handle).GetRootGameObjects()) Lifecycle.WakeTree(root);
            sceneLoaded?.Invoke(new Scene(scene.handle), mode);
            return new Scene(scene.handle);
        }

        static void Unload(Loaded s)
        {
            foreach (var root in new Scene(s.handle).GetRootGameObjects()) Object.DestroyImmediate(root);
            loaded.Remove(s);
            if (active == s.handle) active = loaded.Count > 0 ? loaded[0].handle : 0;
            sceneUnloaded?.Invoke(new Scene(s.handle));
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            var s = loaded.FirstOrDefault(l => l.handle == scene.handle);
            if (s == null) { Debug.LogError("Scene to unload is invalid"); return null; }
            // Unity refuses to unload the last loaded scene and logs an error. This stub has no
            // such check, so it unloads that scene and leaves the active handle at 0.
            var op = new AsyncOperation();
            UnityLoop.Post(() => { if (loaded.Contains(s)) Unload(s); op.Complete(); });
            return op;
        }
    }
}
