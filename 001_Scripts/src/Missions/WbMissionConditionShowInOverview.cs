/*
 * Controls whether a mission condition appears in the overview; Auto is 0 and so is the default.
 */
using UnityEngine;

public enum WbMissionConditionShowInOverview
{
    Auto = 0,
    Show = 1,
    Hide = 2
}
