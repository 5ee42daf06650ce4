// Stand-in for the engine's Input: keys, mouse buttons, mouse position and axes that a caller sets.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> released = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; set; }
        public static bool multiTouchEnabled { get; set; }

        /// <summary>Presses a key or mouse button: down this frame, held until released.</summary>
        public static void Press(KeyCode key)
        {
            if (held.Add(key))
                pressed.Add(key);
        }

        /// <summary>Releases a key or mouse button: up this frame.</summary>
        public static void Release(KeyCode key)
        {
            if (held.Remove(key))
                released.Add(key);
        }

        /// <summary>Sets an axis such as "Mouse ScrollWheel" until it is set again.</summary>
        public static void SetAxis(string axisName, float value)
        {
            axes[axisName] = value;
        }

        internal static void EndFrame()
        {
            pressed.Clear();
            released.Clear();
        }

        internal static void Reset()
        {
            held.Clear();
            EndFrame();
            axes.Clear();
            mousePosition = Vector3.zero;
        }

        public static bool GetKey(KeyCode key)
        {
            return held.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return pressed.Contains(key);
        }

        public static bool GetKeyDown(string name)
        {
            // A digit string such as "1" parses as the enum value 1 here, rather than Unity's
            // Alpha1.
            return GetKeyDown((KeyCode)System.Enum.Parse(typeof(KeyCode), name.Replace(" ", ""), true));
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return released.Contains(key);
        }

        public static bool GetMouseButton(int button)
        {
            return GetKey(KeyCode.Mouse0 + button);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return GetKeyDown(KeyCode.Mouse0 + button);
        }

        public static bool GetMouseButtonUp(int button)
        {
            return GetKeyUp(KeyCode.Mouse0 + button);
        }

        public static bool anyKey
        {
            get { return held.Count > 0; }
        }

        public static bool anyKeyDown
        {
            get { return pressed.Count > 0; }
        }

        public static float GetAxis(string axisName)
        {
            float value;
            // An axis that was never set gives 0 here, whereas Unity throws ArgumentException for
            // an axis not defined in its input settings.
            return axes.TryGetValue(axisName, out value) ? value : 0f;
        }
    }
}
