/*
 * Lists what a location event concerns: a vehicle, cargo or a character, or Undefined at 99.
 */
using UnityEngine;

public enum WbLocationEventType
{
    Vehicle,
    Cargo,
    Character,

    Undefined   = 99,
}
