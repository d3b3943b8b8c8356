// Stand-in for the Unity engine's UnityEngine.UI package (GraphicRaycaster), written from the game's calls:
// with nothing drawn there are no screen rectangles, so the hits are the UI object under the pointer (as the
// EventSystem found it) and the graphics above it, below this raycaster, topmost first.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class GraphicRaycaster : BaseRaycaster
    {
        [SerializeField] private bool m_IgnoreReversedGraphics = true;

        public bool ignoreReversedGraphics
        {
            get { return m_IgnoreReversedGraphics; }
            set { m_IgnoreReversedGraphics = value; }
        }

        public override Camera eventCamera
        {
            get { return null; }
        }

        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            GameObject over = eventData.pointerCurrentRaycast.gameObject;
            if (over == null || !over.activeInHierarchy || !over.transform.IsChildOf(transform))
            {
                return;
            }
            int depth = 0;
            for (Transform t = over.transform; t != null; t = t.parent)
            {
                depth++;
            }
            for (Transform t = over.transform; t != null; t = t.parent)
            {
                Graphic graphic = t.GetComponent<Graphic>();
                if (t == over.transform || (graphic != null && graphic.raycastTarget && graphic.isActiveAndEnabled))
                {
                    RaycastResult hit = new RaycastResult();
                    hit.gameObject = t.gameObject;
                    hit.module = this;
                    hit.depth = depth;
                    hit.index = resultAppendList.Count;
                    hit.screenPosition = eventData.position;
                    hit.worldPosition = t.position;
                    resultAppendList.Add(hit);
                }
                depth--;
                if (t == transform)
                {
                    break;
                }
            }
        }
    }
}
