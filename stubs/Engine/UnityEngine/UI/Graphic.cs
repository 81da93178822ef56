// Stand-in for UnityEngine.UI's Graphic, MaskableGraphic, Image, RawImage and Text: state kept, meshes built on request, nothing drawn.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        static Material s_DefaultUI;
        public static Material defaultGraphicMaterial
        {
            get { return s_DefaultUI != null ? s_DefaultUI : s_DefaultUI = new Material(Shader.Find("UI/Default")) { name = "Default UI Material" }; }
        }

        protected Material m_Material;
        Color m_Color = Color.white;
        bool m_RaycastTarget = true;
        CanvasRenderer m_CanvasRenderer;

        public virtual Color color { get { return m_Color; } set { if (m_Color == value) return; m_Color = value; SetVerticesDirty(); } }
        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
        public virtual Material defaultMaterial { get { return defaultGraphicMaterial; } }
        public virtual Material material { get { return m_Material != null ? m_Material : defaultMaterial; } set { if (m_Material == value) return; m_Material = value; SetMaterialDirty(); } }
        public virtual Material materialForRendering { get { return material; } }
        /// <summary>
        /// Null in this stub, unlike Unity, whose Graphic gives a white texture.
        /// </summary>
        public virtual Texture mainTexture { get { return null; } }
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
        public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }
        public CanvasRenderer canvasRenderer
        {
            get
            {
                if (m_CanvasRenderer == null) m_CanvasRenderer = GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>();
                return m_CanvasRenderer;
            }
        }

        // Layout and drawing do nothing here: dirty marks are accepted and dropped.
        public virtual void SetAllDirty() { SetLayoutDirty(); SetVerticesDirty(); SetMaterialDirty(); }
        public virtual void SetLayoutDirty() { }
        public virtual void SetVerticesDirty() { }
        public virtual void SetMaterialDirty() { }
        public virtual void SetNativeSize() { }
        public Rect GetPixelAdjustedRect() { return rectTransform.rect; }

        // Builds the mesh Unity would draw (OnPopulateMesh, then every IMeshModifier on the object) and drops it.
        // Nothing calls it on its own: drawing is not done here.
        public virtual void Rebuild(CanvasUpdate update) { if (update == CanvasUpdate.PreRender) UpdateGeometry(); }
        protected virtual void UpdateGeometry()
        {
            using (var vh = new VertexHelper())
            {
                OnPopulateMesh(vh);
                foreach (var m in GetComponents<IMeshModifier>()) m.ModifyMesh(vh);
            }
        }
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            var r = GetPixelAdjustedRect();
            Color32 c = color;
            vh.Clear();
            vh.AddVert(new Vector3(r.xMin, r.yMin), c, new Vector2(0f, 0f));
            vh.AddVert(new Vector3(r.xMin, r.yMax), c, new Vector2(0f, 1f));
            vh.AddVert(new Vector3(r.xMax, r.yMax), c, new Vector2(1f, 1f));
            vh.AddVert(new Vector3(r.xMax, r.yMin), c, new Vector2(1f, 0f));
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }

        // Unity's cross-fades tint the CanvasRenderer, not the color property; they run over simulated time.
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            CrossFadeColor(targetColor, duration, ignoreTimeScale, useAlpha, true);
        }
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB)
        {
            if (!useRGB && !useAlpha) return;
            var from = canvasRenderer.GetColor();
            if (!useRGB) targetColor = new Color(from.r, from.g, from.b, targetColor.a);
            if (!useAlpha) targetColor.a = from.a;
            ColorFade.Start(this, from, targetColor, duration, ignoreTimeScale);
        }
        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            CrossFadeColor(new Color(1f, 1f, 1f, alpha), duration, ignoreTimeScale, true, false);
        }

        static class ColorFade
        {
            sealed class Fade { public Graphic target; public Color from, to; public float start, duration; public bool unscaled; }
            static readonly List<Fade> s_Fades = new List<Fade>();
            static bool s_Hooked;

            public static void Start(Graphic g, Color from, Color to, float duration, bool unscaled)
            {
                s_Fades.RemoveAll(f => f.target == (object)g);
                if (duration <= 0f || from == to) { g.canvasRenderer.SetColor(to); return; }
                if (!s_Hooked) { s_Hooked = true; Runtime.onUpdate += Step; }
                s_Fades.Add(new Fade { target = g, from = from, to = to, duration = duration, unscaled = unscaled, start = unscaled ? Time.unscaledTime : Time.time });
            }
            static void Step()
            {
                foreach (var f in s_Fades.ToArray())
                {
                    if (f.target == null) { s_Fades.Remove(f); continue; }
                    float t = Mathf.Clamp01(((f.unscaled ? Time.unscaledTime : Time.time) - f.start) / f.duration);
                    f.target.canvasRenderer.SetColor(Color.Lerp(f.from, f.to, t));
                    if (t >= 1f) s_Fades.Remove(f);
                }
            }
        }
    }

    public enum CanvasUpdate { Prelayout = 0, Layout = 1, PostLayout = 2, PreRender = 3, LatePreRender = 4, MaxUpdateValue = 5 }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic, ILayoutElement
    {
        /// <summary>
        /// Type and fill settings are only stored: the mesh stays the one plain quad from Graphic,
        /// unlike Unity's Image, which slices, tiles or fills it.
        /// </summary>
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
        public enum OriginHorizontal { Left, Right }
        public enum OriginVertical { Bottom, Top }
        public enum Origin90 { BottomLeft, TopLeft, TopRight, BottomRight }
        public enum Origin180 { Bottom, Left, Top, Right }
        public enum Origin360 { Bottom, Right, Top, Left }

        Sprite m_Sprite, m_OverrideSprite;
        float m_FillAmount = 1f;

        public Sprite sprite { get { return m_Sprite; } set { if (m_Sprite == value) return; m_Sprite = value; SetAllDirty(); } }
        public Sprite overrideSprite { get { return m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; } set { m_OverrideSprite = value; SetAllDirty(); } }
        public Type type { get; set; }
        public FillMethod fillMethod { get; set; } = FillMethod.Radial360;
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); SetVerticesDirty(); } }
        public bool fillClockwise { get; set; } = true;
        public int fillOrigin { get; set; }
        public float pixelsPerUnit
        {
            get
            {
                var c = canvas;
                return (overrideSprite != null ? overrideSprite.pixelsPerUnit : 100f) / (c != null ? c.referencePixelsPerUnit : 100f);
            }
        }
        public override Texture mainTexture { get { return overrideSprite != null ? overrideSprite.texture : null; } }

        public override void SetNativeSize()
        {
            var s = overrideSprite;
            if (s == null) return;
            rectTransform.anchorMax = rectTransform.anchorMin;
            rectTransform.sizeDelta = new Vector2(s.rect.width, s.rect.height) / pixelsPerUnit;
        }

        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
        public virtual float minWidth { get { return 0f; } }
        public virtual float preferredWidth { get { return overrideSprite != null ? overrideSprite.rect.width / pixelsPerUnit : 0f; } }
        public virtual float flexibleWidth { get { return -1f; } }
        public virtual float minHeight { get { return 0f; } }
        public virtual float preferredHeight { get { return overrideSprite != null ? overrideSprite.rect.height / pixelsPerUnit : 0f; } }
        public virtual float flexibleHeight { get { return -1f; } }
        public virtual int layoutPriority { get { return 0; } }
    }

    public class RawImage : MaskableGraphic
    {
        Texture m_Texture;
        Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);
        public Texture texture { get { return m_Texture; } set { if (m_Texture == value) return; m_Texture = value; SetAllDirty(); } }
        public Rect uvRect { get { return m_UVRect; } set { m_UVRect = value; SetVerticesDirty(); } }
        public override Texture mainTexture { get { return m_Texture; } }

        public override void SetNativeSize()
        {
            if (m_Texture == null) return;
            rectTransform.anchorMax = rectTransform.anchorMin;
            rectTransform.sizeDelta = new Vector2(m_Texture.width * m_UVRect.width, m_Texture.height * m_UVRect.height);
        }
    }

    /// <summary>
    /// The mesh is the single quad over the rect, not one quad per glyph as in Unity.
    /// </summary>
    public class Text : MaskableGraphic, ILayoutElement
    {
        [SerializeField] protected string m_Text = string.Empty;
        Font m_Font;
        int m_FontSize = 14;

        public virtual string text
        {
            get { return m_Text; }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    if (string.IsNullOrEmpty(m_Text)) return;
                    m_Text = "";
                    SetVerticesDirty();
                }
                else if (m_Text != value)
                {
                    m_Text = value;
                    SetVerticesDirty();
                    SetLayoutDirty();
                }
            }
        }
        public Font font { get { return m_Font; } set { if (m_Font == value) return; m_Font = value; SetAllDirty(); } }
        public int fontSize { get { return m_FontSize; } set { if (m_FontSize == value) return; m_FontSize = value; SetAllDirty(); } }
        public FontStyle fontStyle { get; set; }
        public float lineSpacing { get; set; } = 1f;
        public TextAnchor alignment { get; set; }
        public bool supportRichText { get; set; } = true;
        public bool resizeTextForBestFit { get; set; }
        public int resizeTextMinSize { get; set; } = 10;
        public int resizeTextMaxSize { get; set; } = 40;
        public HorizontalWrapMode horizontalOverflow { get; set; }
        public VerticalWrapMode verticalOverflow { get; set; }

        // No glyphs here: a character is estimated as fontSize wide (half that for ASCII), a line as fontSize * lineSpacing high.
        string Visible() { return supportRichText ? System.Text.RegularExpressions.Regex.Replace(m_Text ?? "", "<[^<>]+>", "") : m_Text ?? ""; }
        float LineWidth(string line)
        {
            float w = 0f;
            foreach (char ch in line) w += ch < 0x80 ? m_FontSize * 0.5f : m_FontSize;
            return w;
        }
        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
        public virtual float minWidth { get { return 0f; } }
        public virtual float preferredWidth
        {
            get
            {
                float w = 0f;
                foreach (var line in Visible().Split('\n')) w = Mathf.Max(w, LineWidth(line));
                return w;
            }
        }
        public virtual float flexibleWidth { get { return -1f; } }
        public virtual float minHeight { get { return 0f; } }
        public virtual float preferredHeight
        {
            get
            {
                float width = rectTransform.rect.width;
                int lines = 0;
                foreach (var line in Visible().Split('\n'))
                    lines += horizontalOverflow == HorizontalWrapMode.Wrap && width > 0f ? Math.Max(1, Mathf.CeilToInt(LineWidth(line) / width)) : 1;
                return lines * m_FontSize * lineSpacing;
            }
        }
        public virtual float flexibleHeight { get { return -1f; } }
        public virtual int layoutPriority { get { return 0; } }
    }
}
