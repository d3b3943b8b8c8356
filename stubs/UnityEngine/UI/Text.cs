// Stand-in for the Unity engine's UnityEngine.UI package (Text), written from the game's calls: the text and
// its size are kept; nothing is drawn.
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        public string text = "";
        public int fontSize = 14;
    }
}
