// Stand-in for the Unity engine's UnityEngine.EventSystems package (EventSystem), written from the game's
// calls. Each frame it reads the pointer stand-in (Input.pointerTarget, mousePosition and the mouse buttons)
// and sends enter/exit, down/up/click and begin-drag/drag/drop/end-drag to the handler interfaces of the UI
// object under the pointer and of its parents. A pointer down selects the selectable under it.
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current;

        private GameObject selected;
        private List<GameObject> hovered = new List<GameObject>();
        private PointerEventData[] pointers = new PointerEventData[3];
        private GameObject[] pressed = new GameObject[3];
        private GameObject[] clicked = new GameObject[3];
        private GameObject[] dragged = new GameObject[3];
        private bool[] dragging = new bool[3];
        private GameObject lastOver;

        public GameObject currentSelectedGameObject
        {
            get { return selected; }
        }

        /// <summary>
        /// Only Selectable components on the old and new objects are told of the change here.
        /// Unity's SetSelectedGameObject sends OnDeselect and OnSelect to every IDeselectHandler
        /// and ISelectHandler on those objects.
        /// </summary>
        public void SetSelectedGameObject(GameObject go)
        {
            if (go == selected)
            {
                return;
            }
            GameObject old = selected;
            selected = go;
            if (old != null)
            {
                foreach (Selectable selectable in old.GetComponents<Selectable>())
                {
                    selectable.Deselected();
                }
            }
            if (go != null)
            {
                foreach (Selectable selectable in go.GetComponents<Selectable>())
                {
                    selectable.Selected();
                }
            }
        }

        public bool IsPointerOverGameObject()
        {
            return RaycastTarget(Input.pointerTarget) != null;
        }

        // The UI object that the pointer hits: the pointed object, or its nearest parent when it takes no
        // raycasts; nothing when it is not a UI object or a canvas group above it blocks raycasts.
        internal static GameObject RaycastTarget(GameObject go)
        {
            if (go == null || !go.activeInHierarchy)
            {
                return null;
            }
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                Graphic graphic = t.GetComponent<Graphic>();
                if (graphic == null && !(t is RectTransform))
                {
                    return null;
                }
                if (graphic != null && (!graphic.raycastTarget || !graphic.enabled))
                {
                    continue;
                }
                for (Transform g = t; g != null; g = g.parent)
                {
                    CanvasGroup canvasGroup = g.GetComponent<CanvasGroup>();
                    if (canvasGroup != null && canvasGroup.enabled && !canvasGroup.blocksRaycasts)
                    {
                        return null;
                    }
                }
                return t.gameObject;
            }
            return null;
        }

        void OnEnable()
        {
            if (current == null)
            {
                current = this;
            }
        }

        void OnDisable()
        {
            if (current == this)
            {
                current = null;
            }
        }

        void Update()
        {
            if (current == null)
            {
                current = this;
            }
            if (current != this)
            {
                return;
            }
            GameObject over = RaycastTarget(Input.pointerTarget);
            Vector2 position = Input.mousePosition;
            for (int button = 0; button < 3; button++)
            {
                if (pointers[button] == null)
                {
                    pointers[button] = new PointerEventData(this);
                    pointers[button].button = (PointerEventData.InputButton)button;
                    pointers[button].position = position;
                }
                pointers[button].delta = position - pointers[button].position;
                pointers[button].position = position;
            }
            bool moved = pointers[0].delta != Vector2.zero || Input.pointerTarget != lastOver;
            lastOver = Input.pointerTarget;
            EnterAndExit(pointers[0], over);
            for (int button = 0; button < 3; button++)
            {
                PointerEventData data = pointers[button];
                if (Input.GetMouseButtonDown(button))
                {
                    Press(button, data, over);
                }
                else if (moved && dragged[button] != null && (Input.GetMouseButton(button) || Input.GetMouseButtonUp(button)))
                {
                    Drag(button, data);
                }
                if (Input.GetMouseButtonUp(button))
                {
                    Release(button, data, over);
                }
            }
        }

        void EnterAndExit(PointerEventData data, GameObject over)
        {
            List<GameObject> chain = new List<GameObject>();
            for (Transform t = over == null ? null : over.transform; t != null; t = t.parent)
            {
                chain.Add(t.gameObject);
            }
            foreach (GameObject go in hovered.ToArray())
            {
                if (!chain.Contains(go))
                {
                    hovered.Remove(go);
                    Send<IPointerExitHandler>(go, h => h.OnPointerExit(data));
                }
            }
            for (int i = chain.Count - 1; i >= 0; i--)
            {
                if (!hovered.Contains(chain[i]))
                {
                    hovered.Add(chain[i]);
                    Send<IPointerEnterHandler>(chain[i], h => h.OnPointerEnter(data));
                }
            }
        }

        void Press(int button, PointerEventData data, GameObject over)
        {
            if (button == 0)
            {
                Selectable selectable = over == null ? null : over.GetComponentInParent<Selectable>();
                SetSelectedGameObject(selectable != null && selectable.IsInteractable() ? selectable.gameObject : null);
            }
            pressed[button] = SendUp<IPointerDownHandler>(over, h => h.OnPointerDown(data));
            clicked[button] = FindHandler<IPointerClickHandler>(over);
            if (pressed[button] == null)
            {
                pressed[button] = clicked[button];
            }
            dragged[button] = FindHandler<IDragHandler>(over);
            dragging[button] = false;
        }

        void Drag(int button, PointerEventData data)
        {
            if (!dragging[button])
            {
                dragging[button] = true;
                Send<IBeginDragHandler>(dragged[button], h => h.OnBeginDrag(data));
                if (pressed[button] != dragged[button])
                {
                    Send<IPointerUpHandler>(pressed[button], h => h.OnPointerUp(data));
                    pressed[button] = null;
                    clicked[button] = null;
                }
            }
            Send<IDragHandler>(dragged[button], h => h.OnDrag(data));
        }

        void Release(int button, PointerEventData data, GameObject over)
        {
            Send<IPointerUpHandler>(pressed[button], h => h.OnPointerUp(data));
            if (clicked[button] != null && clicked[button] == FindHandler<IPointerClickHandler>(over))
            {
                Send<IPointerClickHandler>(clicked[button], h => h.OnPointerClick(data));
            }
            if (dragging[button])
            {
                SendUp<IDropHandler>(over, h => h.OnDrop(data));
                Send<IEndDragHandler>(dragged[button], h => h.OnEndDrag(data));
            }
            pressed[button] = null;
            clicked[button] = null;
            dragged[button] = null;
            dragging[button] = false;
        }

        static bool Send<T>(GameObject go, Action<T> call) where T : class
        {
            bool found = false;
            if (go == null || !go.activeInHierarchy)
            {
                return found;
            }
            foreach (Component component in go.GetComponents<Component>())
            {
                T handler = component as T;
                Behaviour behaviour = component as Behaviour;
                if (handler == null || (behaviour != null && !behaviour.isActiveAndEnabled))
                {
                    continue;
                }
                found = true;
                try
                {
                    call(handler);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            return found;
        }

        static GameObject FindHandler<T>(GameObject go) where T : class
        {
            for (Transform t = go == null ? null : go.transform; t != null; t = t.parent)
            {
                foreach (Component component in t.GetComponents<Component>())
                {
                    Behaviour behaviour = component as Behaviour;
                    if (component is T && (behaviour == null || behaviour.isActiveAndEnabled))
                    {
                        return t.gameObject;
                    }
                }
            }
            return null;
        }

        static GameObject SendUp<T>(GameObject go, Action<T> call) where T : class
        {
            GameObject handler = FindHandler<T>(go);
            Send(handler, call);
            return handler;
        }
    }
}
