/*
 * Says when a mission object ends: on condition trigger or end, submission end or mission end, or
 * KeepAlive at 99.
 */
using UnityEngine;

public enum WbMissionObjectLifespan
{
    OnConditionTriggered,
    OnConditionEnd,
    OnSubMissionEnd,
    OnMissionEnd,
    KeepAlive = 99
}
