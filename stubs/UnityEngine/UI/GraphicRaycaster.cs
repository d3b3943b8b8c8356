// Stand-in for the Unity engine's UnityEngine.UI package (GraphicRaycaster), written from the game's calls:
// with nothing drawn, the hits are the UI object under the pointer and its parents that take raycasts, below
// this raycaster, topmost first.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class GraphicRaycaster : MonoBehaviour
    {
        public void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            GameObject over = EventSystem.RaycastTarget(Input.pointerTarget);
            for (Transform t = over == null ? null : over.transform; t != null && t.IsChildOf(transform); t = t.parent)
            {
                Graphic graphic = t.GetComponent<Graphic>();
                if (t == over.transform || (graphic != null && graphic.raycastTarget && graphic.isActiveAndEnabled))
                {
                    RaycastResult hit = new RaycastResult();
                    hit.gameObject = t.gameObject;
                    resultAppendList.Add(hit);
                }
            }
        }
    }
}
