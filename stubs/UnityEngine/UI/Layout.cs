// Stand-in for the Unity engine's UnityEngine.UI package (layout), written from the game's calls: no layout is
// computed.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }

    public class ContentSizeFitter : UIBehaviour
    {
    }
}
