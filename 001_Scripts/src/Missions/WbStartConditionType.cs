/*
 * Kinds of mission start condition, valued 0 to 5 in the order declared.
 */
using UnityEngine;

public enum WbStartConditionType
{
    None,
    StartImmediately,
    IsMissionFinished,
    IsVehicleAvailable,
	ExperiencePoints,
	AreVehiclesAvailable
}
