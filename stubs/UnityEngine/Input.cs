// Stands in for UnityEngine.Input, fed by the host (EngineHost.SetKey / SetMouse). A key pressed or
// released between two frames reads as down or up for the whole next frame. Mouse buttons are
// KeyCode.Mouse0 + button; the left button held (or let go this frame) is also the one touch.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Touch
    {
        public Vector2 position { get; set; }
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> msHeld = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> msDown = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> msUp = new HashSet<KeyCode>();
        internal static Vector3 msMousePosition;

        internal static void SetKey(KeyCode key, bool down)
        {
            if (down && msHeld.Add(key))
            {
                msDown.Add(key);
            }
            else if (!down && msHeld.Remove(key))
            {
                msUp.Add(key);
            }
        }

        internal static void EndFrame()
        {
            msDown.Clear();
            msUp.Clear();
        }

        internal static void Reset()
        {
            msHeld.Clear();
            EndFrame();
            msMousePosition = Vector3.zero;
        }

        public static bool GetKey(KeyCode key)
        {
            return msHeld.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return msDown.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return msUp.Contains(key);
        }

        public static bool GetMouseButton(int button)
        {
            return msHeld.Contains(KeyCode.Mouse0 + button);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return msDown.Contains(KeyCode.Mouse0 + button);
        }

        public static bool GetMouseButtonUp(int button)
        {
            return msUp.Contains(KeyCode.Mouse0 + button);
        }

        public static bool anyKey
        {
            get { return msHeld.Count > 0; }
        }

        public static bool anyKeyDown
        {
            get { return msDown.Count > 0; }
        }

        public static Vector3 mousePosition
        {
            get { return msMousePosition; }
        }

        // Unity's default input manager: Fire1 is left Ctrl or the left mouse button.
        public static bool GetButton(string buttonName)
        {
            if (buttonName == "Fire1")
            {
                return GetKey(KeyCode.LeftControl) || GetKey(KeyCode.Mouse0);
            }
            // Any other name throws here, even Unity's default Fire2, Fire3, Jump, Submit and
            // Cancel buttons, which Unity reads without error.
            throw new System.ArgumentException("Input Button " + buttonName + " is not setup.");
        }

        // Unity's default axes: arrows and A/D (Horizontal), arrows and W/S (Vertical).
        public static float GetAxisRaw(string axisName)
        {
            if (axisName == "Horizontal")
            {
                return Axis(KeyCode.RightArrow, KeyCode.D, KeyCode.LeftArrow, KeyCode.A);
            }
            if (axisName == "Vertical")
            {
                return Axis(KeyCode.UpArrow, KeyCode.W, KeyCode.DownArrow, KeyCode.S);
            }
            // Only these two axes exist here, and joysticks never count toward them; Unity's
            // default Mouse X, Mouse Y and Mouse ScrollWheel axes throw in this stub.
            throw new System.ArgumentException("Input Axis " + axisName + " is not setup.");
        }

        private static float Axis(KeyCode plus, KeyCode plus2, KeyCode minus, KeyCode minus2)
        {
            return (GetKey(plus) || GetKey(plus2) ? 1f : 0f) - (GetKey(minus) || GetKey(minus2) ? 1f : 0f);
        }

        public static int touchCount
        {
            get { return GetMouseButton(0) || GetMouseButtonUp(0) ? 1 : 0; }
        }

        public static Touch[] touches
        {
            get
            {
                // Each touch here carries only a position, whereas Unity's Touch also has a phase,
                // a fingerId and deltas.
                Touch[] result = new Touch[touchCount];
                if (result.Length > 0)
                {
                    result[0].position = msMousePosition;
                }
                return result;
            }
        }
    }
}
