// Stand-in for Unity's Input: keys are held or released by the host (Play) or a test, not by a keyboard.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly HashSet<KeyCode> Held = new HashSet<KeyCode>();
        private static HashSet<KeyCode> _thisFrame = new HashSet<KeyCode>();
        private static HashSet<KeyCode> _lastFrame = new HashSet<KeyCode>();

        /// <summary>Holds or releases a key from the next frame on (stand-in only).</summary>
        public static void SetKey(KeyCode key, bool down)
        {
            if (down) Held.Add(key);
            else Held.Remove(key);
        }

        public static bool GetKey(KeyCode key) => _thisFrame.Contains(key);

        public static bool GetKeyDown(KeyCode key) => _thisFrame.Contains(key) && !_lastFrame.Contains(key);

        internal static void BeginFrame()
        {
            _lastFrame = _thisFrame;
            _thisFrame = new HashSet<KeyCode>(Held);
        }

        internal static void Reset()
        {
            Held.Clear();
            _thisFrame.Clear();
            _lastFrame.Clear();
        }
    }

    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, RightArrow, LeftArrow,
        RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
    }
}
