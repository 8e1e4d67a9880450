// Stand-in for the Unity engine: Input (touches and keys the host delivers through EngineHost).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
    }

    public static class Input
    {
        static readonly List<Touch> touchList = new List<Touch>();
        static readonly HashSet<int> endAfterFrame = new HashSet<int>();
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), pressed = new HashSet<KeyCode>(), releaseAfterFrame = new HashSet<KeyCode>();

        public static int touchCount { get { return touchList.Count; } }
        public static Touch GetTouch(int index) { return touchList[index]; }

        public static bool GetKey(KeyCode key) { return held.Contains(key); }

        internal static void TouchBegin(int fingerId, Vector2 position)
        {
            touchList.RemoveAll(touch => touch.fingerId == fingerId);
            touchList.Add(new Touch { fingerId = fingerId, position = position, phase = TouchPhase.Began });
        }

        internal static void TouchMove(int fingerId, Vector2 position)
        {
            int i = touchList.FindIndex(touch => touch.fingerId == fingerId);
            if (i < 0) return;
            var moved = touchList[i];
            moved.position = position;
            if (moved.phase != TouchPhase.Began) moved.phase = TouchPhase.Moved;
            touchList[i] = moved;
        }

        /// <summary>A touch that began since the last frame is still reported as Began once, then as Ended.</summary>
        internal static void TouchEnd(int fingerId)
        {
            int i = touchList.FindIndex(touch => touch.fingerId == fingerId);
            if (i < 0) return;
            if (touchList[i].phase == TouchPhase.Began) { endAfterFrame.Add(fingerId); return; }
            var ended = touchList[i];
            ended.phase = TouchPhase.Ended;
            touchList[i] = ended;
        }

        internal static void KeyDown(KeyCode key)
        {
            releaseAfterFrame.Remove(key);
            if (held.Add(key)) pressed.Add(key);
        }

        internal static void KeyUp(KeyCode key)
        {
            if (pressed.Contains(key)) { releaseAfterFrame.Add(key); return; }
            held.Remove(key);
        }

        internal static void EndFrame()
        {
            touchList.RemoveAll(touch => touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled);
            for (int i = 0; i < touchList.Count; i++)
            {
                var touch = touchList[i];
                touch.phase = endAfterFrame.Remove(touch.fingerId) ? TouchPhase.Ended : TouchPhase.Stationary;
                touchList[i] = touch;
            }
            pressed.Clear();
            foreach (var key in releaseAfterFrame) held.Remove(key);
            releaseAfterFrame.Clear();
        }

        internal static void Reset()
        {
            touchList.Clear();
            endAfterFrame.Clear();
            held.Clear();
            pressed.Clear();
            releaseAfterFrame.Clear();
        }
    }
}
