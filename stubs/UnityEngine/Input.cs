// Stand-in for Unity's Input (UnityEngine): there is no input device here: no finger touches, no
// axis moves and the mouse stays at the screen's corner. A key is pressed only by the host
// (EngineLoop.PressKey): down in the next frame, up in the one after.
using System;

namespace UnityEngine
{
    public static partial class Input
    {
        public static int touchCount
        {
            get { return 0; }
        }

        public static Vector3 mousePosition
        {
            get { return Vector3.zero; }
        }

        public static Touch GetTouch(int index)
        {
            throw new ArgumentException("Index out of bounds.");
        }

        public static float GetAxis(string axisName)
        {
            return 0f;
        }

        internal static KeyCode s_PressedKey;
        internal static int s_PressedFrame = -1;

        public static bool GetKeyDown(KeyCode key)
        {
            return key == s_PressedKey && Time.frameCount == s_PressedFrame;
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return key == s_PressedKey && Time.frameCount == s_PressedFrame + 1;
        }
    }
}
