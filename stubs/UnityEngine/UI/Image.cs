// Stand-in for the Unity engine's UnityEngine.UI package (Image), written from the game's calls: the sprite is
// kept; nothing is drawn.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        public Sprite sprite;
    }
}
