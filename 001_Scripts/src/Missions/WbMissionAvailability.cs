/*
 * Marks a mission as unavailable, available or new, valued 0 to 2.
 */
using UnityEngine;

public enum WbMissionAvailability
{
    Unavailable,
    Available,
    New
}
