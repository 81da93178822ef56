// Stand-in for UnityEngine's Canvas, CanvasGroup and CanvasRenderer: settings kept, nothing drawn.

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public int sortingOrder { get; set; }
        public bool overrideSorting { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public Camera worldCamera { get; set; }
        public float referencePixelsPerUnit { get; set; } = 100f;
    }

    public sealed class CanvasGroup : Behaviour
    {
        float m_Alpha = 1f;
        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }

        // Whether the groups on go and its parents let input through (Unity's rule for Selectable.IsInteractable
        // and for raycasts): a disabled-interaction group stops it, ignoreParentGroups ends the walk.
        internal static bool Allows(GameObject go, bool forRaycast)
        {
            for (var t = go.transform; t != null; t = t.parent)
            {
                bool ignoreParents = false;
                foreach (var g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (forRaycast ? !g.blocksRaycasts : !g.interactable) return false;
                    ignoreParents |= g.ignoreParentGroups;
                }
                if (ignoreParents) break;
            }
            return true;
        }
    }

    public sealed class CanvasRenderer : Component
    {
        Color m_Color = Color.white;
        public void SetColor(Color color) { m_Color = color; }
        public Color GetColor() { return m_Color; }
        public float GetAlpha() { return m_Color.a; }
        public void SetAlpha(float alpha) { m_Color.a = alpha; }
    }
}
