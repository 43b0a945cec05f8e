/*
 * Names each game location. Implicit values run from 0 to 13, and Mission, Undefined and Custom
 * are fixed at 98, 99 and 100.
 */
using UnityEngine;

public enum WbLocationName
{
    HomebaseVillage,
    HomebaseCity,
    HarbourCity,
    TrainStationVillage,
    TrainStationCity,
    MaterialsTraderVillage,
    MaterialsTraderCity,
    VehicleTraderCity,
    WallFactoryCity,
    SteelFactoryCity,
    NurseryGardenVillage,
    Sandbox,
    SawmillVillage,
    SawmillCity,

    Mission             = 98,

    Undefined           = 99,
    Custom              = 100
}
