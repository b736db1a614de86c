// Stand-in for Unity's Input: no device is attached, so every key is up and every axis is 0 until a caller presses keys, sets axes or plugs joysticks in.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        // Held keys; the value is the frame that first saw the press (-1 until one looks), so GetKeyDown is true for one frame.
        static readonly Dictionary<KeyCode, int> held = new Dictionary<KeyCode, int>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static string[] joysticks = new string[0];

        public static Vector2 mouseScrollDelta { get; set; }

        // Each play session starts with nothing pressed and no joystick plugged in.
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void Release()
        {
            held.Clear();
            axes.Clear();
            joysticks = new string[0];
            mouseScrollDelta = Vector2.zero;
        }

        // A button of joystick k (JoystickkButtonN) is also button N of any joystick (JoystickButtonN), as in Unity.
        public static void SetKey(KeyCode key, bool down)
        {
            if (!down) held.Remove(key);
            else if (!held.ContainsKey(key)) held[key] = -1;
            int button = key - KeyCode.Joystick1Button0;
            if (button >= 0 && button < 160) SetKey(KeyCode.JoystickButton0 + button % 20, down);
        }

        // The names of the joysticks plugged in, by slot; "" is an unplugged slot.
        public static void SetJoystickNames(params string[] names) => joysticks = names;

        public static void SetAxis(string axisName, float value) => axes[axisName] = value;

        public static bool GetKey(KeyCode key) => held.ContainsKey(key);

        public static bool GetKeyDown(KeyCode key)
        {
            if (!held.TryGetValue(key, out int frame)) return false;
            if (frame < 0) held[key] = frame = Time.frameCount;
            return frame == Time.frameCount;
        }

        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0f;

        public static bool GetButton(string buttonName) => false;

        public static string[] GetJoystickNames() => (string[])joysticks.Clone();
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }
}
