// Stand-in for the community uGUI mesh effect LetterSpacing (UnityEngine.UI): keeps its spacing; text meshes are not built here,
// so there is nothing to space out.
namespace UnityEngine.UI
{
    public class LetterSpacing : BaseMeshEffect
    {
        [SerializeField] float m_spacing;

        public float spacing
        {
            get { return m_spacing; }
            set
            {
                if (m_spacing == value) return;
                m_spacing = value;
                if (graphic != null) graphic.SetVerticesDirty();
            }
        }

        public override void ModifyMesh(VertexHelper vh) { }
    }
}
