/*
 * Kinds of location, valued 0 to 9, with Undefined and Custom fixed at 99 and 100.
 */
using UnityEngine;

public enum WbLocationType
{
    Homebase,
    MaterialsTrader,
    Harbour,
    TrainStation,
    VehicleTrader,
    WallFactory,
    SteelFactory,
    NurseryGarden,
    Sandbox,
    Sawmill,

    Undefined           = 99,
    Custom              = 100
}
