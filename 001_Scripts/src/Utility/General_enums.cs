/// <summary>
/// Holds small shared enumerations for axes, fill direction and display, DLC content, layers, money
/// colouring, trigger direction, platform, spawn area size, bulk and vehicle types, player levels,
/// serialization method and character state. Several of them depend on their numbers. WbLayer
/// follows Unity's layer indices, WbPlayerLevel's implicit values equal the level number, and
/// WbVehicleBulkType repeats the names and numbers of WbCargoBulkType, so an int cast between the
/// two keeps the meaning.
/// </summary>
public enum WbAxis
{
    X,
    Y,
    Z,
    None
}

public enum WbConditionFillStateDirection
{
    FillUp,
    UnLoad
}

public enum WbDLCContent
{
    None = 0,
    DLC1 = 1,
    DLC2 = 2,
    DLC3 = 3,

    CONTENT_UPDATE1 = 4,
    HOSPITAL = 5

}

public enum WbFillStateDisplayType
{
    Off = 0,
    Percent = 1, 
    CubicMeter = 2
}

/// <summary>
/// These values are layer indices, which Unity allows from 0 to 31, and not bit masks; a mask for
/// Earth therefore needs 1 &lt;&lt; 17.
/// </summary>
public enum WbLayer
{
    Default = 0,
    TransparentFX = 1,
    IgnoreRaycast = 2,
    Water = 4,
    UI = 5,
    GUI = 8,
    VehicleTrigger = 9,         // Discontinued
    IgnoreEarth = 10,
    HookTrigger = 11,
    CargoLoadingTrigger = 12,   // Discontinued
    Coupling = 13,
    VehicleParts = 14,
    CharacterTrigger = 15,      // Discontinued
    ShovelLayer = 16,
    Earth = 17,
    LocationTrigger = 18,
    CargoTrigger = 19,
    NPCTrigger = 20,
    VehicleComponentPlayer01 = 21,
    navMesh = 22,
    navMeshObstacles = 23,
    VehicleComponentPlayer02 = 24,
    VehicleComponentPlayer03 = 25,
    VehicleComponentPlayer04 = 26,
    EarthCollision = 27,
    VehicleComponentPlayer00 = 28,
    SweepTest = 29,             // Discontinued
    ShovelCollision = 30,
}

public enum WbMoneyColorMode
{
    Disabled = 0,
    Auto = 1,
    Positive = 2,
    Negative = 3
}

public enum WbTriggerDirection
{
    OnEnter = 0,
    OnExit = 1
}

public enum WbPlatform
{
    Win = 0,
    Mac = 1,
    Linux = 2,
    Unknown = 3
}

public enum WbSpawnAreaSize
{
    Small = 0,
    Medium = 1,
    Large = 2,
    Vehicle = 3
}

public enum WbVehicleBulkType
{
    None = 0,
    Earth = 1,
    Concrete = 2
}

public enum WbVehicleType
{
    Truck,
    HingeJoint,
    TrackDrive,
    Static
}

/// <summary>
/// Level00 to Level20 take the implicit values 0 to 20, so casting to int gives the level number;
/// for example, Level07 is 7.
/// </summary>
public enum WbPlayerLevel
{
    Level00,
    Level01,
    Level02,
    Level03,
    Level04,
    Level05,
    Level06,
    Level07,
    Level08,
    Level09,
    Level10,
    Level11,
    Level12,
    Level13,
    Level14,
    Level15,
    Level16,
    Level17,
    Level18,
    Level19,
    Level20
}

public enum WbSerializeMethod
{
    Text,
    Binary,
    Both
}


public enum WbCharacterState
{
	OnFoot,
	InCar,
	Passenger,
	Always,
	Debug
}
