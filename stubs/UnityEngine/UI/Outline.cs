// Stand-in for the Unity engine's UnityEngine.UI package (Outline), written from the game's calls: it is only
// turned on and off; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Outline : UIBehaviour
    {
    }
}
