// Stand-in for the Unity engine's UnityEngine.UI package (Scrollbar), written from the game's calls: the value
// is kept.
namespace UnityEngine.UI
{
    public class Scrollbar : Selectable
    {
        public float value;
    }
}
