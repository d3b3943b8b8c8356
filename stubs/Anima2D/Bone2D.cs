// Stand-in for the Anima2D package (Bone2D), written from the game's calls: a bone runs along its transform's
// right axis for its length.
using UnityEngine;

namespace Anima2D
{
    public class Bone2D : MonoBehaviour
    {
        public float localLength = 1f;

        public Vector3 endPosition
        {
            get { return transform.TransformPoint(new Vector3(localLength, 0f, 0f)); }
        }
    }
}
