using UnityEngine;

/// <summary>
/// The pointer, one for mouse and touch: the first finger when the screen is touched, else the
/// mouse's left button.
/// </summary>
public static class AInput
{
    private static Vector3 lastPos;

    public static bool Down()
    {
        return Input.touchCount > 0 ? Input.GetTouch(0).phase == TouchPhase.Began : Input.GetMouseButtonDown(0);
    }

    public static bool Up()
    {
        return Input.touchCount > 0 ? Input.GetTouch(0).phase == TouchPhase.Ended : Input.GetMouseButtonUp(0);
    }

    public static bool Pressed()
    {
        return Input.touchCount > 0 || Input.GetMouseButton(0);
    }

    /// <summary>
    /// With keepLast, a touch screen that is not touched gives where the last finger was, not the
    /// mouse's position.
    /// </summary>
    public static Vector3 ScreenPos(bool keepLast = false)
    {
        if (Input.touchCount > 0)
            lastPos = Input.GetTouch(0).position;
        else if (!keepLast || !Input.touchSupported)
            lastPos = Input.mousePosition;
        return lastPos;
    }

    /// <summary>
    /// The pointer's point in the world, seen through the camera given, or the main one.
    /// </summary>
    public static Vector3 WorldPos(Camera camera)
    {
        if (camera == null)
            camera = Camera.main;
        return camera.ScreenPointToRay(ScreenPos()).origin;
    }
}
