// Stand-in for UnityEngine.SceneManagement: a scene is its controller, one root object made from the host's scene table.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal int _handle;
        internal string _name;
        public string name { get { return _name; } }
        public int handle { get { return _handle; } }
        public bool isLoaded { get { var h = _handle; return SceneManager._scenes.Any(s => s._handle == h); } }
        /// <summary>
        /// Always -1 in this stub, unlike Unity, where a scene in the build settings gives its
        /// index there.
        /// </summary>
        public int buildIndex { get { return -1; } }
        /// <summary>
        /// Gives the scene name in this stub, unlike Unity, which gives the scene asset's project
        /// path.
        /// </summary>
        public string path { get { return _name; } }
        public int rootCount { get { return GetRootGameObjects().Length; } }
        public bool IsValid() { return _handle != 0; }
        public GameObject[] GetRootGameObjects() { var h = _handle; return Runtime.Roots().Where(r => r._scene._handle == h).ToArray(); }
        public static bool operator ==(Scene a, Scene b) { return a._handle == b._handle; }
        public static bool operator !=(Scene a, Scene b) { return a._handle != b._handle; }
        public override bool Equals(object o) { return o is Scene s && s._handle == _handle; }
        public override int GetHashCode() { return _handle; }
    }

    public static class SceneManager
    {
        internal static readonly List<Scene> _scenes = new List<Scene>();
        internal static readonly Scene DontDestroyScene = new Scene { _handle = -1, _name = "DontDestroyOnLoad" };
        static Scene _active;
        static int _nextHandle = 1;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        public static int sceneCount { get { return _scenes.Count; } }
        public static int sceneCountInBuildSettings { get { return EngineHost.sceneTable.Count; } }
        public static Scene GetActiveScene() { return _active; }
        public static bool SetActiveScene(Scene scene) { if (!scene.isLoaded) return false; var old = _active; _active = scene; activeSceneChanged?.Invoke(old, scene); return true; }
        public static Scene GetSceneAt(int index) { return _scenes[index]; }
        public static Scene GetSceneByName(string name) { return _scenes.FirstOrDefault(s => s._name == name); }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { LoadSceneAsync(sceneName, mode); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (!EngineHost.sceneTable.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            var op = new AsyncOperation();
            Runtime.frameStartActions.Enqueue(() => { LoadNow(sceneName, mode); op.Complete(); });
            return op;
        }

        internal static void LoadNow(string sceneName, LoadSceneMode mode, Action beforeObjects = null)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (var s in _scenes.ToList()) UnloadNow(s);
            }
            var scene = new Scene { _handle = _nextHandle++, _name = sceneName };
            _scenes.Add(scene);
            if (mode == LoadSceneMode.Single || !_active.IsValid()) _active = scene;
            beforeObjects?.Invoke();
            // Art the code finds by name: blank sprites.
            if (EngineHost.sceneSprites.TryGetValue(sceneName, out var sprites))
                foreach (var name in sprites)
                {
                    var art = new GameObject(name, false) { _scene = scene };
                    Runtime.RegisterRoot(art);
                    art.AddComponent<SpriteRenderer>();
                }
            // Objects the code reaches through their own Instance: each with its blank placeholders.
            if (EngineHost.sceneObjects.TryGetValue(sceneName, out var objects))
                foreach (var component in objects)
                {
                    var holder = new GameObject(component.Name, false) { _scene = scene };
                    Runtime.RegisterRoot(holder);
                    Runtime.AddComponent(holder, component, Placeholders.Depth);
                }
            var type = EngineHost.sceneTable[sceneName];
            if (type == null) { sceneLoaded?.Invoke(scene, mode); return; }
            var root = new GameObject(sceneName, false) { _scene = scene };
            Runtime.RegisterRoot(root);
            Runtime.AddComponent(root, type, Placeholders.Depth);
            Placeholders.Hold(root, sceneName, Placeholders.Depth, false);
            sceneLoaded?.Invoke(scene, mode);
        }

        static void UnloadNow(Scene scene)
        {
            foreach (var r in scene.GetRootGameObjects()) Runtime.DestroyNow(r);
            _scenes.RemoveAll(s => s._handle == scene._handle);
            if (_active == scene) _active = _scenes.FirstOrDefault();
            sceneUnloaded?.Invoke(scene);
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            var scene = GetSceneByName(sceneName);
            if (!scene.IsValid()) return null;
            var op = new AsyncOperation();
            Runtime.frameStartActions.Enqueue(() => { UnloadNow(scene); op.Complete(); });
            return op;
        }
        public static AsyncOperation UnloadSceneAsync(Scene scene) { return UnloadSceneAsync(scene.name); }
    }
}
