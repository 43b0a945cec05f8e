/*
 * Operations that can be applied to a mission, with explicit values 0 to 4.
 */
using UnityEngine;

public enum WbMissionOperation
{
    Undefined   = 0,
    Abort       = 1,
    Restart     = 2,
    Finish      = 3,
    Worker      = 4
}
