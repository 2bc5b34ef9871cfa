// Stand-in for Unity 4's Input on a phone: the touches the host set for this frame (Host.SetTouches), the mouse as
// Unity simulates it from the first touch (button 0), and the keys released this frame (Host.KeyUp).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    /// <summary>
    /// Only Escape is defined here, unlike Unity's KeyCode, which names every key. Its value, 27,
    /// is the one Unity uses.
    /// </summary>
    public enum KeyCode
    {
        Escape = 27,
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
        public TouchPhase phase { get { return m_Phase; } }
    }

    public sealed class Input
    {
        static Touch[] s_NextTouches = new Touch[0], s_Touches = new Touch[0];
        static readonly HashSet<KeyCode> s_NextKeyUp = new HashSet<KeyCode>(), s_KeyUp = new HashSet<KeyCode>();

        public static int touchCount { get { return s_Touches.Length; } }
        public static Touch[] touches { get { return (Touch[])s_Touches.Clone(); } }
        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= s_Touches.Length) throw new ArgumentException("Index out of bounds.");
            return s_Touches[index];
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && s_Touches.Length > 0 && (s_Touches[0].phase == TouchPhase.Ended || s_Touches[0].phase == TouchPhase.Canceled);
        }

        public static bool GetKeyUp(KeyCode key) { return s_KeyUp.Contains(key); }

        // ---- host side ----
        internal static void SetTouches(Touch[] touches)
        {
            s_NextTouches = touches == null ? new Touch[0] : (Touch[])touches.Clone();
            // Each touch gets its index in the given array as its fingerId, so a finger keeps its
            // id across frames only if it keeps its place in the array. In Unity, a finger keeps
            // one fingerId for as long as it touches.
            for (int i = 0; i < s_NextTouches.Length; i++) s_NextTouches[i].fingerId = i;
        }
        internal static void AddKeyUp(KeyCode key) { s_NextKeyUp.Add(key); }

        internal static void BeginFrame()
        {
            s_Touches = s_NextTouches;
            s_NextTouches = new Touch[0];
            s_KeyUp.Clear(); s_KeyUp.UnionWith(s_NextKeyUp); s_NextKeyUp.Clear();
        }

        internal static void EndFrame()
        {
            s_Touches = new Touch[0];
            s_KeyUp.Clear();
        }

        internal static void Reset()
        {
            EndFrame();
            s_NextTouches = new Touch[0];
            s_NextKeyUp.Clear();
        }
    }
}
