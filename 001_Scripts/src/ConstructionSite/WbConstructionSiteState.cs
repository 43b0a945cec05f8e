using UnityEngine;

/// <summary>
/// Declaration order gives Pre 0, Construction 1 and Final 2.
/// </summary>
public enum WbConstructionSiteState
{
    Pre,            // Vater has to talk to character
    Construction,   // check for cargo 
    Final,          // construction site is defined or final cargo is spawned
}
