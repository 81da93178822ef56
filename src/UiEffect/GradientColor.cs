using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UiEffect
{
    /// <summary>
    /// Horizontal colour gradient over a UI element's vertices (left colour to right colour).
    /// gradientOffsetHorizontal slides the gradient sideways; it is tweened to animate it.
    /// </summary>
    public class GradientColor : BaseMeshEffect
    {
        [SerializeField]
        private Color _colorLeft = Color.white;

        [SerializeField]
        private Color _colorRight = Color.white;

        [SerializeField]
        [Range(-1f, 1f)]
        private float _gradientOffsetHorizontal;

        public float gradientOffsetHorizontal
        {
            get { return _gradientOffsetHorizontal; }
            set
            {
                _gradientOffsetHorizontal = value;
                if (graphic != null)
                {
                    graphic.SetVerticesDirty();
                }
            }
        }

        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive() || vh.currentVertCount == 0)
            {
                return;
            }

            var verts = new List<UIVertex>();
            vh.GetUIVertexStream(verts);

            float left = float.MaxValue, right = float.MinValue;
            foreach (var v in verts)
            {
                left = Mathf.Min(left, v.position.x);
                right = Mathf.Max(right, v.position.x);
            }
            float width = right - left;

            for (int i = 0; i < verts.Count; i++)
            {
                var v = verts[i];
                // 0 at the left edge, 1 at the right edge, shifted by the offset.
                float t = (width > 0f ? (v.position.x - left) / width : 0f) - _gradientOffsetHorizontal;
                v.color = (Color)v.color * Color.Lerp(_colorLeft, _colorRight, t);
                verts[i] = v;
            }

            vh.Clear();
            vh.AddUIVertexTriangleStream(verts);
        }
    }
}
