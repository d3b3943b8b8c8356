// Stand-in for the Unity engine's UnityEngine.UI package (Image), written from the game's calls: the sprite and
// fill values are kept; nothing is drawn.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }
}
