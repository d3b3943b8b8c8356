// Stand-in for the Unity engine's UnityEngine.EventSystems package (ExecuteEvents), written from the game's
// calls: an event goes to every active and enabled component of the target that implements the handler.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static EventFunction<IPointerEnterHandler> pointerEnterHandler
        {
            get { return (h, e) => h.OnPointerEnter((PointerEventData)e); }
        }

        public static EventFunction<IPointerExitHandler> pointerExitHandler
        {
            get { return (h, e) => h.OnPointerExit((PointerEventData)e); }
        }

        public static EventFunction<IPointerDownHandler> pointerDownHandler
        {
            get { return (h, e) => h.OnPointerDown((PointerEventData)e); }
        }

        public static EventFunction<IPointerUpHandler> pointerUpHandler
        {
            get { return (h, e) => h.OnPointerUp((PointerEventData)e); }
        }

        public static EventFunction<IPointerClickHandler> pointerClickHandler
        {
            get { return (h, e) => h.OnPointerClick((PointerEventData)e); }
        }

        public static EventFunction<IInitializePotentialDragHandler> initializePotentialDrag
        {
            get { return (h, e) => h.OnInitializePotentialDrag((PointerEventData)e); }
        }

        public static EventFunction<IBeginDragHandler> beginDragHandler
        {
            get { return (h, e) => h.OnBeginDrag((PointerEventData)e); }
        }

        public static EventFunction<IDragHandler> dragHandler
        {
            get { return (h, e) => h.OnDrag((PointerEventData)e); }
        }

        public static EventFunction<IEndDragHandler> endDragHandler
        {
            get { return (h, e) => h.OnEndDrag((PointerEventData)e); }
        }

        public static EventFunction<IDropHandler> dropHandler
        {
            get { return (h, e) => h.OnDrop((PointerEventData)e); }
        }

        public static EventFunction<IScrollHandler> scrollHandler
        {
            get { return (h, e) => h.OnScroll((PointerEventData)e); }
        }

        public static EventFunction<ISelectHandler> selectHandler
        {
            get { return (h, e) => h.OnSelect(e); }
        }

        public static EventFunction<IDeselectHandler> deselectHandler
        {
            get { return (h, e) => h.OnDeselect(e); }
        }

        static List<T> GetHandlers<T>(GameObject go) where T : IEventSystemHandler
        {
            List<T> handlers = new List<T>();
            if (go == null || !go.activeInHierarchy)
            {
                return handlers;
            }
            foreach (Component component in go.GetComponents<Component>())
            {
                if (!(component is T))
                {
                    continue;
                }
                Behaviour behaviour = component as Behaviour;
                if (behaviour != null && !behaviour.isActiveAndEnabled)
                {
                    continue;
                }
                handlers.Add((T)(object)component);
            }
            return handlers;
        }

        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            List<T> handlers = GetHandlers<T>(target);
            foreach (T handler in handlers)
            {
                try
                {
                    functor(handler, eventData);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            return handlers.Count > 0;
        }

        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            if (root == null)
            {
                return null;
            }
            for (Transform t = root.transform; t != null; t = t.parent)
            {
                if (Execute(t.gameObject, eventData, callbackFunction))
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler
        {
            return GetHandlers<T>(go).Count > 0;
        }

        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            if (root == null)
            {
                return null;
            }
            for (Transform t = root.transform; t != null; t = t.parent)
            {
                if (CanHandleEvent<T>(t.gameObject))
                {
                    return t.gameObject;
                }
            }
            return null;
        }
    }
}
