/*
 * Tracks a mission action as waiting, started or ended, valued 0 to 2.
 */
using UnityEngine;

public enum WbMissionActionState
{
    Wait,
    Started,
    Ended
}
