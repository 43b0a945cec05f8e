/*
 * Controls how a mission condition appears among objectives; Auto is 0 and so is the default.
 */
using UnityEngine;

public enum WbMissionConditionShowInObjective
{
    Auto = 0,
    Show = 1,
    Hide = 2,
    Silent = 3,
}
