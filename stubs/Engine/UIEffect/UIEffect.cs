// Stand-in for the UIEffect library (Coffee.UIExtensions.UIEffect): keeps its tone level; the tone (greyscale) is not drawn.
using UnityEngine;
using UnityEngine.UI;

namespace Coffee.UIExtensions
{
    public class UIEffect : BaseMeshEffect
    {
        [SerializeField] [Range(0, 1)] float m_ToneLevel = 1f;

        // How strongly the tone is applied: 0 leaves the graphic as it is, 1 applies it fully.
        public float toneLevel
        {
            get { return m_ToneLevel; }
            set
            {
                m_ToneLevel = Mathf.Clamp01(value);
                if (graphic != null) graphic.SetVerticesDirty();
            }
        }

        public override void ModifyMesh(VertexHelper vh)
        {
        }
    }
}
