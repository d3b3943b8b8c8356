// Stand-in for the Anima2D package (Bone2D), written from the game's calls: a bone runs along its transform's
// right axis for its length.
using UnityEngine;

namespace Anima2D
{
    public class Bone2D : MonoBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private float m_Length = 1f;

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public float localLength
        {
            get { return m_Length; }
            set { m_Length = value; }
        }

        public Vector3 localEndPosition
        {
            get { return new Vector3(m_Length, 0f, 0f); }
        }

        public Vector3 endPosition
        {
            get { return transform.TransformPoint(localEndPosition); }
        }
    }
}
