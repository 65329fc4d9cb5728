// Stand-in for UnityEngine.Input: mouse and touch state the host sets before each frame (SetMouse, SetTouches, PressKey).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public class Input
    {
        private static readonly bool[] _buttons = new bool[3];
        private static readonly int[] _downFrame = { -1, -1, -1 };
        private static readonly int[] _upFrame = { -1, -1, -1 };
        private static readonly Dictionary<string, int> _keyDownFrame = new Dictionary<string, int>();
        private static Touch[] _touches = new Touch[0];

        public static Vector3 mousePosition { get; internal set; }
        public static bool multiTouchEnabled { get; set; } = true;

        public static int touchCount
        {
            // multiTouchEnabled is never read here, so every touch the host sets is counted. Unity
            // reports at most one touch when it is false.
            get { return _touches.Length; }
        }

        public static Touch[] touches
        {
            get { return (Touch[])_touches.Clone(); }
        }

        public static bool GetMouseButton(int button)
        {
            return _buttons[button];
        }

        public static bool GetMouseButtonDown(int button)
        {
            return _downFrame[button] == Time.frameCount;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return _upFrame[button] == Time.frameCount;
        }

        public static bool GetKeyDown(string name)
        {
            return _keyDownFrame.TryGetValue(name, out int frame) && frame == Time.frameCount;
        }

        // ---- host side: call before the frame that should see the input ----

        internal static void SetMouse(Vector3 position, int button, bool pressed)
        {
            mousePosition = position;
            if (_buttons[button] != pressed)
            {
                _buttons[button] = pressed;
                (pressed ? _downFrame : _upFrame)[button] = Time.frameCount;
            }
        }

        internal static void SetTouches(params Touch[] touches)
        {
            _touches = touches ?? new Touch[0];
        }

        internal static void PressKey(string name)
        {
            _keyDownFrame[name] = Time.frameCount;
        }

        internal static void ResetInput()
        {
            mousePosition = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                _buttons[i] = false;
                _downFrame[i] = _upFrame[i] = -1;
            }
            _keyDownFrame.Clear();
            _touches = new Touch[0];
        }
    }
}
