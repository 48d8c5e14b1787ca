// Stand-in for UnityEngine.Input and Touch (no device: keys are pressed for one frame by the text screen).
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        static readonly Touch[] noTouches = new Touch[0];

        public static Vector3 mousePosition { get; internal set; }

        public static Vector2 mouseScrollDelta { get { return Vector2.zero; } }

        public static int touchCount { get { return 0; } }

        public static Touch[] touches { get { return noTouches; } }

        public static Touch GetTouch(int index)
        {
            return noTouches[index];
        }

        public static float GetAxis(string axisName)
        {
            return 0f;
        }

        // Unity's default input manager: Submit = return / keypad enter / space, Cancel = escape.
        public static bool GetButtonDown(string buttonName)
        {
            switch (buttonName)
            {
                case "Submit":
                    return pressed.Contains(KeyCode.Return) || pressed.Contains(KeyCode.KeypadEnter) || pressed.Contains(KeyCode.Space);
                case "Cancel":
                    return pressed.Contains(KeyCode.Escape);
                default:
                    return false;
            }
        }

        public static bool GetKey(KeyCode key)
        {
            return pressed.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return pressed.Contains(key);
        }

        public static bool GetMouseButton(int button)
        {
            return pressed.Contains(KeyCode.Mouse0 + button);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return pressed.Contains(KeyCode.Mouse0 + button);
        }

        // The key is down during the next frame only.
        internal static void PressKey(KeyCode key)
        {
            pressed.Add(key);
        }

        // Called by the PlayerLoop at the end of each frame.
        internal static void EndFrame()
        {
            pressed.Clear();
        }
    }
}
