/*
 * Chooses whether the experience value of a submission is Auto or Custom.
 */
using UnityEngine;

public enum WbSubMissionSetExperience
{
    Auto = 0,
    Custom
}
