// Stand-in for the Unity engine's UnityEngine.EventSystems package (PointerEventData), written from the game's
// calls: the button, the pointer's position and its move since the last frame.
namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2
        }

        public InputButton button;
        public Vector2 position;
        public Vector2 delta;

        public PointerEventData(EventSystem eventSystem)
        {
        }
    }
}
