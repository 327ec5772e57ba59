// Stand-in for the Unity engine (UnityEngine): Input, KeyCode, Touch, TouchPhase.
// No device headless: nothing is pressed and nothing moves unless the host sets it (EngineHost.SetKey ...).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Tab = 9,
        Space = 32,
        Alpha0 = 48,
        A = 97,
        B = 98,
        D = 100,
        E = 101,
        L = 108,
        M = 109,
        O = 111,
        P = 112,
        R = 114,
        S = 115,
        W = 119,
        Z = 122,
        LeftShift = 304
    }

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
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();
        static readonly bool[] s_MouseHeld = new bool[3];
        static readonly bool[] s_MouseDown = new bool[3];
        static readonly bool[] s_MouseUp = new bool[3];
        internal static Vector3 s_MousePosition;
        internal static Touch[] s_Touches = new Touch[0];
        internal static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();

        /// <summary>
        /// Setting this has no effect in this stub, because touches set by the host never change
        /// the mouse buttons or position, unlike Unity, where a touch also drives the mouse while
        /// this is true.
        /// </summary>
        public static bool simulateMouseWithTouches { get; set; } = true;

        public static Vector3 mousePosition
        {
            get { return s_MousePosition; }
        }

        public static int touchCount
        {
            get { return s_Touches.Length; }
        }

        public static Touch[] touches
        {
            get { return (Touch[])s_Touches.Clone(); }
        }

        public static Touch GetTouch(int index)
        {
            return s_Touches[index];
        }

        public static bool GetKey(KeyCode key)
        {
            return s_Held.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return s_Down.Contains(key);
        }

        public static bool GetMouseButton(int button)
        {
            return button >= 0 && button < 3 && s_MouseHeld[button];
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button >= 0 && button < 3 && s_MouseDown[button];
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button >= 0 && button < 3 && s_MouseUp[button];
        }

        /// <summary>
        /// An axis the host has not set reads 0 here, whereas Unity throws an ArgumentException for
        /// an axis that is not set up in its input manager.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            float v;
            return s_Axes.TryGetValue(axisName, out v) ? v : 0f;
        }

        internal static void SetKey(KeyCode key, bool down)
        {
            if (down && s_Held.Add(key))
            {
                s_Down.Add(key);
            }
            else if (!down && s_Held.Remove(key))
            {
                s_Up.Add(key);
            }
        }

        internal static void SetMouseButton(int button, bool down)
        {
            if (down && !s_MouseHeld[button])
            {
                s_MouseDown[button] = true;
            }
            else if (!down && s_MouseHeld[button])
            {
                s_MouseUp[button] = true;
            }
            s_MouseHeld[button] = down;
        }

        // The down/up edges last one frame.
        internal static void EndFrame()
        {
            s_Down.Clear();
            s_Up.Clear();
            for (int i = 0; i < 3; i++)
            {
                s_MouseDown[i] = false;
                s_MouseUp[i] = false;
            }
        }

        internal static void Reset()
        {
            EndFrame();
            s_Held.Clear();
            for (int i = 0; i < 3; i++)
            {
                s_MouseHeld[i] = false;
            }
            s_MousePosition = Vector3.zero;
            s_Touches = new Touch[0];
            s_Axes.Clear();
        }
    }
}
