// Stand-in for the Live2D Cubism 2 SDK for Unity (namespace live2d): a model keeps its parameters and parts opacities and updates;
// motions (.mtn) play over simulated time; nothing is drawn. The moc file is kept as bytes and not read, so the canvas size is 0
// and the model lists no parts.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

namespace live2d
{
    public static class Live2D
    {
        public static bool initialized { get; private set; }

        public static void init() { initialized = true; }

        public static void dispose() { initialized = false; }
    }

    public class PartsDataID
    {
        readonly string _id;

        public PartsDataID(string id) { _id = id; }

        public override string ToString() { return _id; }
    }

    public class PartsData
    {
        readonly PartsDataID _id;

        public PartsData(string id) { _id = new PartsDataID(id); }

        public PartsDataID getPartsDataID() { return _id; }
    }

    public class ModelImpl
    {
        internal readonly List<PartsData> parts = new List<PartsData>();
        internal float canvasWidth;
        internal float canvasHeight;

        public List<PartsData> getPartsDataList() { return parts; }
    }

    public abstract class ALive2DModel
    {
        readonly Dictionary<string, float> _params = new Dictionary<string, float>();
        Dictionary<string, float> _saved = new Dictionary<string, float>();
        readonly Dictionary<string, float> _partsOpacity = new Dictionary<string, float>();
        protected readonly ModelImpl modelImpl = new ModelImpl();

        public ModelImpl getModelImpl() { return modelImpl; }

        public float getCanvasWidth() { return modelImpl.canvasWidth; }

        public float getCanvasHeight() { return modelImpl.canvasHeight; }

        public float getParamFloat(string id)
        {
            float v;
            return _params.TryGetValue(id, out v) ? v : 0f;
        }

        public void setParamFloat(string id, float value) { _params[id] = value; }

        public void setParamFloat(string id, float value, float weight)
        {
            _params[id] = getParamFloat(id) * (1f - weight) + value * weight;
        }

        public void addToParamFloat(string id, float value) { _params[id] = getParamFloat(id) + value; }

        public void multParamFloat(string id, float value) { _params[id] = getParamFloat(id) * value; }

        public void saveParam() { _saved = new Dictionary<string, float>(_params); }

        public void loadParam()
        {
            _params.Clear();
            foreach (var kv in _saved) _params[kv.Key] = kv.Value;
        }

        public void setPartsOpacity(string id, float opacity) { _partsOpacity[id] = opacity; }

        public float getPartsOpacity(string id)
        {
            float v;
            return _partsOpacity.TryGetValue(id, out v) ? v : 1f;
        }

        // Would recompute the mesh from the parameters; there is no mesh here.
        public void update() { }

        // Draws nothing.
        public void draw() { }
    }

    public class Live2DModelUnity : ALive2DModel
    {
        readonly byte[] _moc;
        readonly Dictionary<int, Texture2D> _textures = new Dictionary<int, Texture2D>();
        Live2DModelUnity(byte[] moc) { _moc = moc; }

        public static Live2DModelUnity loadModel(byte[] moc)
        {
            if (moc == null) throw new ArgumentNullException(nameof(moc));
            return new Live2DModelUnity(moc);
        }

        public int renderMode { get; private set; }
        public int layer { get; private set; }
        public Matrix4x4 matrix { get; private set; }

        public void setTexture(int no, Texture2D texture) { _textures[no] = texture; }

        public void setRenderMode(int mode) { renderMode = mode; }

        public void setLayer(int layer) { this.layer = layer; }

        public void setMatrix(Matrix4x4 m) { matrix = m; }

        public void releaseModel()
        {
            _textures.Clear();
        }
    }

    public abstract class AMotion
    {
        // Fade times in milliseconds.
        protected int fadeInMsec = 1000;
        protected int fadeOutMsec = 1000;

        public void setFadeIn(int msec) { fadeInMsec = msec; }

        public void setFadeOut(int msec) { fadeOutMsec = msec; }

        public int getFadeIn() { return fadeInMsec; }

        public int getFadeOut() { return fadeOutMsec; }

        // Length of one play in milliseconds, or -1 when the motion has no end.
        public abstract int getDurationMSec();

        // Applies the motion at timeMsec after its start, with weight 0..1 from the fades.
        internal abstract void apply(ALive2DModel model, float timeMsec, float weight);
    }

