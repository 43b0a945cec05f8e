using UnityEngine;

[System.Serializable]
public enum WbBuildingType
{
    Undefined            = 0,
    Residential_Normal   = 1,
    Industrial           = 2,
    Office               = 3,
    HolidayPark          = 4,
    Apartment            = 5,
    City                 = 6,
    School               = 7,
    Sports               = 8,
    Residential_HighClass= 9,
    Residential_Village  = 10,
    Training             = 11,
    DevelopmentArea      = 12,
    Gatekeeper_Industrial= 13,
    Gatekeeper_DevelopmentArea = 14,
    Gatekeeper_HollywoodHills  = 15,
    SchoolSports          = 16,
    Pool                  = 17,
    Stadium               = 18,
    Steam                 = 19,
    Gatekeeper_Hotel      = 20,
    Bridge                = 21,
    WindTurbine           = 22
}
