// Stand-in for the Unity engine's UnityEngine.UI package (Slider), written from the game's calls: the value is
// kept within its range and a change invokes onValueChanged.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : Selectable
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
    }
}
