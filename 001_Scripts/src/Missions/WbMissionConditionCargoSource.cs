/*
 * Options for the cargo source of a mission condition: Auto, Hide or Custom.
 */
using UnityEngine;

public enum WbMissionConditionCargoSource
{
    Auto,
    Hide,
    Custom
}
