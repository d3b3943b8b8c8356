// Stand-in for the Unity engine's UnityEngine.UI package (ScrollRect), written from the game's calls: the
// scroll position is kept; content is not moved.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        public Vector2 normalizedPosition = new Vector2(0f, 1f);
    }
}
