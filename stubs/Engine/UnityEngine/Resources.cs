// Stand-in for UnityEngine.Resources: every path answers with a blank asset; a prefab is a blank GameObject whose GetComponent adds what it would hold.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> _loaded = new Dictionary<(string, Type), Object>();

        public static Object Load(string path) { return Load(path, typeof(GameObject)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (string.IsNullOrEmpty(path)) return null;
            if (_loaded.TryGetValue((path, systemTypeInstance), out var o) && o != null) return o;
            var name = path.Substring(path.LastIndexOf('/') + 1);
            if (systemTypeInstance == typeof(GameObject) || systemTypeInstance == typeof(Object)) o = Prefab(name);
            else if (typeof(Component).IsAssignableFrom(systemTypeInstance)) o = Prefab(name).GetComponent(systemTypeInstance);
            else o = Placeholders.Blank(systemTypeInstance, name);
            return _loaded[(path, systemTypeInstance)] = o;
        }
        static GameObject Prefab(string name) { return new GameObject(name, false, true) { _isPlaceholderPrefab = true }; }
        public static T[] LoadAll<T>(string path) where T : Object { return new T[0]; }
        public static Object[] LoadAll(string path) { return new Object[0]; }
        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(GameObject)); }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            var r = new ResourceRequest();
            Runtime.frameStartActions.Enqueue(() => { r._asset = Load(path, type); r.Complete(); });
            return r;
        }
        public static void UnloadAsset(Object assetToUnload) { }
        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            Runtime.frameStartActions.Enqueue(op.Complete);
            return op;
        }
    }
}
