/*
 * Steps of a mission condition, from Inactive through Active and Triggerd to Done, valued 0 to 3.
 */
using UnityEngine;

public enum WbMissionConditionState
{
    Inactive,
    Active,
    Triggerd,
    Done
}
