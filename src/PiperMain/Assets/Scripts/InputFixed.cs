/*
 * Forwards mouse button and scroll queries unchanged to Unity's Input class.
 */
using UnityEngine;

public static class InputFixed
{
    public static Vector2 mouseScrollDelta => Input.mouseScrollDelta;

    public static bool GetMouseButton(int button)
    {
        return Input.GetMouseButton(button);
    }

    public static bool GetMouseButtonDown(int button)
    {
        return Input.GetMouseButtonDown(button);
    }
}
