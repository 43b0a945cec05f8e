/*
 * Categories of mission, valued 0 to 4 in order, with Undefined fixed at 99.
 */
using UnityEngine;

public enum WbMissionType
{
    Tutorial,
    Contract,
    Special, 
	Event,
    Mod,
    Undefined = 99
}
