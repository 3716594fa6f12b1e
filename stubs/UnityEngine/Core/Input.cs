// Stand-in for Unity's UnityEngine.Input: key and mouse state that the host sets between frames
// (UnityEngine.Host.Player.PressKey / SetMouse / SetMouseButton), with per-frame Down/Up edges.
// Virtual buttons (GetButton...) are not configured and read as not pressed.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        internal static readonly HashSet<KeyCode> pendingPresses = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        internal static readonly bool[] mouseWanted = new bool[3];
        static readonly bool[] mouseHeld = new bool[3], mouseDown = new bool[3], mouseUp = new bool[3];
        internal static Vector3 mousePos;

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);

        public static bool GetButton(string buttonName) => false;
        public static bool GetButtonDown(string buttonName) => false;
        public static bool GetButtonUp(string buttonName) => false;

        public static Vector3 mousePosition => mousePos;
        public static bool GetMouseButton(int button) => button >= 0 && button < 3 && mouseHeld[button];
        public static bool GetMouseButtonDown(int button) => button >= 0 && button < 3 && mouseDown[button];
        public static bool GetMouseButtonUp(int button) => button >= 0 && button < 3 && mouseUp[button];

        // Start of a frame: keys pressed last frame come up, keys pressed since go down; mouse edges from the wanted state.
        internal static void NextFrame()
        {
            down.Clear();
            up.Clear();
            up.UnionWith(held);
            held.Clear();
            foreach (var k in pendingPresses) { down.Add(k); held.Add(k); up.Remove(k); }
            pendingPresses.Clear();
            for (int b = 0; b < 3; b++)
            {
                mouseDown[b] = mouseWanted[b] && !mouseHeld[b];
                mouseUp[b] = !mouseWanted[b] && mouseHeld[b];
                mouseHeld[b] = mouseWanted[b];
            }
        }

        internal static void Reset()
        {
            pendingPresses.Clear(); held.Clear(); down.Clear(); up.Clear();
            for (int b = 0; b < 3; b++) mouseWanted[b] = mouseHeld[b] = mouseDown[b] = mouseUp[b] = false;
            mousePos = default;
        }
    }
}
