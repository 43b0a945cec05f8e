/*
 * Writes a navigation target into condition's target fields when the action runs. targetType only
 * decides which of the name, type or position fields the inspector shows; setNavigationTarget
 * copies all three as they stand.
 */
using UnityEngine;

/// <summary>
/// Action of Missions to set a target for the navigation system.
/// </summary>
[Description("Set a target for the navigation system", "")]
public class WbActionSetNavigationTarget : WbMissionAction
{
    public enum WbNavigationTarget
    {
        LocationName,
        LocationType,
        CustomLocation
    }
	
    public WbNavigationTarget targetType;
    
    [ShowIfTrue("showName")]
    public WbLocationName targetLocationName = WbLocationName.Mission;
    
    [ShowIfTrue("showType")]
    public WbLocationType targetLocationType = WbLocationType.Undefined;
    
    [ShowIfTrue("showCustom")]
    public Vector3 targetLocationPosition = Vector3.zero;
    
    public bool overrideExistingTarget = true;

	public WbActionSetNavigationTarget() : base()
	{

	}
	
	public override bool doAction()
	{
		setNavigationTarget();
		return true;
	}

    public void setNavigationTarget()
    {
        // An existing target is kept only when overriding is off and the condition already has a
        // location name other than Undefined.
        if (overrideExistingTarget || condition.targetLocationName == WbLocationName.Undefined)
        {
            condition.targetLocationName = targetLocationName;
            condition.targetLocationType = targetLocationType;
            condition.targetLocationPosition = targetLocationPosition;
        }
    }
	
	public bool showCustom()
	{
		return (targetType == WbNavigationTarget.CustomLocation);
	}
	
	public bool showType()
	{
		return (targetType == WbNavigationTarget.LocationType);
	}
	
	public bool showName()
	{
		return (targetType == WbNavigationTarget.LocationName);
	}
}
