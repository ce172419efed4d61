// Engine stand-in (UnityEngine): Input (touches and keys queued by the host for one frame) and Screen.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        internal int m_FingerId, m_TapCount;
        internal Vector2 m_Position, m_DeltaPosition;
        internal float m_DeltaTime;
        internal TouchPhase m_Phase;
        public int fingerId { get { return m_FingerId; } set { m_FingerId = value; } }
        public Vector2 position { get { return m_Position; } set { m_Position = value; } }
        public TouchPhase phase { get { return m_Phase; } set { m_Phase = value; } }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Exclaim = 33, Quote = 39, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Colon = 58, Semicolon = 59, Equals = 61, Question = 63,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadEnter = 271,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        Menu = 319,
        Mouse0 = 323, Mouse1, Mouse2,
    }

    public sealed class Input
    {
        static Touch[] s_Touches = new Touch[0];
        static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();
        static readonly List<Touch> s_NextTouches = new List<Touch>();
        static readonly HashSet<KeyCode> s_NextKeys = new HashSet<KeyCode>();
        static readonly Dictionary<int, Vector2> s_LastPosition = new Dictionary<int, Vector2>();

        public static Touch[] touches { get { return (Touch[])s_Touches.Clone(); } }
        public static int touchCount { get { return s_Touches.Length; } }
        public static bool GetKey(KeyCode key) { return s_Keys.Contains(key); }
        /// <summary>
        /// Same as GetKey here: true in each frame the key was queued for, whereas Unity's
        /// GetKeyDown is true only in the frame the key goes down.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) { return s_Keys.Contains(key); }

        internal static void QueueTouch(int fingerId, Vector2 position, TouchPhase phase)
        {
            Vector2 delta = Vector2.zero;
            if (phase != TouchPhase.Began && s_LastPosition.TryGetValue(fingerId, out var last)) delta = position - last;
            if (phase == TouchPhase.Ended || phase == TouchPhase.Canceled) s_LastPosition.Remove(fingerId);
            else s_LastPosition[fingerId] = position;
            // Tap count is fixed at 1 here, where Unity counts quick repeated taps.
            s_NextTouches.Add(new Touch { m_FingerId = fingerId, m_Position = position, m_DeltaPosition = delta, m_Phase = phase, m_TapCount = 1 });
        }
        internal static void QueueKey(KeyCode key) { s_NextKeys.Add(key); }

        /// <summary>What was queued becomes this frame's input; the queue empties.</summary>
        internal static void BeginFrame(float dt)
        {
            s_Touches = s_NextTouches.ToArray();
            for (int i = 0; i < s_Touches.Length; i++) s_Touches[i].m_DeltaTime = dt;
            s_NextTouches.Clear();
            s_Keys.Clear();
            s_Keys.UnionWith(s_NextKeys);
            s_NextKeys.Clear();
        }

        internal static void Reset()
        {
            s_Touches = new Touch[0];
            s_Keys.Clear(); s_NextTouches.Clear(); s_NextKeys.Clear(); s_LastPosition.Clear();
        }
    }

    public sealed class Screen
    {
        /// <summary>
        /// Fixed starting size, unlike Unity, which reports the real display or window size.
        /// </summary>
        static int s_Width = 960, s_Height = 640;
        public static int width { get { return s_Width; } }
        public static int height { get { return s_Height; } }
        public static bool fullScreen { get; set; }
        /// <summary>
        /// Takes effect at once here; Unity applies a resolution change when the current frame
        /// ends.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen) { s_Width = width; s_Height = height; fullScreen = fullscreen; }
        internal static void Reset() { s_Width = 960; s_Height = 640; fullScreen = false; }
    }
}
