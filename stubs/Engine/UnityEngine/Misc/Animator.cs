// Stand-in for UnityEngine's Animator: no state machine runs; parameters are kept, Play records the state, and the current state's
// normalized time grows by one per simulated second (a one-second state) while the animator is enabled.
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        protected RuntimeAnimatorController() { }
    }

    public struct AnimatorStateInfo
    {
        internal int _nameHash;
        internal float _normalizedTime, _speed;

        public bool IsName(string name) { return Animator.StringToHash(name) == _nameHash; }
        public int shortNameHash { get { return _nameHash; } }
        public float normalizedTime { get { return _normalizedTime; } }
        public float length { get { return Animator.StateLength; } }
        public float speed { get { return _speed; } }
    }

    public class Animator : Behaviour
    {
        internal const float StateLength = 1f;
        // Parameters by name hash; a list so that Instantiate's field copy gives the copy its own.
        List<KeyValuePair<int, float>> _params = new List<KeyValuePair<int, float>>();
        string _state = "";
        float _stateTime;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        // Code that turns an animator on starts it, as Unity plays the default state of an animator enabled again:
        // the blank art stands for a prefab that holds its animator off until the code starts it.
        public new bool enabled { get { return base.enabled; } set { base.enabled = value; if (value) StartBlankClip(""); } }
        public float speed { get; set; } = 1f;
        public bool keepAnimatorControllerStateOnDisable { get; set; }

        // CRC-32 of the UTF-8 name, as Unity's StringToHash.
        static readonly uint[] Crc = MakeCrc();
        static uint[] MakeCrc()
        {
            var t = new uint[256];
            for (uint i = 0; i < 256; i++) { uint c = i; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1; t[i] = c; }
            return t;
        }
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (var b in Encoding.UTF8.GetBytes(name ?? "")) crc = Crc[(crc ^ b) & 0xFF] ^ (crc >> 8);
            return (int)(crc ^ 0xFFFFFFFFu);
        }

        float Get(int id) { int i = _params.FindIndex(p => p.Key == id); return i >= 0 ? _params[i].Value : 0f; }
        void Set(int id, float v)
        {
            int i = _params.FindIndex(p => p.Key == id);
            if (i >= 0) _params[i] = new KeyValuePair<int, float>(id, v); else _params.Add(new KeyValuePair<int, float>(id, v));
        }

        public void SetTrigger(string name) { Set(StringToHash(name), 1f); StartBlankClip(name); }
        public void ResetTrigger(string name) { Set(StringToHash(name), 0f); }
        // A bool that the host's table names as a clip (a transition on that bool) starts that clip when set.
        public void SetBool(string name, bool value) { Set(StringToHash(name), value ? 1f : 0f); if (value && CarriedEvents(name) != null) StartBlankClip(name); }
        public bool GetBool(string name) { return Get(StringToHash(name)) != 0f; }
        // So does an integer the table names, set to other than its default 0 (a transition on that integer).
        public void SetInteger(string name, int value) { Set(StringToHash(name), value); if (value != 0 && CarriedEvents(name) != null) StartBlankClip(name); }
        public int GetInteger(string name) { return (int)Get(StringToHash(name)); }
        public void SetFloat(string name, float value) { Set(StringToHash(name), value); }
        public float GetFloat(string name) { return Get(StringToHash(name)); }

        public void Play(string stateName) { Play(stateName, -1, 0f); }
        public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }
        public void Play(string stateName, int layer, float normalizedTime)
        {
            _state = stateName ?? "";
            _stateTime = float.IsInfinity(normalizedTime) || float.IsNaN(normalizedTime) ? 0f : normalizedTime * StateLength;
            StartBlankClip(_state);
        }

        // The clip a trigger or Play starts is blank art: it lasts StateLength and its only events are the
        // host's end events, received by the scripts on the Animator's object and, where a blank scene
        // has put them on separate objects, beside it.
        // The host's table for the scene gives the events that a clip (named by its trigger or state) carries.
        bool _clipRunning;
        float _clipTime;
        string _clip;
        void StartBlankClip(string clip) { _clipRunning = true; _clipTime = 0f; _clip = clip; }
        void EndBlankClip()
        {
            _clipRunning = false;
            var parent = transform.parent;
            var receivers = new List<GameObject> { gameObject };
            if (parent != null) for (int i = 0; i < parent.childCount; i++) if (parent.GetChild(i) != transform) receivers.Add(parent.GetChild(i).gameObject);
            // A blank scene puts the animator of a script's field on a child; in the scene it sits on the script's own object.
            if (parent != null) receivers.Add(parent.gameObject);
            var events = new List<string>(EngineHost.blankClipEndEvents);
            events.AddRange(CarriedEvents(_clip) ?? new string[0]);
            foreach (var name in events)
                foreach (var go in receivers) if (go != null && go.activeInHierarchy) go.SendMessage(name, null, SendMessageOptions.DontRequireReceiver);
            Step(_clip);
        }
        // The scene's animation switches on the next of what the host's table lists for the clip that still is off.
        void Step(string clip)
        {
            if (!EngineHost.sceneSteps.TryGetValue(gameObject.scene.name ?? "", out var clips) || !clips.TryGetValue(clip ?? "", out var steps)) return;
            foreach (var step in steps)
            {
                var parts = step.Split('.');
                var holder = Runtime.AllObjects(true).SelectMany(g => g._components).FirstOrDefault(c => c != null && !c._destroyed && c.GetType().Name == parts[0]);
                if (holder == null) continue;
                if (parts.Length == 1)
                {
                    if (holder is Behaviour b && !b.enabled) { b.enabled = true; return; }
                    continue;
                }
                var f = holder.GetType().GetField(parts[1], System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
                var o = f?.GetValue(holder);
                var go = o as GameObject ?? (o as Component)?.gameObject;
                if (go != null && !go.activeSelf) { go.SetActive(true); return; }
            }
        }
        string[] CarriedEvents(string clip)
        {
            return EngineHost.sceneClipEvents.TryGetValue(gameObject.scene.name ?? "", out var clips) && clips.TryGetValue(clip ?? "", out var carried) ? carried : null;
        }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { _nameHash = StringToHash(_state), _normalizedTime = _stateTime / StateLength, _speed = speed };
        }

        // Back to the default state, with the parameters at their defaults.
        public void Rebind() { _params.Clear(); _state = ""; _stateTime = 0f; _clipRunning = false; }
        public void Update(float deltaTime)
        {
            _stateTime += deltaTime * speed;
            if (_clipRunning && (_clipTime += deltaTime * speed) >= StateLength) EndBlankClip();
        }

        void Update() { Update(Time.deltaTime); }
        // Its object switched on, it plays its default state, where the host's table names that clip by the object's name.
        void OnEnable() { if (CarriedEvents(gameObject.name) != null) StartBlankClip(gameObject.name); }
        // Like Unity, disabling forgets the state and parameters unless told to keep them.
        void OnDisable() { if (!keepAnimatorControllerStateOnDisable) Rebind(); }
    }
}
