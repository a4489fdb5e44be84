// Stand-in for the Unity engine's input: the host sets keys, mouse buttons, scroll and mouse axes
// before a frame, and the per-frame presses clear when the frame ends.
using System.Collections.Generic;

namespace UnityEngine
{
    // Unity's numbers for the codes the game relies on.
    public enum KeyCode
    {
        None = 0, Escape = 27, Space = 32,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        LeftShift = 304, LeftControl = 306,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
        JoystickButton0 = 330,
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> held = new(), down = new();
        private static readonly Dictionary<string, float> axes = new();
        public static Vector2 mouseScrollDelta;

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static float GetAxisRaw(string axis) => axes.GetValueOrDefault(axis);

        // Host side: a key or mouse button going down or up, and the mouse's motion this frame.
        public static void SetKey(KeyCode key, bool pressed)
        {
            if (!pressed) held.Remove(key);
            else if (held.Add(key)) down.Add(key);
        }

        public static void SetAxis(string axis, float value) => axes[axis] = value;

        internal static void EndFrame()
        {
            down.Clear();
            axes.Clear();
            mouseScrollDelta = default;
        }
    }
}
