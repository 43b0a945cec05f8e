/*
 * Records the confirmation choice of a mission condition: none, accept or decline.
 */
using UnityEngine;

public enum WbMissionConditionConfirmAction
{
    None,
    Accept,
    Decline
}
