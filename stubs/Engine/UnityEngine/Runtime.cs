// Stand-in for the Unity player loop: simulated frames, the component lifecycle, coroutines, destruction,
// Instantiate's copy and the blank placeholders that stand for scene and prefab content.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Runtime
    {
        public const float FrameTime = 1f / 30f;
        static readonly List<GameObject> _roots = new List<GameObject>();
        static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> _pendingDestroy = new List<KeyValuePair<Object, float>>();
        internal static readonly Queue<Action> frameStartActions = new Queue<Action>();
        // Per-frame work of the stand-in libraries (tweens, Rx schedulers), run after Update.
        internal static event Action onUpdate;
        internal static event Action onLateUpdate;

        // ---- hierarchy ----
        public static void RegisterRoot(GameObject go) { if (!_roots.Contains(go)) _roots.Add(go); }
        public static void UnregisterRoot(GameObject go) { _roots.Remove(go); }
        public static IEnumerable<GameObject> Roots() { return _roots.Where(r => !r._destroyed).ToList(); }
        public static int RootIndex(GameObject go) { return _roots.IndexOf(go); }
        public static void SetRootIndex(GameObject go, int index) { _roots.Remove(go); _roots.Insert(Math.Max(0, Math.Min(index, _roots.Count)), go); }

        static IEnumerable<GameObject> Walk(GameObject go, bool includeInactive)
        {
            if (go._destroyed || (!includeInactive && !go.activeInHierarchy)) yield break;
            yield return go;
            foreach (var c in go.transform._children.ToList())
                foreach (var g in Walk(c.gameObject, includeInactive)) yield return g;
        }
        public static IEnumerable<GameObject> AllObjects(bool includeInactive) { return Roots().SelectMany(r => Walk(r, includeInactive)); }
        public static IEnumerable<Object> FindAll(Type type, bool includeInactive)
        {
            if (type == typeof(GameObject)) return AllObjects(includeInactive).Cast<Object>();
            return AllObjects(includeInactive).SelectMany(g => g._components.ToList()).Where(c => !c._destroyed && type.IsInstanceOfType(c));
        }
        public static IEnumerable<Component> InChildren(GameObject go, Type type, bool includeInactive)
        {
            // Like Unity, the object it is called on is searched even when inactive; its children only when active, unless includeInactive.
            return Walk(go, true).Where(g => includeInactive || g == go || g.activeInHierarchy).SelectMany(g => g._components.ToList()).Where(c => !c._destroyed && type.IsInstanceOfType(c));
        }

        // ---- messages ----
        static readonly Dictionary<(Type, string), MethodInfo> _messages = new Dictionary<(Type, string), MethodInfo>();
        public static MethodInfo FindMessage(Type type, string name)
        {
            if (_messages.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition)
                    .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            return _messages[(type, name)] = m;
        }
        public static object CallMessage(object target, string name, object arg = null)
        {
            var m = FindMessage(target.GetType(), name);
            if (m == null) return null;
            try { return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        // ---- components and activation ----
        public static Component AddComponent(GameObject go, Type type, int fillDepth)
        {
            if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
            {
                Debug.LogError("AddComponent: cannot add " + type.FullName);
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(type)) return go.transform;
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (t != null && !t.IsAbstract && go.GetComponents(t).Length == 0) AddComponent(go, t, fillDepth);
            var c = (Component)Activator.CreateInstance(type, true);
            c._go = go;
            go._components.Add(c);
            if (fillDepth > 0) Placeholders.Fill(c, go, fillDepth, go.transform.root.gameObject._isAsset);
            if (go.activeInHierarchy) Wake(c);
            return c;
        }
        public static Component AddPlaceholderComponent(GameObject go, Type type)
        {
            // What a blank prefab holds is named by the first thing asked of it; an interface or
            // an abstract class is answered only then, by the implementation its name fits best.
            if (type.IsInterface || type.IsAbstract)
                type = go._components.Count > 1 ? null : Placeholders.Implementation(type, go.name);
            else
                type = Placeholders.Concrete(type);
            return type == null ? null : AddComponent(go, type, Placeholders.Depth);
        }
        static void Wake(Component c)
        {
            if (!c._awoken)
            {
                c._awoken = true;
                CallMessage(c, "Awake");
            }
            if (!c._destroyed && c is Behaviour b && b.enabled && !c._enableNotified && c._go.activeInHierarchy)
            {
                c._enableNotified = true;
                CallMessage(c, "OnEnable");
            }
        }
        public static void OnBecameActive(GameObject go)
        {
            foreach (var g in Walk(go, false).ToList())
                foreach (var c in g._components.ToList())
                    if (!c._destroyed && g.activeInHierarchy) Wake(c);
        }
        public static void OnBecameInactive(GameObject go)
        {
            foreach (var g in Walk(go, true).ToList())
                foreach (var c in g._components.ToList())
                {
                    if (c._enableNotified) { c._enableNotified = false; CallMessage(c, "OnDisable"); }
                    if (c is MonoBehaviour mb) StopCoroutines(mb, x => true);
                }
        }

        // ---- destruction ----
        public static void Destroy(Object obj, float delay) { _pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay)); }
        public static void DestroyNow(Object obj)
        {
            if (obj._destroyed) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) OnBecameInactive(go);
                foreach (var g in Walk(go, true).Reverse().ToList())
                    foreach (var c in g._components.ToList()) DestroyComponent(c);
                foreach (var g in Walk(go, true).ToList()) g._destroyed = true;
                if (go.transform._parent != null) go.transform._parent._children.Remove(go.transform);
                else UnregisterRoot(go);
                go._destroyed = true;
            }
            else if (obj is Transform t) DestroyNow(t.gameObject);
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c._go._components.Remove(c);
            }
            else obj._destroyed = true;
        }
        static void DestroyComponent(Component c)
        {
            if (c._destroyed) return;
            if (c._enableNotified) { c._enableNotified = false; CallMessage(c, "OnDisable"); }
            if (c is MonoBehaviour mb) StopCoroutines(mb, x => true);
            if (c._awoken) CallMessage(c, "OnDestroy");
            c._destroyed = true;
        }

        // ---- coroutines ----
        public static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, bool stepNow = true)
        {
            var co = new Coroutine(owner, routine);
            _coroutines.Add(co);
            if (stepNow) co.Step(); else co.waitFrame = Time.frameCount;
            return co;
        }
        public static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (var c in _coroutines.Where(c => c.owner == (object)owner && !c.done && match(c)).ToList()) c.Stop();
        }
        public static bool HasCoroutine(MonoBehaviour owner, Func<Coroutine, bool> match) { return _coroutines.Any(c => c.owner == (object)owner && !c.done && match(c)); }
        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in _coroutines.ToList())
            {
                if (co.done) continue;
                if (co.owner._destroyed || !co.owner.gameObject.activeInHierarchy) { co.Stop(); continue; }
                if (co.IsReady(endOfFrame)) co.Step();
            }
            _coroutines.RemoveAll(c => c.done);
        }

        // ---- the frame ----
        static readonly Dictionary<(Type, string), bool> _has = new Dictionary<(Type, string), bool>();
        static bool Has(Component c, string message)
        {
            var key = (c.GetType(), message);
            if (!_has.TryGetValue(key, out var v)) _has[key] = v = FindMessage(c.GetType(), message) != null;
            return v;
        }
        static bool _appStarted;
        public static void Tick()
        {
            Time.Advance();
            while (frameStartActions.Count > 0) frameStartActions.Dequeue()();
            var live = AllObjects(false).SelectMany(g => g._components.ToList()).OfType<Behaviour>().ToList();
            // As on a phone, the scripts alive when the app starts get OnApplicationPause(false) once, before the first Start;
            // scripts made later hear it only when the app comes back from the background.
            if (!_appStarted)
            {
                _appStarted = true;
                foreach (var b in live)
                    if (!b._destroyed && b._awoken && b.isActiveAndEnabled && Has(b, "OnApplicationPause")) CallMessage(b, "OnApplicationPause", false);
            }
            foreach (var b in live)
                if (!b._destroyed && !b._started && b._awoken && b.isActiveAndEnabled)
                {
                    b._started = true;
                    if (Has(b, "Start") && CallMessage(b, "Start") is IEnumerator e && b is MonoBehaviour mb) mb.StartCoroutine(e);
                }
            foreach (var b in live) if (!b._destroyed && b._started && b.isActiveAndEnabled && Has(b, "Update")) CallMessage(b, "Update");
            onUpdate?.Invoke();
            RunCoroutines(false);
            foreach (var b in live) if (!b._destroyed && b._started && b.isActiveAndEnabled && Has(b, "LateUpdate")) CallMessage(b, "LateUpdate");
            onLateUpdate?.Invoke();
            RunCoroutines(true);
            foreach (var p in _pendingDestroy.Where(p => p.Value <= Time.time + 1e-4f).ToList())
            {
                _pendingDestroy.Remove(p);
                DestroyNow(p.Key);
            }
        }

        // ---- Instantiate ----
        public static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            if (original is null || original._destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcRoot = original as GameObject ?? (original as Component)?.gameObject;
            if (srcRoot == null) return CloneAsset(original);
            var map = new Dictionary<Object, Object>();
            var copy = CopyTree(srcRoot, map);
            copy.name = srcRoot.name + "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Key is Component sc && !(sc is Transform)) CopyFields(sc, pair.Value, map);
            // The scene's persistent OnClick calls go with the copy (its events start empty).
            foreach (var pair in map.ToList())
                if (pair.Value is Component dc && !(dc is Transform)) Placeholders.Wire(dc);
            copy._scene = SceneManager.GetActiveScene();
            if (parent != null) { copy.transform._parent = parent; parent._children.Add(copy.transform); }
            else RegisterRoot(copy);
            if (copy.activeInHierarchy) OnBecameActive(copy);
            return map[original];
        }
        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var dst = new GameObject(src.name, false) { layer = src.layer, tag = src.tag };
            dst._activeSelf = src._activeSelf;
            dst._isPlaceholderPrefab = src._isPlaceholderPrefab;
            map[src] = dst;
            CopyFields(src.transform, dst.transform, map, true);
            map[src.transform] = dst.transform;
            foreach (var c in src._components)
            {
                if (c is Transform || c._destroyed) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n._go = dst;
                if (c is Behaviour sb) ((Behaviour)n).enabled = sb.enabled; // a copy keeps what its original has switched off
                dst._components.Add(n);
                map[c] = n;
            }
            foreach (var child in src.transform._children)
            {
                var cc = CopyTree(child.gameObject, map);
                cc.transform._parent = dst.transform;
                dst.transform._children.Add(cc.transform);
            }
            return dst;
        }
        static Object CloneAsset(Object original)
        {
            var copy = (Object)Activator.CreateInstance(original.GetType(), true);
            CopyFields(original, copy, new Dictionary<Object, Object>(), true);
            copy.name = original.name + "(Clone)";
            return copy;
        }
        static readonly Assembly EngineAssembly = typeof(Runtime).Assembly;
        // Engine-internal bookkeeping lives in these classes and is never copied.
        static bool IsBase(Type t) { return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform); }
        internal static IEnumerable<FieldInfo> SerializedFields(Type type, bool all)
        {
            for (var t = type; t != null && t != typeof(object) && !IsBase(t); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly && !all || f.IsNotSerialized && !all) continue;
                    if (all || f.IsPublic || f.IsDefined(typeof(SerializeField), true)) yield return f;
                }
        }
        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, bool all = false)
        {
            bool engine = src.GetType().Assembly == EngineAssembly;
            if (src is Transform st)
            {
                var dt = (Transform)dst;
                dt.localPosition = st.localPosition; dt.localRotation = st.localRotation; dt.localScale = st.localScale;
                if (st is RectTransform sr && dt is RectTransform dr) { dr.anchorMin = sr.anchorMin; dr.anchorMax = sr.anchorMax; dr.pivot = sr.pivot; dr.sizeDelta = sr.sizeDelta; }
                return;
            }
            foreach (var f in SerializedFields(src.GetType(), all || engine))
            {
                if (f.IsInitOnly && !engine) continue;
                f.SetValue(dst, CopyValue(f.GetValue(src), map, engine || all));
            }
        }
        static object CopyValue(object v, Dictionary<Object, Object> map, bool shallow)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var t = v.GetType();
            if (t.IsValueType || v is string || v is Delegate) return v;
            if (t.IsArray)
            {
                var a = (Array)v; var n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map, false), i);
                return n;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var l = (IList)Activator.CreateInstance(t);
                foreach (var x in (IList)v) l.Add(CopyValue(x, map, false));
                return l;
            }
            if (v is Events.UnityEventBase) return Activator.CreateInstance(t);
            if (shallow || !t.IsSerializable || t.GetConstructor(Type.EmptyTypes) == null) return v;
            var copy = Activator.CreateInstance(t);
            CopyFields(v, copy, map);
            return copy;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        object _wait;
        float _resumeAt;
        internal int waitFrame;
        internal bool done;
        internal string methodName, invokeName;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; root = routine; _stack.Push(routine); }
        internal void Stop() { done = true; _stack.Clear(); }

        internal bool IsReady(bool endOfFrame)
        {
            if (_wait is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame || waitFrame >= Time.frameCount) return false;
            switch (_wait)
            {
                case null: return true;
                case WaitForSeconds w: return Time.time + 1e-4f >= _resumeAt;
                case Coroutine c: return c.done;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        internal void Step()
        {
            while (!done && _stack.Count > 0)
            {
                var top = _stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Stop(); return; }
                // The step may have stopped this coroutine (StopAllCoroutines on its own owner): it ends there.
                if (done) return;
                if (!moved)
                {
                    _stack.Pop();
                    continue;
                }
                var cur = top.Current;
                if (cur is IEnumerator nested) { _stack.Push(nested); continue; }
                _wait = cur;
                waitFrame = Time.frameCount;
                if (cur is WaitForSeconds w) _resumeAt = Time.time + w.seconds;
                return;
            }
            done = true;
        }
    }
}
