/*
 * Lets a GameObject point to a WbCargoObject through one serialized field.
 */
using UnityEngine;

public class WbCombinedCargoObjectCargoReference : MonoBehaviour
{
    public WbCargoObject cargoObject;
}
