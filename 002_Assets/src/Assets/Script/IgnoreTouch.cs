/*
 * Returning false from the raycast filter lets touches pass through this element.
 */
using UnityEngine;
using UnityEngine.UI;
using VelriNex;

public class IgnoreTouch : ButtonNavi, ICanvasRaycastFilter
{
    public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
    {
        return false;
    }
}
