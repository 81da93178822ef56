// Stand-in for UnityEngine's renderers (Renderer, SpriteRenderer, MeshRenderer, TextMesh), Camera, RenderSettings and ParticleSystem:
// settings are kept and nothing is drawn; a camera maps screen and world points as a plain orthographic camera would.
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] _sharedMaterials = new Material[0];
        bool _instanced;

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";

        public Material sharedMaterial
        {
            get { return _sharedMaterials.Length > 0 ? _sharedMaterials[0] : null; }
            set { if (_sharedMaterials.Length == 0) _sharedMaterials = new Material[1]; _sharedMaterials[0] = value; _instanced = false; }
        }
        public Material[] sharedMaterials { get { return (Material[])_sharedMaterials.Clone(); } set { _sharedMaterials = (Material[])(value ?? new Material[0]).Clone(); _instanced = false; } }
        // Like Unity, the first read of material(s) gives this renderer its own copies of the shared materials.
        public Material material { get { Instance(); return sharedMaterial; } set { sharedMaterial = value; _instanced = true; } }
        public Material[] materials { get { Instance(); return sharedMaterials; } set { sharedMaterials = value; _instanced = true; } }
        void Instance()
        {
            if (_instanced) return;
            if (_sharedMaterials.Length == 0) _sharedMaterials = new[] { new Material(Shader.Find("Standard")) };
            for (int i = 0; i < _sharedMaterials.Length; i++)
                if (_sharedMaterials[i] != null) _sharedMaterials[i] = new Material(_sharedMaterials[i]) { name = _sharedMaterials[i].name + " (Instance)" };
            _instanced = true;
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
        public Vector2 size { get; set; } = Vector2.one;
    }

    public sealed class MeshRenderer : Renderer { }

    public sealed class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
        public int fontSize { get; set; }
    }

    public sealed class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);

        // The enabled camera tagged MainCamera, else the first enabled one.
        public static Camera main
        {
            get
            {
                var all = FindObjectsOfType<Camera>().Where(c => c.isActiveAndEnabled).ToList();
                return all.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? all.FirstOrDefault();
            }
        }
        // Set only while a camera renders, which never happens here.
        public static Camera current { get { return null; } }

        // The view is the whole screen, 2 * orthographicSize world units high, centred on the camera's position.
        static float W { get { return Screen.width; } }
        static float H { get { return Screen.height; } }
        float Unit { get { return 2f * orthographicSize / H; } }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var p = transform.position;
            return new Vector3(p.x + (position.x - W / 2f) * Unit, p.y + (position.y - H / 2f) * Unit, p.z + position.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var p = transform.position;
            float u = Unit;
            if (u == 0f) return new Vector3(W / 2f, H / 2f, position.z - p.z);
            return new Vector3(W / 2f + (position.x - p.x) / u, H / 2f + (position.y - p.y) / u, position.z - p.z);
        }
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var s = WorldToScreenPoint(position);
            return new Vector3(s.x / W, s.y / H, s.z);
        }
    }

    public static class RenderSettings
    {
        public static bool fog { get; set; }
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; } = 300f;
    }

    // Particles are not simulated: the system keeps whether it plays and whether it emits.
    public sealed class ParticleSystem : Component
    {
        bool _playing, _emissionEnabled = true;

        public struct EmissionModule
        {
            readonly ParticleSystem _ps;
            internal EmissionModule(ParticleSystem ps) { _ps = ps; }
            public bool enabled { get { return _ps._emissionEnabled; } set { _ps._emissionEnabled = value; } }
        }

        public EmissionModule emission { get { return new EmissionModule(this); } }
        public bool isPlaying { get { return _playing && gameObject.activeInHierarchy; } }
        public bool isStopped { get { return !isPlaying; } }

        public void Play() { Play(true); }
        public void Play(bool withChildren)
        {
            _playing = true;
            if (withChildren) foreach (var c in Children()) c._playing = true;
        }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren)
        {
            _playing = false;
            if (withChildren) foreach (var c in Children()) c._playing = false;
        }
        public void Clear() { }

        ParticleSystem[] Children() { return GetComponentsInChildren<ParticleSystem>(true).Where(p => p != this).ToArray(); }

        // A plain Component gets no OnEnable here: the system plays from Awake (play-on-awake) while its object is active.
        void Awake() { _playing = true; }
    }
}
