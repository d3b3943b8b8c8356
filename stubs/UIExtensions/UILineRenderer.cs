// Stand-in for the Unity UI Extensions package (UnityEngine.UI.Extensions: UILineRenderer), written from the
// game's calls: the line's points are kept; nothing is drawn.
namespace UnityEngine.UI.Extensions
{
    public class UILineRenderer : MaskableGraphic
    {
        public Vector2[] Points = new Vector2[2];
    }
}
