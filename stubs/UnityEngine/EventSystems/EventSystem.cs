// Stand-in for the Unity engine's UnityEngine.EventSystems package (EventSystem with its mouse input module),
// written from the game's calls. Each frame it reads the pointer stand-in (Input.pointerTarget, mousePosition
// and the mouse buttons) and sends enter/exit, down/up/click, begin-drag/drag/drop/end-drag to the handler
// interfaces of the UI object under the pointer, as Unity's StandaloneInputModule does.
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();

        [SerializeField] private GameObject m_FirstSelected;
        [SerializeField] private bool m_sendNavigationEvents = true;
        [SerializeField] private int m_DragThreshold = 10;

        [NonSerialized] private GameObject m_CurrentSelected;
        [NonSerialized] private bool m_SelectionGuard;
        [NonSerialized] private BaseEventData m_DummyData;
        private readonly PointerEventData[] pointers = new PointerEventData[3];
        private readonly GameObject[] lastOver = new GameObject[3];

        public static EventSystem current
        {
            get
            {
                systems.RemoveAll(s => s == null || !s.isActiveAndEnabled);
                return systems.Count > 0 ? systems[0] : null;
            }
            set
            {
                if (value == null)
                {
                    return;
                }
                systems.Remove(value);
                systems.Insert(0, value);
            }
        }

        public bool sendNavigationEvents
        {
            get { return m_sendNavigationEvents; }
            set { m_sendNavigationEvents = value; }
        }

        public int pixelDragThreshold
        {
            get { return m_DragThreshold; }
            set { m_DragThreshold = value; }
        }

        public GameObject firstSelectedGameObject
        {
            get { return m_FirstSelected; }
            set { m_FirstSelected = value; }
        }

        public GameObject currentSelectedGameObject
        {
            get { return m_CurrentSelected; }
        }

        public bool alreadySelecting
        {
            get { return m_SelectionGuard; }
        }

        BaseEventData baseEventDataCache
        {
            get
            {
                if (m_DummyData == null)
                {
                    m_DummyData = new BaseEventData(this);
                }
                return m_DummyData;
            }
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            SetSelectedGameObject(selected, baseEventDataCache);
        }

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_SelectionGuard)
            {
                Debug.LogError("Attempting to select " + selected + "while already selecting an object.");
                return;
            }
            m_SelectionGuard = true;
            if (selected == m_CurrentSelected)
            {
                m_SelectionGuard = false;
                return;
            }
            ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
            m_CurrentSelected = selected;
            ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
            m_SelectionGuard = false;
        }

        public bool IsPointerOverGameObject()
        {
            return IsPointerOverGameObject(-1);
        }

        public bool IsPointerOverGameObject(int pointerId)
        {
            PointerEventData data = pointers[0];
            return data != null && data.pointerEnter != null;
        }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (BaseRaycaster module in FindObjectsOfType<BaseRaycaster>())
            {
                if (module.IsActive())
                {
                    module.Raycast(eventData, raycastResults);
                }
            }
            raycastResults.Sort((a, b) => b.depth.CompareTo(a.depth));
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (!systems.Contains(this))
            {
                systems.Add(this);
            }
        }

        protected override void OnDisable()
        {
            systems.Remove(this);
            base.OnDisable();
        }

        protected override void Start()
        {
            base.Start();
            if (m_CurrentSelected == null && m_FirstSelected != null)
            {
                SetSelectedGameObject(m_FirstSelected);
            }
        }

        protected virtual void Update()
        {
            if (current != this)
            {
                return;
            }
            ProcessMouse();
        }

        // The UI object that a ray from the pointer would hit: the named object, or its nearest parent when it
        // takes no raycasts; nothing when it is not a UI object or a canvas group above it blocks raycasts.
        public static GameObject RaycastTarget(GameObject go)
        {
            if (go == null || !go.activeInHierarchy)
            {
                return null;
            }
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                Graphic graphic = t.GetComponent<Graphic>();
                if (graphic == null && t.GetComponent<RectTransform>() == null)
                {
                    return null;
                }
                if (graphic != null && (!graphic.raycastTarget || !graphic.enabled))
                {
                    continue;
                }
                return BlocksRaycasts(t) ? t.gameObject : null;
            }
            return null;
        }

        static bool BlocksRaycasts(Transform t)
        {
            for (; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group == null || !group.enabled)
                {
                    continue;
                }
                if (!group.blocksRaycasts)
                {
                    return false;
                }
                if (group.ignoreParentGroups)
                {
                    return true;
                }
            }
            return true;
        }

        PointerEventData GetPointer(int button)
        {
            if (pointers[button] == null)
            {
                pointers[button] = new PointerEventData(this);
                pointers[button].pointerId = -1 - button;
                pointers[button].button = (PointerEventData.InputButton)button;
            }
            return pointers[button];
        }

        void ProcessMouse()
        {
            GameObject over = RaycastTarget(Input.pointerTarget);
            Vector2 position = Input.mousePosition;
            PointerEventData left = GetPointer(0);
            left.delta = position - left.position;
            left.position = position;
            left.scrollDelta = Vector2.zero;
            left.pointerCurrentRaycast = MakeHit(over, position);
            HandlePointerExitAndEnter(left, over);

            for (int button = 0; button < 3; button++)
            {
                PointerEventData data = GetPointer(button);
                if (button > 0)
                {
                    data.position = left.position;
                    data.delta = left.delta;
                    data.pointerCurrentRaycast = left.pointerCurrentRaycast;
                    data.pointerEnter = left.pointerEnter;
                    data.hovered = left.hovered;
                }
                if (Input.GetMouseButtonDown(button))
                {
                    Press(data, over);
                }
                if (Input.GetMouseButton(button) || Input.GetMouseButtonUp(button))
                {
                    ProcessDrag(data, over, over != lastOver[button]);
                }
                lastOver[button] = over;
                if (Input.GetMouseButtonUp(button))
                {
                    Release(data, over);
                }
            }
        }

        RaycastResult MakeHit(GameObject over, Vector2 position)
        {
            RaycastResult hit = new RaycastResult();
            if (over != null)
            {
                hit.gameObject = over;
                hit.module = over.GetComponentInParent<BaseRaycaster>();
                hit.screenPosition = position;
                hit.worldPosition = over.transform.position;
            }
            return hit;
        }

        static GameObject FindCommonRoot(GameObject a, GameObject b)
        {
            if (a == null || b == null)
            {
                return null;
            }
            for (Transform t1 = a.transform; t1 != null; t1 = t1.parent)
            {
                for (Transform t2 = b.transform; t2 != null; t2 = t2.parent)
                {
                    if (t1 == t2)
                    {
                        return t1.gameObject;
                    }
                }
            }
            return null;
        }

        void HandlePointerExitAndEnter(PointerEventData data, GameObject newEnterTarget)
        {
            if (newEnterTarget == null || data.pointerEnter == null)
            {
                foreach (GameObject hovered in data.hovered.ToArray())
                {
                    ExecuteEvents.Execute(hovered, data, ExecuteEvents.pointerExitHandler);
                }
                data.hovered.Clear();
                if (newEnterTarget == null)
                {
                    data.pointerEnter = null;
                    return;
                }
            }
            if (data.pointerEnter == newEnterTarget && newEnterTarget)
            {
                return;
            }
            GameObject commonRoot = FindCommonRoot(data.pointerEnter, newEnterTarget);
            if (data.pointerEnter != null)
            {
                for (Transform t = data.pointerEnter.transform; t != null; t = t.parent)
                {
                    if (commonRoot != null && commonRoot.transform == t)
                    {
                        break;
                    }
                    ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.pointerExitHandler);
                    data.hovered.Remove(t.gameObject);
                }
            }
            data.pointerEnter = newEnterTarget;
            if (newEnterTarget != null)
            {
                for (Transform t = newEnterTarget.transform; t != null && t.gameObject != commonRoot; t = t.parent)
                {
                    ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.pointerEnterHandler);
                    data.hovered.Add(t.gameObject);
                }
            }
        }

        void Press(PointerEventData data, GameObject over)
        {
            data.eligibleForClick = true;
            data.delta = Vector2.zero;
            data.dragging = false;
            data.useDragThreshold = true;
            data.pressPosition = data.position;
            data.pointerPressRaycast = data.pointerCurrentRaycast;

            GameObject selectHandler = ExecuteEvents.GetEventHandler<ISelectHandler>(over);
            if (selectHandler != m_CurrentSelected)
            {
                SetSelectedGameObject(null, data);
            }

            GameObject newPressed = ExecuteEvents.ExecuteHierarchy(over, data, ExecuteEvents.pointerDownHandler);
            GameObject newClick = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
            if (newPressed == null)
            {
                newPressed = newClick;
            }
            float time = Time.unscaledTime;
            if (newPressed == data.lastPress && time - data.clickTime < 0.3f)
            {
                data.clickCount++;
            }
            else
            {
                data.clickCount = 1;
            }
            data.clickTime = time;
            data.pointerPress = newPressed;
            data.rawPointerPress = over;
            data.pointerClick = newClick;

            data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(over);
            if (data.pointerDrag != null)
            {
                ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.initializePotentialDrag);
            }
        }

        void ProcessDrag(PointerEventData data, GameObject over, bool targetChanged)
        {
            if (data.pointerDrag == null)
            {
                return;
            }
            bool moved = data.IsPointerMoving() || targetChanged;
            if (!data.dragging && moved && ShouldStartDrag(data, over))
            {
                ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.beginDragHandler);
                data.dragging = true;
            }
            if (data.dragging && moved)
            {
                if (data.pointerPress != data.pointerDrag)
                {
                    ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
                    data.eligibleForClick = false;
                    data.pointerPress = null;
                    data.rawPointerPress = null;
                }
                ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.dragHandler);
            }
        }

        bool ShouldStartDrag(PointerEventData data, GameObject over)
        {
            if (!data.useDragThreshold || over != data.pointerPressRaycast.gameObject)
            {
                return true;
            }
            return (data.pressPosition - data.position).magnitude >= m_DragThreshold;
        }

        void Release(PointerEventData data, GameObject over)
        {
            ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
            GameObject clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
            if (data.pointerClick != null && data.pointerClick == clickHandler && data.eligibleForClick)
            {
                ExecuteEvents.Execute(data.pointerClick, data, ExecuteEvents.pointerClickHandler);
            }
            if (data.pointerDrag != null && data.dragging)
            {
                ExecuteEvents.ExecuteHierarchy(over, data, ExecuteEvents.dropHandler);
            }
            data.eligibleForClick = false;
            data.pointerPress = null;
            data.rawPointerPress = null;
            data.pointerClick = null;
            if (data.pointerDrag != null && data.dragging)
            {
                ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.endDragHandler);
            }
            data.dragging = false;
            data.pointerDrag = null;
        }
    }
}
