// Stand-in for UnityEngine.Input and KeyCode (Unity engine): key, mouse button and scroll state that the host sets between frames.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Only a few of Unity's key codes exist here, with the same numeric values Unity gives them.
    /// </summary>
    public enum KeyCode
    {
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        LeftShift = 304,
        Mouse0 = 323, Mouse1, Mouse2,
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();

        public static Vector2 mouseScrollDelta { get; private set; }

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);

        public static void StandInSetKey(KeyCode key, bool held)
        {
            if (held && Input.held.Add(key))
            {
                pressed.Add(key);
            }
            else if (!held)
            {
                Input.held.Remove(key);
            }
        }

        public static void StandInSetScroll(Vector2 delta)
        {
            mouseScrollDelta = delta;
        }

        internal static void EndFrame()
        {
            pressed.Clear();
            mouseScrollDelta = Vector2.zero;
        }

        internal static void Reset()
        {
            held.Clear();
            EndFrame();
        }
    }
}
