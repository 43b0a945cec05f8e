/*
 * Enumerations that classify cargo by bulk material, frame, transport mode and object kind. The
 * explicit numbers leave gaps: WbCargoObjectType has no 3, and three of these types put Undefined
 * at 99.
 */
using UnityEngine;

public enum WbCargoBulkType
{
    None = 0,
    Earth = 1,
    Concrete = 2

}

public enum WbCargoFrameType
{
    None                = 0,
    Walls               = 1,

    Undefined           = 99,
}

public enum WbCargoTransportType
{
    /// <summary>
    /// None is 1, so the default or zero value of this type is not a named member.
    /// </summary>
    None                = 1,
    Trailer             = 2,
    TrailerFrame        = 3,
    Undefined           = 99,
}

public enum WbCargoObjectType
{
    Standard            = 0,
    Wall                = 1,
    SteelRoof           = 2,
    WoodRoof            = 4,

    CrawlerCranePart    = 5,
    MissionObject       = 6,

    Undefined           = 99,
    Custom              = 100
}
