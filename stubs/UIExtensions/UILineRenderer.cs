// Stand-in for the Unity UI Extensions package (UnityEngine.UI.Extensions: UILineRenderer), written from the
// game's calls: the line's points and thickness are kept; nothing is drawn.
namespace UnityEngine.UI.Extensions
{
    public class UIPrimitiveBase : MaskableGraphic
    {
    }

    public class UILineRenderer : UIPrimitiveBase
    {
        [SerializeField] private Vector2[] m_points = new Vector2[0];
        [SerializeField] private float lineThickness = 2f;

        public Vector2[] Points
        {
            get { return m_points; }
            set
            {
                if (m_points == value)
                {
                    return;
                }
                m_points = value;
                SetAllDirty();
            }
        }

        public float LineThickness
        {
            get { return lineThickness; }
            set
            {
                lineThickness = value;
                SetAllDirty();
            }
        }
    }
}
