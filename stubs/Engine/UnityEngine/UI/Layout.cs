// Stand-in for UnityEngine.UI's layout components (layout groups, ContentSizeFitter, LayoutElement, LayoutRebuilder, RectMask2D):
// settings kept and preferred sizes estimated; nothing is laid out.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public interface ILayoutElement
    {
        void CalculateLayoutInputHorizontal();
        void CalculateLayoutInputVertical();
        float minWidth { get; }
        float preferredWidth { get; }
        float flexibleWidth { get; }
        float minHeight { get; }
        float preferredHeight { get; }
        float flexibleHeight { get; }
        int layoutPriority { get; }
    }

    public abstract class LayoutGroup : UIBehaviour, ILayoutElement
    {
        RectOffset m_Padding = new RectOffset();
        public RectOffset padding { get { return m_Padding; } set { m_Padding = value; } }
        protected RectTransform rectTransform { get { return (RectTransform)transform; } }

        // Children that take part in layout: active, and not marked ignoreLayout.
        protected List<RectTransform> rectChildren
        {
            get
            {
                var list = new List<RectTransform>();
                foreach (Transform t in transform)
                {
                    if (!t.gameObject.activeInHierarchy) continue;
                    if (t.GetComponents<LayoutElement>().Any(e => e.enabled && e.ignoreLayout)) continue;
                    list.Add((RectTransform)t);
                }
                return list;
            }
        }

        // A child's preferred size along an axis: the highest-priority enabled layout element that gives one, else its rect size.
        protected static float ChildPreferred(RectTransform child, int axis)
        {
            float best = -1f;
            int priority = int.MinValue;
            foreach (var e in child.GetComponents<ILayoutElement>())
            {
                if (e is Behaviour b && !b.isActiveAndEnabled) continue;
                float v = axis == 0 ? e.preferredWidth : e.preferredHeight;
                if (v < 0f || e.layoutPriority < priority) continue;
                if (e.layoutPriority > priority) { priority = e.layoutPriority; best = v; }
                else best = Mathf.Max(best, v);
            }
            // When no element gives a size, this stub uses the rect size and ignores min sizes.
            // Unity's LayoutUtility falls back to 0 and takes the larger of min and preferred.
            return best >= 0f ? best : (axis == 0 ? child.rect.width : child.rect.height);
        }

        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
        public virtual float minWidth { get { return padding.horizontal; } }
        public virtual float preferredWidth { get { return padding.horizontal + rectChildren.Select(c => ChildPreferred(c, 0)).DefaultIfEmpty(0f).Max(); } }
        public virtual float flexibleWidth { get { return -1f; } }
        public virtual float minHeight { get { return padding.vertical; } }
        public virtual float preferredHeight { get { return padding.vertical + rectChildren.Select(c => ChildPreferred(c, 1)).DefaultIfEmpty(0f).Max(); } }
        public virtual float flexibleHeight { get { return -1f; } }
        public virtual int layoutPriority { get { return 0; } }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }

        // Along the group's axis the children and the gaps between them add up.
        protected float AlongAxis(int axis)
        {
            var children = rectChildren;
            return children.Sum(c => ChildPreferred(c, axis)) + spacing * Mathf.Max(0, children.Count - 1);
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        public override float preferredWidth { get { return padding.horizontal + AlongAxis(0); } }
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        public override float preferredHeight { get { return padding.vertical + AlongAxis(1); } }
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public int constraintCount { get; set; } = 2;
    }

    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }
        public FitMode horizontalFit { get; set; }
        public FitMode verticalFit { get; set; }
    }

    public class LayoutElement : UIBehaviour, ILayoutElement
    {
        public virtual bool ignoreLayout { get; set; }
        public virtual float minWidth { get; set; } = -1f;
        public virtual float minHeight { get; set; } = -1f;
        public virtual float preferredWidth { get; set; } = -1f;
        public virtual float preferredHeight { get; set; } = -1f;
        public virtual float flexibleWidth { get; set; } = -1f;
        public virtual float flexibleHeight { get; set; } = -1f;
        public virtual int layoutPriority { get; set; } = 1;
        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
    }

    public static class LayoutRebuilder
    {
        /// <summary>
        /// This does nothing in this stub, while Unity lays out the root and its children at once.
        /// </summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }

    public class RectMask2D : UIBehaviour
    {
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
    }

    public class GraphicRaycaster : BaseRaycaster
    {
        // Nothing is drawn, so nothing is hit.
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList) { }
    }
}