    public class Live2DMotion : AMotion
    {
        readonly Dictionary<string, float[]> _curves = new Dictionary<string, float[]>();
        float _fps = 30f;
        int _frames;
        bool _loop;

        // Reads the text .mtn format: "$fps=30", "$fadein=ms", "$fadeout=ms" and "PARAM_ID=v0,v1,..." lines.
        public static Live2DMotion loadMotion(byte[] bytes)
        {
            var motion = new Live2DMotion();
            var text = Encoding.UTF8.GetString(bytes ?? new byte[0]);
            foreach (var raw in text.Split('\n'))
            {
                var line = raw.Trim();
                if (line.Length == 0 || line[0] == '#') continue;
                int eq = line.IndexOf('=');
                if (eq <= 0) continue;
                string key = line.Substring(0, eq).Trim();
                string value = line.Substring(eq + 1).Trim();
                if (key[0] == '$')
                {
                    float f;
                    if (!float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out f)) continue;
                    if (key == "$fps") motion._fps = f > 0 ? f : 30f;
                    else if (key == "$fadein") motion.fadeInMsec = (int)f;
                    else if (key == "$fadeout") motion.fadeOutMsec = (int)f;
                    continue;
                }
                var values = value.Split(',')
                    .Select(s => { float f; return float.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : 0f; })
                    .ToArray();
                if (values.Length == 0) continue;
                motion._curves[key] = values;
                motion._frames = Math.Max(motion._frames, values.Length);
            }
            return motion;
        }

        public void setLoop(bool loop) { _loop = loop; }

        public bool isLoop() { return _loop; }

        public override int getDurationMSec()
        {
            return _loop ? -1 : (int)(_frames * 1000f / _fps);
        }

        internal override void apply(ALive2DModel model, float timeMsec, float weight)
        {
            if (_frames == 0) return;
            int frame = (int)(timeMsec * _fps / 1000f);
            frame = _loop ? frame % _frames : Math.Min(frame, _frames - 1);
            foreach (var kv in _curves)
            {
                var curve = kv.Value;
                model.setParamFloat(kv.Key, curve[Math.Min(frame, curve.Length - 1)], weight);
            }
        }
    }

    public class MotionQueueManager
    {
        class Entry
        {
            public int id;
            public AMotion motion;
            public float startTime;
            public float endTime = -1f;  // seconds; -1 while the motion runs on
        }

        static int _nextId;
        readonly List<Entry> _entries = new List<Entry>();

        // Starts a motion; motions already playing fade out. Returns the motion's queue id.
        public int startMotion(AMotion motion, bool autoDelete)
        {
            if (motion == null) return -1;
            float now = Time.time;
            foreach (var e in _entries)
            {
                float fadeOutEnd = now + e.motion.getFadeOut() / 1000f;
                if (e.endTime < 0f || fadeOutEnd < e.endTime) e.endTime = fadeOutEnd;
            }
            var entry = new Entry { id = ++_nextId, motion = motion, startTime = now };
            int duration = motion.getDurationMSec();
            if (duration >= 0) entry.endTime = now + duration / 1000f;
            _entries.Add(entry);
            return entry.id;
        }

        public bool isFinished()
        {
            RemoveEnded(Time.time);
            return _entries.Count == 0;
        }

        public bool isFinished(int motionQueueEntNo)
        {
            RemoveEnded(Time.time);
            return !_entries.Any(e => e.id == motionQueueEntNo);
        }

        public void stopAllMotions() { _entries.Clear(); }

        // Applies the playing motions to the model; returns whether any was applied.
        public bool updateParam(ALive2DModel model)
        {
            float now = Time.time;
            RemoveEnded(now);
            foreach (var e in _entries.ToList())
            {
                float t = (now - e.startTime) * 1000f;
                float weight = 1f;
                if (e.motion.getFadeIn() > 0) weight = Mathf.Min(weight, t / e.motion.getFadeIn());
                if (e.endTime >= 0f && e.motion.getFadeOut() > 0)
                {
                    weight = Mathf.Min(weight, (e.endTime - now) * 1000f / e.motion.getFadeOut());
                }
                e.motion.apply(model, t, Mathf.Clamp01(weight));
            }
            return _entries.Count > 0;
        }

        void RemoveEnded(float now)
        {
            _entries.RemoveAll(e => e.endTime >= 0f && now >= e.endTime);
        }
    }
}
