// Stand-in for UnityEngine's Texture, Texture2D, RenderTexture and Sprite: sizes, settings and pixels are kept; LoadImage reads a
// PNG or JPEG's size from its header; nothing is drawn.
using System;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14,
        RHalf = 15, RGHalf = 16, RGBAHalf = 17, RFloat = 18, RGFloat = 19, RGBAFloat = 20, PVRTC_RGB2 = 30, PVRTC_RGBA2 = 31,
        PVRTC_RGB4 = 32, PVRTC_RGBA4 = 33, ETC_RGB4 = 34, ETC2_RGB = 45, ETC2_RGBA8 = 47, ASTC_4x4 = 48, ASTC_6x6 = 50, ASTC_8x8 = 51, R8 = 63
    }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum SpriteMeshType { FullRect = 0, Tight = 1 }

    public class Texture : Object
    {
        // A scene's or prefab's Texture field holds a Texture2D.
#pragma warning disable CA2255
        [ModuleInitializer]
        internal static void MapPlaceholder() { Placeholders.MapAbstract(typeof(Texture), typeof(Texture2D)); }
#pragma warning restore CA2255

        // A blank texture (a placeholder or a Resources answer) is 4x4, like Unity's built-in blank textures.
        internal int _width = 4, _height = 4;

        protected Texture() { }

        public virtual int width { get { return _width; } set { throw new Exception("Setting the width of a Texture is not supported."); } }
        public virtual int height { get { return _height; } set { throw new Exception("Setting the height of a Texture is not supported."); } }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
        public int anisoLevel { get; set; } = 1;
    }

    public sealed class Texture2D : Texture
    {
        Color[] _pixels;   // made on the first pixel access

        Texture2D() { }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            if (width < 0 || height < 0) throw new ArgumentException("Texture dimensions must not be negative.");
            _width = width; _height = height; format = textureFormat;
        }

        public TextureFormat format { get; private set; } = TextureFormat.RGBA32;

        // Reads the PNG or JPEG header for the image's size; the pixels are not decoded.
        public bool LoadImage(byte[] data) { return LoadImage(data, false); }
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            _pixels = null;
            if (!ImageHeader.TryReadSize(data, out int w, out int h))
            {
                // Like Unity: a failed decode leaves an 8x8 texture.
                _width = _height = 8;
                return false;
            }
            _width = w; _height = h;
            format = TextureFormat.RGBA32;
            return true;
        }

        Color[] Pixels()
        {
            if (_pixels == null || _pixels.Length != _width * _height) _pixels = new Color[_width * _height];
            return _pixels;
        }
        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < _width && y < _height) Pixels()[y * _width + x] = color;
        }
        public Color GetPixel(int x, int y)
        {
            if (_width == 0 || _height == 0) return default(Color);
            x = Math.Max(0, Math.Min(x, _width - 1)); y = Math.Max(0, Math.Min(y, _height - 1));
            return Pixels()[y * _width + x];
        }
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public bool Resize(int width, int height) { _width = width; _height = height; _pixels = null; return true; }
    }

    public sealed class RenderTexture : Texture
    {
        RenderTexture() { }
        public RenderTexture(int width, int height, int depth) { _width = width; _height = height; this.depth = depth; }
        public override int width { get { return _width; } set { _width = value; } }
        public override int height { get { return _height; } set { _height = value; } }
        public int depth { get; set; }
        // Nothing is held on a GPU here, so there is nothing to release.
        public void Release() { }
    }

    public sealed class Sprite : Object
    {
        Texture2D _texture;
        Rect _rect;
        Vector2 _pivot;   // in pixels from the rect's bottom-left corner, like Unity's Sprite.pivot
        float _pixelsPerUnit = 100f;

        Sprite() { }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f, 0u, SpriteMeshType.Tight); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) { return Create(texture, rect, pivot, pixelsPerUnit, 0u, SpriteMeshType.Tight); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType)
        {
            if (texture == null) return null;
            if (rect.xMin < 0 || rect.yMin < 0 || rect.xMax > texture.width || rect.yMax > texture.height)
            {
                Debug.LogError("Could not create sprite (" + rect.x + ", " + rect.y + ", " + rect.width + ", " + rect.height + ") from a " + texture.width + "x" + texture.height + " texture.");
                return null;
            }
            return new Sprite
            {
                name = "",
                _texture = texture, _rect = rect, _pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                _pixelsPerUnit = pixelsPerUnit > 0f ? pixelsPerUnit : 100f
            };
        }

        public Texture2D texture { get { return _texture; } }
        public Rect rect { get { return _rect; } }
        public Rect textureRect { get { return _rect; } }
        public Vector2 pivot { get { return _pivot; } }
        public float pixelsPerUnit { get { return _pixelsPerUnit; } }
        // Left, bottom, right, top of the 9-slice border in pixels; sprites made here have none.
        public Vector4 border { get { return Vector4.zero; } }
        public Bounds bounds
        {
            get
            {
                var size = new Vector3(_rect.width / _pixelsPerUnit, _rect.height / _pixelsPerUnit, 0f);
                var center = new Vector3((_rect.width / 2f - _pivot.x) / _pixelsPerUnit, (_rect.height / 2f - _pivot.y) / _pixelsPerUnit, 0f);
                return new Bounds(center, size);
            }
        }
    }

    // The size from the header of a PNG or a JPEG (baseline or progressive).
    static class ImageHeader
    {
        public static bool TryReadSize(byte[] d, out int width, out int height)
        {
            width = height = 0;
            if (d == null) return false;
            if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G' && d[12] == 'I' && d[13] == 'H' && d[14] == 'D' && d[15] == 'R')
            {
                width = d[16] << 24 | d[17] << 16 | d[18] << 8 | d[19];
                height = d[20] << 24 | d[21] << 16 | d[22] << 8 | d[23];
                return width > 0 && height > 0;
            }
            if (d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < d.Length)
                {
                    if (d[i] != 0xFF) return false;
                    byte marker = d[i + 1];
                    if (marker == 0xFF) { i++; continue; }
                    if (marker == 0xD8 || marker == 0x01 || marker >= 0xD0 && marker <= 0xD7) { i += 2; continue; }
                    int len = d[i + 2] << 8 | d[i + 3];
                    // SOF0..SOF15 hold the size, except DHT (C4), JPG (C8) and DAC (CC).
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        height = d[i + 5] << 8 | d[i + 6];
                        width = d[i + 7] << 8 | d[i + 8];
                        return width > 0 && height > 0;
                    }
                    if (marker == 0xD9 || marker == 0xDA) return false;
                    i += 2 + len;
                }
            }
            return false;
        }
    }
}
