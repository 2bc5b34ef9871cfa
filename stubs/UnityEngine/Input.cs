// Stand-in for Unity 4's Input on a phone: the touches the host set for this frame (Host.SetTouches), the mouse as
// Unity simulates it from the first touch (button 0), and the keys released this frame (Host.KeyUp).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
        N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        Delete = 127, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Home = 278, Menu = 319,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325,
    }

    public struct Touch
    {
        int m_FingerId;
        Vector2 m_Position;
        Vector2 m_DeltaPosition;
        TouchPhase m_Phase;

        public Touch(Vector2 position, TouchPhase phase, Vector2 deltaPosition = default(Vector2))
        {
            m_FingerId = 0;
            m_Position = position;
            m_DeltaPosition = deltaPosition;
            m_Phase = phase;
        }

        public int fingerId { get { return m_FingerId; } internal set { m_FingerId = value; } }
        public Vector2 position { get { return m_Position; } }
        public Vector2 deltaPosition { get { return m_DeltaPosition; } }
        public float deltaTime { get { return Time.deltaTime; } }
        public int tapCount { get { return 1; } }
        public TouchPhase phase { get { return m_Phase; } }
    }

    public sealed class Input
    {
        static Touch[] s_NextTouches = new Touch[0], s_Touches = new Touch[0];
        static readonly HashSet<int> s_NextMouseUp = new HashSet<int>(), s_MouseUp = new HashSet<int>();
        static readonly HashSet<KeyCode> s_NextKeyUp = new HashSet<KeyCode>(), s_KeyUp = new HashSet<KeyCode>();
        static Vector3 s_MousePosition;

        public static bool multiTouchEnabled { get; set; } = true;

        public static int touchCount { get { return s_Touches.Length; } }
        public static Touch[] touches { get { return (Touch[])s_Touches.Clone(); } }
        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= s_Touches.Length) throw new ArgumentException("Index out of bounds.");
            return s_Touches[index];
        }

        // The first touch stands for mouse button 0.
        public static Vector3 mousePosition { get { return s_MousePosition; } }
        public static bool GetMouseButtonDown(int button) { return button == 0 && s_Touches.Length > 0 && s_Touches[0].phase == TouchPhase.Began; }
        public static bool GetMouseButtonUp(int button)
        {
            if (s_MouseUp.Contains(button)) return true;
            return button == 0 && s_Touches.Length > 0 && (s_Touches[0].phase == TouchPhase.Ended || s_Touches[0].phase == TouchPhase.Canceled);
        }
        public static bool GetMouseButton(int button)
        {
            return button == 0 && s_Touches.Length > 0 && s_Touches[0].phase != TouchPhase.Ended && s_Touches[0].phase != TouchPhase.Canceled;
        }

        public static bool GetKeyUp(KeyCode key) { return s_KeyUp.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return false; }
        public static bool GetKey(KeyCode key) { return false; }
        public static bool anyKey { get { return false; } }
        public static bool anyKeyDown { get { return false; } }
        public static float GetAxis(string axisName) { return 0f; }
        public static Vector3 acceleration { get { return Vector3.zero; } }

        // ---- host side ----
        internal static void SetTouches(Touch[] touches)
        {
            s_NextTouches = touches == null ? new Touch[0] : (Touch[])touches.Clone();
            for (int i = 0; i < s_NextTouches.Length; i++) s_NextTouches[i].fingerId = i;
        }
        internal static void AddMouseUp(int button) { s_NextMouseUp.Add(button); }
        internal static void AddKeyUp(KeyCode key) { s_NextKeyUp.Add(key); }

        internal static void BeginFrame()
        {
            s_Touches = s_NextTouches;
            s_NextTouches = new Touch[0];
            s_MouseUp.Clear(); s_MouseUp.UnionWith(s_NextMouseUp); s_NextMouseUp.Clear();
            s_KeyUp.Clear(); s_KeyUp.UnionWith(s_NextKeyUp); s_NextKeyUp.Clear();
            if (s_Touches.Length > 0) s_MousePosition = s_Touches[0].position;
        }

        internal static void EndFrame()
        {
            s_Touches = new Touch[0];
            s_MouseUp.Clear();
            s_KeyUp.Clear();
        }

        internal static void Reset()
        {
            EndFrame();
            s_NextTouches = new Touch[0];
            s_NextMouseUp.Clear();
            s_NextKeyUp.Clear();
            s_MousePosition = Vector3.zero;
        }
    }
}
