/*
 * Lists the kinds of construction kit part, valued 0 to 5 in order.
 */
using UnityEngine;

public enum WbConstructionKitType
{
    Element,
    Wall,
    Window,
    Roof,
    Door,
    WindowDoor
}
