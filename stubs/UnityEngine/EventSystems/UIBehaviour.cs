// Stand-in for the Unity engine's UnityEngine.EventSystems package (UIBehaviour), written from the game's calls.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }
}
