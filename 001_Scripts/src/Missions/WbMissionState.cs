using UnityEngine;

/// <summary>
/// Values 0 to 5 follow declaration order; NotAvailable is the default.
/// </summary>
public enum WbMissionState
{
    NotAvailable,   // Vater has to talk to an character to get the mission
    Inactive,       // Wait for start conditions
    Active,         // waiting for objectives
    Done,           // mission passed 
    NotChoosen,     // another option is active or done
    Aborted         // mission was aborted
}
