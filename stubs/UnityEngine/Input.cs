// Stand-in of the Unity engine: Input, fed by the host (touches, mouse, keys, axes, acceleration, gyro).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, Mouse0 = 323, Mouse1 = 324 }

    public class Gyroscope {
        public bool enabled { get; set; }
        public float updateInterval { get; set; }
        public Vector3 rotationRate { get; set; }
        public Vector3 gravity { get; set; }
    }

    public static class Input {
        static readonly List<Touch> touchList = new List<Touch>();
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly bool[] mouse = new bool[3], mouseDown = new bool[3];
        public static Vector3 acceleration { get; set; } = new Vector3(0f, 0f, -1f);
        public static Gyroscope gyro { get; private set; } = new Gyroscope();
        public static Vector3 mousePosition { get; set; }

        public static int touchCount { get { return touchList.Count; } }
        public static Touch[] touches { get { return touchList.ToArray(); } }
        public static bool anyKey { get { return held.Count > 0 || touchList.Count > 0 || mouse.Any(m => m); } }
        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetMouseButton(int button) { return mouse[button]; }
        public static bool GetMouseButtonDown(int button) { return mouseDown[button]; }
        /// <summary>
        /// An axis that was never set returns 0 here, whereas Unity throws an ArgumentException for
        /// an axis name that is not set up in its input settings.
        /// </summary>
        public static float GetAxis(string axisName) { return axes.TryGetValue(axisName, out float v) ? v : 0f; }

        // The host's side: what a device would report.
        public static void SetAxis(string axisName, float value) { axes[axisName] = value; }
        public static void SetKey(KeyCode key, bool pressed) {
            if (pressed && held.Add(key)) down.Add(key);
            if (!pressed) held.Remove(key);
        }
        public static void SetMouseButton(int button, bool pressed, Vector3 position) {
            if (pressed && !mouse[button]) mouseDown[button] = true;
            mouse[button] = pressed;
            mousePosition = position;
        }
        /// A finger touches, moves to, or leaves (up) the screen; its phase follows as a device reports it.
        public static void SetTouch(int fingerId, Vector2 position, bool up = false) {
            int i = touchList.FindIndex(t => t.fingerId == fingerId);
            if (i < 0) {
                if (!up) touchList.Add(new Touch { fingerId = fingerId, position = position, phase = TouchPhase.Began });
                return;
            }
            Touch t0 = touchList[i];
            // deltaTime is never set, so every touch reports 0, while Unity gives the seconds
            // since the touch last changed.
            touchList[i] = new Touch { fingerId = fingerId, position = position, deltaPosition = position - t0.position,
                phase = up ? TouchPhase.Ended : (position == t0.position ? TouchPhase.Stationary : TouchPhase.Moved) };
        }

        internal static void EndFrame() {
            down.Clear();
            for (int b = 0; b < 3; b++) mouseDown[b] = false;
            touchList.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < touchList.Count; i++) {
                Touch t = touchList[i];
                if (t.phase == TouchPhase.Began || t.phase == TouchPhase.Moved) { t.phase = TouchPhase.Stationary; t.deltaPosition = Vector2.zero; touchList[i] = t; }
            }
        }
        internal static void Reset() {
            touchList.Clear(); held.Clear(); down.Clear(); axes.Clear();
            for (int b = 0; b < 3; b++) mouse[b] = mouseDown[b] = false;
            acceleration = new Vector3(0f, 0f, -1f);
            gyro = new Gyroscope();
        }
    }
}
