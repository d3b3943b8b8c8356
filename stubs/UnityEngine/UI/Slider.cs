// Stand-in for the Unity engine's UnityEngine.UI package (Slider), written from the game's calls: the value is
// kept within its range and a change invokes onValueChanged; a press or drag on it sets the value at the pointer.
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : Selectable, IPointerDownHandler, IDragHandler
    {
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();
        private float minimum = 0f;
        private float maximum = 1f;
        private float current;

        public float minValue
        {
            get { return minimum; }
            set
            {
                minimum = value;
                this.value = current;
            }
        }

        public float maxValue
        {
            get { return maximum; }
            set
            {
                maximum = value;
                this.value = current;
            }
        }

        public float value
        {
            get { return current; }
            set
            {
                float clamped = Mathf.Clamp(value, minimum, maximum);
                if (clamped != current)
                {
                    current = clamped;
                    onValueChanged.Invoke(current);
                }
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            SetFromPointer(eventData.position);
        }

        public void OnDrag(PointerEventData eventData)
        {
            SetFromPointer(eventData.position);
        }

        private void SetFromPointer(Vector2 position)
        {
            RectTransform rectTransform = transform as RectTransform;
            if (rectTransform == null || !IsInteractable())
            {
                return;
            }
            Rect area = rectTransform.rect;
            value = Mathf.Lerp(minimum, maximum, (position.x - rectTransform.position.x - area.xMin) / area.width);
        }
    }
}
