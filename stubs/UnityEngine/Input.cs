// Stand-in for the Unity engine's Input, written from the game's calls: a keyboard, pointer and axes that the
// start program feeds. The object under the pointer is named by the start program; colliders on it get the
// OnMouse messages.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> releaseAtEnd = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static GameObject lastHovered;
        public static Vector3 mousePosition;
        public static GameObject pointerTarget;

        internal static void Reset()
        {
            held.Clear();
            down.Clear();
            up.Clear();
            releaseAtEnd.Clear();
            axes.Clear();
            lastHovered = null;
            pointerTarget = null;
            mousePosition = Vector3.zero;
        }

        public static bool GetKey(KeyCode key)
        {
            return held.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return down.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return up.Contains(key);
        }

        public static bool GetMouseButton(int button)
        {
            return GetKey(KeyCode.Mouse0 + button);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return GetKeyDown(KeyCode.Mouse0 + button);
        }

        public static bool GetMouseButtonUp(int button)
        {
            return GetKeyUp(KeyCode.Mouse0 + button);
        }

        /// <summary>
        /// An axis not set this frame reads 0 here, with no smoothing, while Unity throws an
        /// ArgumentException for an axis name that is not set up and smooths keyboard axes over
        /// several frames.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            float value;
            return axes.TryGetValue(axisName, out value) ? value : 0f;
        }

        // Feeding, for the start program: a key held from now, a key let go, a key pressed for one frame.
        public static void KeyDown(KeyCode key)
        {
            if (held.Add(key))
            {
                down.Add(key);
            }
        }

        public static void KeyUp(KeyCode key)
        {
            if (held.Remove(key))
            {
                up.Add(key);
            }
        }

        public static void PressKey(KeyCode key)
        {
            KeyDown(key);
            releaseAtEnd.Add(key);
        }

        public static void SetAxis(string axisName, float value)
        {
            axes[axisName] = value;
        }

        internal static void SendMouseMessages()
        {
            GameObject hovered = pointerTarget != null && pointerTarget.activeInHierarchy && pointerTarget.GetComponent<Collider2D>() != null ? pointerTarget : null;
            if (hovered != lastHovered)
            {
                if (lastHovered)
                {
                    Engine.SendMessageToObject(lastHovered, "OnMouseExit");
                }
                if (hovered)
                {
                    Engine.SendMessageToObject(hovered, "OnMouseEnter");
                }
                lastHovered = hovered;
            }
            if (!hovered)
            {
                return;
            }
            Engine.SendMessageToObject(hovered, "OnMouseOver");
            if (GetMouseButtonDown(0))
            {
                Engine.SendMessageToObject(hovered, "OnMouseDown");
            }
            else if (GetMouseButton(0))
            {
                Engine.SendMessageToObject(hovered, "OnMouseDrag");
            }
            if (GetMouseButtonUp(0))
            {
                Engine.SendMessageToObject(hovered, "OnMouseUp");
            }
        }

        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
            foreach (KeyCode key in releaseAtEnd)
            {
                if (held.Remove(key))
                {
                    up.Add(key);
                }
            }
            releaseAtEnd.Clear();
            axes.Clear();
        }
    }

    public static class Screen
    {
        /// <summary>
        /// These are fixed, writable fields here, while Unity reports the current window or display
        /// size through read-only properties.
        /// </summary>
        public static int width = 1920;
        public static int height = 1080;
    }
}
