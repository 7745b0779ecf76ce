// Stand-in for UnityEngine.Input, Touch and TouchPhase (the Unity engine is not rebuilt here): no
// device is read. A host or a test presses keys, mouse buttons and touches the screen through the
// stand-in calls at the end of the class; each change takes effect on the next frame EngineLoop
// runs (Time.frameCount + 1). GetKeyDown/GetKeyUp and a touch's Began/Moved/Ended phases are seen
// during exactly that frame; held keys and touches stay until released. The state is worked out
// from Time.frameCount when read, so no per-frame hook is needed; it is cleared by ResetInputAxes
// and when the clock goes back (EngineLoop.Reset).
using System;
using System.Collections.Generic;
using System.Linq;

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
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        sealed class Finger
        {
            public int Id;
            public int Began;
            public int Ended = int.MaxValue;
            public readonly List<KeyValuePair<int, Vector2>> Positions = new List<KeyValuePair<int, Vector2>>();
        }

        static readonly Dictionary<KeyCode, int> s_DownFrame = new Dictionary<KeyCode, int>();
        static readonly Dictionary<KeyCode, int> s_UpFrame = new Dictionary<KeyCode, int>();
        static readonly List<Finger> s_Fingers = new List<Finger>();
        static Vector2 s_Scroll;
        static int s_ScrollFrame = -1;
        static int s_LastFrame;

        public static Vector3 mousePosition { get; private set; }
        public static bool touchSupported { get { return true; } }
        public static bool multiTouchEnabled { get; set; } = true;

        static int Now
        {
            get
            {
                if (Time.frameCount < s_LastFrame) { ResetInputAxes(); }
                s_LastFrame = Time.frameCount;
                return s_LastFrame;
            }
        }

        // Keys and mouse buttons

        public static bool GetKey(KeyCode key)
        {
            int now = Now;
            return s_DownFrame.TryGetValue(key, out int down) && down <= now && !IsReleased(key, down, now);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return s_DownFrame.TryGetValue(key, out int down) && down == Now;
        }

        public static bool GetKeyUp(KeyCode key)
        {
            int now = Now;
            return s_UpFrame.TryGetValue(key, out int up) && up == now && s_DownFrame.TryGetValue(key, out int down) && down <= up;
        }

        public static bool GetKey(string name) { return GetKey(KeyFromName(name)); }
        public static bool GetKeyDown(string name) { return GetKeyDown(KeyFromName(name)); }
        public static bool GetKeyUp(string name) { return GetKeyUp(KeyFromName(name)); }

        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

        public static bool anyKey { get { return s_DownFrame.Keys.ToList().Any(GetKey); } }
        public static bool anyKeyDown { get { return s_DownFrame.Keys.ToList().Any(GetKeyDown); } }

        static bool IsReleased(KeyCode key, int down, int now)
        {
            return s_UpFrame.TryGetValue(key, out int up) && up >= down && up <= now;
        }

        static KeyCode KeyFromName(string name)
        {
            string n = (name ?? string.Empty).ToLowerInvariant();
            if (n.Length == 1 && n[0] >= 'a' && n[0] <= 'z') { return KeyCode.A + (n[0] - 'a'); }
            if (n.Length == 1 && n[0] >= '0' && n[0] <= '9') { return KeyCode.Alpha0 + (n[0] - '0'); }
            switch (n)
            {
                case "space": return KeyCode.Space;
                case "return": return KeyCode.Return;
                case "escape": return KeyCode.Escape;
                case "backspace": return KeyCode.Backspace;
                case "tab": return KeyCode.Tab;
                case "delete": return KeyCode.Delete;
                case "up": return KeyCode.UpArrow;
                case "down": return KeyCode.DownArrow;
                case "left": return KeyCode.LeftArrow;
                case "right": return KeyCode.RightArrow;
                case "left shift": return KeyCode.LeftShift;
                case "right shift": return KeyCode.RightShift;
                case "left ctrl": return KeyCode.LeftControl;
                case "right ctrl": return KeyCode.RightControl;
                case "left alt": return KeyCode.LeftAlt;
                case "right alt": return KeyCode.RightAlt;
                case "mouse 0": return KeyCode.Mouse0;
                case "mouse 1": return KeyCode.Mouse1;
                case "mouse 2": return KeyCode.Mouse2;
            }
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }

        // Axes: the arrow keys and WASD, and the scroll wheel, as Unity's default input settings.

        public static float GetAxis(string axisName) { return GetAxisRaw(axisName); }

        public static float GetAxisRaw(string axisName)
        {
            switch (axisName)
            {
                case "Horizontal":
                    return (GetKey(KeyCode.RightArrow) || GetKey(KeyCode.D) ? 1f : 0f) - (GetKey(KeyCode.LeftArrow) || GetKey(KeyCode.A) ? 1f : 0f);
                case "Vertical":
                    return (GetKey(KeyCode.UpArrow) || GetKey(KeyCode.W) ? 1f : 0f) - (GetKey(KeyCode.DownArrow) || GetKey(KeyCode.S) ? 1f : 0f);
                case "Mouse ScrollWheel":
                    return mouseScrollDelta.y;
                case "Mouse X":
                case "Mouse Y":
                    return 0f;
            }
            throw new ArgumentException("Input Axis " + axisName + " is not setup.");
        }

        public static Vector2 mouseScrollDelta
        {
            get { return s_ScrollFrame == Now ? s_Scroll : Vector2.zero; }
        }

        // Touches

        public static Touch[] touches
        {
            get
            {
                int now = Now;
                s_Fingers.RemoveAll(f => f.Ended < now);
                return s_Fingers.Where(f => f.Began <= now).Select(f => TouchAt(f, now)).ToArray();
            }
        }

        public static int touchCount { get { return touches.Length; } }

        public static Touch GetTouch(int index)
        {
            Touch[] all = touches;
            if (index < 0 || index >= all.Length)
            {
                throw new ArgumentException("Index out of bounds.");
            }
            return all[index];
        }

        static Touch TouchAt(Finger f, int now)
        {
            List<KeyValuePair<int, Vector2>> seen = f.Positions.Where(p => p.Key <= now).ToList();
            Vector2 position = seen[seen.Count - 1].Value;
            List<KeyValuePair<int, Vector2>> before = seen.Where(p => p.Key < now).ToList();
            bool moved = f.Began < now && before.Count > 0 && seen.Count > before.Count;
            TouchPhase phase = f.Began == now ? TouchPhase.Began
                : f.Ended == now ? TouchPhase.Ended
                : moved ? TouchPhase.Moved : TouchPhase.Stationary;
            return new Touch
            {
                fingerId = f.Id,
                position = position,
                deltaPosition = moved ? position - before[before.Count - 1].Value : Vector2.zero,
                deltaTime = Time.deltaTime,
                tapCount = 1,
                phase = phase
            };
        }

        /// <summary>Unity's reset of the input state; here it also drops every queued stand-in input.</summary>
        public static void ResetInputAxes()
        {
            s_DownFrame.Clear();
            s_UpFrame.Clear();
            s_Fingers.Clear();
            s_ScrollFrame = -1;
            s_LastFrame = Time.frameCount;
        }

        // Stand-in input: what a host or a test does with the devices. Each takes effect on the next frame.

        /// <summary>Holds the key down from the next frame until ReleaseKey.</summary>
        public static void PressKey(KeyCode key)
        {
            s_DownFrame[key] = Now + 1;
        }

        public static void ReleaseKey(KeyCode key)
        {
            s_UpFrame[key] = Now + 1;
        }

        /// <summary>Presses the key for one frame: down on the next frame, up on the one after.</summary>
        public static void TapKey(KeyCode key)
        {
            PressKey(key);
            s_UpFrame[key] = Now + 2;
        }

        public static void PressMouseButton(int button) { PressKey(KeyCode.Mouse0 + button); }
        public static void ReleaseMouseButton(int button) { ReleaseKey(KeyCode.Mouse0 + button); }

        public static void SetMousePosition(Vector2 position) { mousePosition = position; }

        /// <summary>Scrolls the mouse wheel by delta during the next frame.</summary>
        public static void Scroll(Vector2 delta)
        {
            s_Scroll = delta;
            s_ScrollFrame = Now + 1;
        }

        /// <summary>Puts a finger down at position on the next frame (phase Began).</summary>
        public static void BeginTouch(int fingerId, Vector2 position)
        {
            int next = Now + 1;
            s_Fingers.RemoveAll(f => f.Id == fingerId);
            Finger finger = new Finger { Id = fingerId, Began = next };
            finger.Positions.Add(new KeyValuePair<int, Vector2>(next, position));
            s_Fingers.Add(finger);
        }

        /// <summary>Moves a finger that is down to position on the next frame (phase Moved).</summary>
        public static void MoveTouch(int fingerId, Vector2 position)
        {
            int next = Now + 1;
            Finger finger = s_Fingers.FirstOrDefault(f => f.Id == fingerId && f.Ended == int.MaxValue);
            if (finger == null)
            {
                throw new InvalidOperationException("Finger " + fingerId + " is not down.");
            }
            finger.Positions.RemoveAll(p => p.Key == next && next != finger.Began);
            finger.Positions.Add(new KeyValuePair<int, Vector2>(next, position));
        }

        /// <summary>Lifts a finger on the next frame (phase Ended).</summary>
        public static void EndTouch(int fingerId)
        {
            Finger finger = s_Fingers.FirstOrDefault(f => f.Id == fingerId && f.Ended == int.MaxValue);
            if (finger != null) { finger.Ended = Math.Max(Now + 1, finger.Began + 1); }
        }
    }
}
