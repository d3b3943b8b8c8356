// Stand-in for the Unity engine's UnityEngine.EventSystems package (RaycastResult), written from the game's
// calls.
namespace UnityEngine.EventSystems
{
    public struct RaycastResult
    {
        public GameObject gameObject;

        public bool isValid
        {
            get { return gameObject != null; }
        }
    }
}
