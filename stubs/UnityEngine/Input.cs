// Stand-in for Unity's Input (UnityEngine): there is no input device here: no key is pressed, no
// finger touches, no axis moves and the mouse stays at the screen's corner.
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

        public static bool GetKeyDown(KeyCode key)
        {
            return false;
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return false;
        }
    }
}
