using UnityEngine;

public abstract class WbVehicleComponent: WbRestorableObject
{
    /// <summary>
    /// Public but hidden in the inspector, so these are set from code rather than in the editor.
    /// </summary>
    [HideInInspector] public WbVehicle  vehicle;
    [HideInInspector] public WbTrailer  trailer;

    private bool isInit = false;

    public bool isVehicle = true;         // at vehicle init this value is set by component - used for initSetSpawnPosChecks

}
