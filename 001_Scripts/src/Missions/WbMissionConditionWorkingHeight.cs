/*
 * Chooses whether the working height of a mission condition is Auto or Custom.
 */
using UnityEngine;

public enum WbMissionConditionWorkingHeight
{
    Auto,
    Custom
}
