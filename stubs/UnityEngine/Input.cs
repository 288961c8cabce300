// Stand-in for UnityEngine.Input and KeyCode (Unity engine): keys fed by Engine.PressKey.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Pause = 19, Escape = 27, Space = 32, Delete = 127,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
    }

    // A key pressed with Engine.PressKey is down (GetKeyDown, GetKey) during the next frame and up
    // (GetKeyUp) during the one after.
    public static class Input
    {
        internal static HashSet<KeyCode> pending = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(),
            up = new HashSet<KeyCode>(), released = new HashSet<KeyCode>();

        /// <summary>
        /// GetKey is true only during the one frame after Engine.PressKey, the same as GetKeyDown;
        /// Unity's GetKey stays true on every frame while the key is held down.
        /// </summary>
        public static bool GetKey(KeyCode key) => down.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);

        internal static void BeginFrame()
        {
            (up, released) = (released, up);
            released.Clear();
            (down, pending) = (pending, down);
            pending.Clear();
        }
        internal static void EndFrame()
        {
            (released, down) = (down, released);
            down.Clear();
        }
        internal static void Reset()
        {
            pending.Clear(); down.Clear(); up.Clear(); released.Clear();
        }
    }
}
