// Stand-in for UnityEngine.GameObject: components, activation and the hierarchy searches.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        internal Scene _scene;
        // An asset (Resources.Load answer or a prefab field): it holds components but never runs.
        internal bool _isAsset;
        // Made from a blank prefab: GetComponent<T> adds the T that the prefab would hold.
        internal bool _isPlaceholderPrefab;
        Transform _transform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (var t in components) AddComponent(t);
        }
        internal GameObject(string name, bool register, bool asset = false)
        {
            this.name = name;
            _isAsset = asset;
            _scene = asset ? default(Scene) : SceneManager.GetActiveScene();
            // Every object in this stub gets a RectTransform; in Unity a new GameObject gets a
            // plain Transform.
            _transform = new RectTransform();
            _transform._go = this;
            _components.Add(_transform);
            if (register && !asset) Runtime.RegisterRoot(this);
        }

        public Transform transform { get { return _transform; } }
        public GameObject gameObject { get { return this; } }
        public int layer { get; set; }
        /// <summary>
        /// This stub accepts any string as a tag; Unity throws when a tag is not defined in the
        /// project.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool CompareTag(string t) { return tag == t; }
        public Scene scene { get { return transform.root.gameObject._scene; } }
        public bool isStatic { get; set; }

        public bool activeSelf { get { return _activeSelf; } }
        public bool activeInHierarchy
        {
            get
            {
                if (_destroyed || _isAsset || transform.root.gameObject._isAsset) return false;
                for (var t = transform; t != null; t = t.parent) if (!t.gameObject._activeSelf) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            bool before = activeInHierarchy;
            _activeSelf = value;
            bool after = activeInHierarchy;
            if (!before && after) Runtime.OnBecameActive(this);
            else if (before && !after) Runtime.OnBecameInactive(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type) { return Runtime.AddComponent(this, type, 0); }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            var c = _components.FirstOrDefault(x => !x._destroyed && type.IsInstanceOfType(x));
            if (c == null && _isPlaceholderPrefab && (typeof(Component).IsAssignableFrom(type) || type.IsInterface))
                c = Runtime.AddPlaceholderComponent(this, type);
            return c;
        }
        public Component GetComponent(string typeName) { return _components.FirstOrDefault(x => !x._destroyed && x.GetType().Name == typeName); }
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public T[] GetComponents<T>() { return GetComponents(typeof(T)).Cast<T>().ToArray(); }
        public Component[] GetComponents(Type type) { return _components.Where(x => !x._destroyed && type.IsInstanceOfType(x)).ToArray(); }
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
        public Component GetComponentInChildren(Type type, bool includeInactive = false) { return Runtime.InChildren(this, type, includeInactive).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return Runtime.InChildren(this, typeof(T), includeInactive).Cast<T>().ToArray(); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }
        public void GetComponentsInChildren<T>(List<T> results) { GetComponentsInChildren(false, results); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return Runtime.InChildren(this, type, includeInactive).ToArray(); }
        public T GetComponentInParent<T>() { return GetComponentsInParent<T>().FirstOrDefault(); }
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            for (var t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.GetComponents<T>());
            return list.ToArray();
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            // options is ignored here; with RequireReceiver, Unity logs an error when no component
            // has the method.
            foreach (var c in _components.ToArray()) Runtime.CallMessage(c, methodName, value);
        }
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            foreach (var c in GetComponentsInChildren<Component>(true)) Runtime.CallMessage(c, methodName, value);
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/")) return Runtime.Roots().Select(r => r.transform.Find(name.Substring(name.IndexOf('/') + 1)) is Transform t && r.name == name.Substring(0, name.IndexOf('/')) ? t.gameObject : null).FirstOrDefault(g => g != null);
            return Runtime.AllObjects(false).FirstOrDefault(g => g.name == name);
        }
        public static GameObject FindWithTag(string tag) { return Runtime.AllObjects(false).FirstOrDefault(g => g.tag == tag); }
        public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }
        public static GameObject[] FindGameObjectsWithTag(string tag) { return Runtime.AllObjects(false).Where(g => g.tag == tag).ToArray(); }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
