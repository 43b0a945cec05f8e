/*
 * Ranks a mission condition as important or not important; Important is 0.
 */
using UnityEngine;

public enum WbMissionConditionPriority
{
    Important,
    NotImportant
}
