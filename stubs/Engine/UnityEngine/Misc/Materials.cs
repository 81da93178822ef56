// Stand-in for UnityEngine's Material and Shader: a material keeps its shader, properties and keywords; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, int> _ids = new Dictionary<string, int>();
        static readonly Dictionary<string, Shader> _found = new Dictionary<string, Shader>();

        Shader() { }

        public static Shader Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            // Any non-empty name gives a shader, unlike Unity, which returns null when no shader
            // has that name.
            if (!_found.TryGetValue(name, out var s) || s == null) _found[name] = s = new Shader { name = name };
            return s;
        }
        // A stable id for each property name, for as long as the program runs.
        public static int PropertyToID(string name)
        {
            lock (_ids)
            {
                if (!_ids.TryGetValue(name ?? "", out int id)) _ids[name ?? ""] = id = _ids.Count + 1;
                return id;
            }
        }
    }

    public class Material : Object
    {
        static readonly int ColorId = Shader.PropertyToID("_Color"), MainTexId = Shader.PropertyToID("_MainTex");
        // Lists rather than dictionaries, so that Instantiate's field copy gives the copy its own.
        List<KeyValuePair<int, object>> _props = new List<KeyValuePair<int, object>>();
        List<string> _keywords = new List<string>();
        Shader _shader;
        int _renderQueue = 2000;

        // A blank material (a placeholder) is one of the default shader, with its color and main texture.
        Material() : this(Shader.Find("Standard")) { }
        public Material(Shader shader)
        {
            _shader = shader;
            Set(ColorId, Color.white);
            Set(MainTexId, null);
        }
        public Material(Material source)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));
            name = source.name;
            _shader = source._shader;
            _props = new List<KeyValuePair<int, object>>(source._props);
            _keywords = new List<string>(source._keywords);
            _renderQueue = source._renderQueue;
        }

        public Shader shader { get { return _shader; } set { _shader = value; } }
        public int renderQueue { get { return _renderQueue; } set { _renderQueue = value; } }
        public Color color { get { return GetColor(ColorId); } set { SetColor(ColorId, value); } }
        public Texture mainTexture { get { return GetTexture(MainTexId); } set { SetTexture(MainTexId, value); } }

        void Set(int id, object value)
        {
            int i = _props.FindIndex(p => p.Key == id);
            if (i >= 0) _props[i] = new KeyValuePair<int, object>(id, value); else _props.Add(new KeyValuePair<int, object>(id, value));
        }
        object Get(int id) { int i = _props.FindIndex(p => p.Key == id); return i >= 0 ? _props[i].Value : null; }

        public bool HasProperty(string name) { return HasProperty(Shader.PropertyToID(name)); }
        /// <summary>
        /// True only for properties set on this material; Unity's answers from the material's
        /// shader instead.
        /// </summary>
        public bool HasProperty(int nameID) { return _props.FindIndex(p => p.Key == nameID) >= 0; }
        public void SetFloat(string name, float value) { Set(Shader.PropertyToID(name), value); }
        public void SetFloat(int nameID, float value) { Set(nameID, value); }
        public float GetFloat(string name) { return GetFloat(Shader.PropertyToID(name)); }
        public float GetFloat(int nameID) { return Get(nameID) is float f ? f : 0f; }
        public void SetColor(string name, Color value) { Set(Shader.PropertyToID(name), value); }
        public void SetColor(int nameID, Color value) { Set(nameID, value); }
        public Color GetColor(string name) { return GetColor(Shader.PropertyToID(name)); }
        public Color GetColor(int nameID) { var v = Get(nameID); return v is Color c ? c : v is Vector4 w ? (Color)w : default(Color); }
        public void SetVector(string name, Vector4 value) { Set(Shader.PropertyToID(name), value); }
        public void SetVector(int nameID, Vector4 value) { Set(nameID, value); }
        public Vector4 GetVector(string name) { return GetVector(Shader.PropertyToID(name)); }
        public Vector4 GetVector(int nameID) { var v = Get(nameID); return v is Vector4 w ? w : v is Color c ? (Vector4)c : default(Vector4); }
        public void SetTexture(string name, Texture value) { Set(Shader.PropertyToID(name), value); }
        public void SetTexture(int nameID, Texture value) { Set(nameID, value); }
        public Texture GetTexture(string name) { return GetTexture(Shader.PropertyToID(name)); }
        public Texture GetTexture(int nameID) { return Get(nameID) as Texture; }
        // A texture's scale and offset are kept as its "_ST" vector (scale x, y, offset x, y), as Unity's shaders see them.
        Vector4 ST(string name) { var v = Get(Shader.PropertyToID(name + "_ST")); return v is Vector4 st ? st : new Vector4(1f, 1f, 0f, 0f); }
        public void SetTextureScale(string name, Vector2 value) { var st = ST(name); SetVector(name + "_ST", new Vector4(value.x, value.y, st.z, st.w)); }
        public Vector2 GetTextureScale(string name) { var st = ST(name); return new Vector2(st.x, st.y); }
        public void SetTextureOffset(string name, Vector2 value) { var st = ST(name); SetVector(name + "_ST", new Vector4(st.x, st.y, value.x, value.y)); }
        public Vector2 GetTextureOffset(string name) { var st = ST(name); return new Vector2(st.z, st.w); }

        public void EnableKeyword(string keyword) { if (!_keywords.Contains(keyword)) _keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { _keywords.Remove(keyword); }
        public bool IsKeywordEnabled(string keyword) { return _keywords.Contains(keyword); }
    }
}
