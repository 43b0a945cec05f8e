using UnityEngine;

/// <summary>
/// Action of Missions to set the current selected Concrete- or Bulk-Vehicles fill-level
/// </summary>
[Description("Set the Fill-State of the current selected Concrete- or Bulk-Vehicle", "")]
public class WbActionSetFillLevel : WbMissionAction
{
    [Description("The new Fill-Level of the current selected Concrete- or Bulk-Vehicle", "")]
    [MissionEditorFieldName("Fill Level")]
    public float fillLevel = 1.0f;

	public WbActionSetFillLevel() : base()
	{
		
	}
	
	public override bool doAction()
	{
		// This always reports completion immediately.
		return true;
	}
}
