/*
 * Holds where the mission's foreman should be placed: a named location, a location type, or a
 * custom position and rotation. The inspector shows the custom fields only when either choice is
 * Custom. In edit mode, OnSceneGUI lets the designer drag and turn the custom spot, which is
 * stored relative to this action's transform.
 */
using UnityEngine;

/// <summary>
/// Action of Mission to load the foreman to a specific location
/// </summary>
[Description("Load the foreman of the mission to a specific location", "")]
[MissionEditorSceneGUI("OnSceneGUI")]
public class WbActionLoadForeman : WbMissionAction
{
    [Description("Location for the Foreman.\nChoose 'Mission' to use construction site of this mission as target.", "")]
    public WbLocationName locationName = WbLocationName.Undefined;
    public WbLocationType locationType = WbLocationType.Undefined;    
    [ShowIfTrue("checkCustom")]
    public Vector3 customPosition = Vector3.zero;
    [ShowIfTrue("checkCustom")]
    public Vector3 customRotation = Vector3.zero;

	public WbActionLoadForeman() : base()
	{
	}

    public bool checkCustom()
    {
        return ((locationName == WbLocationName.Custom) || (locationType == WbLocationType.Custom));
    }

	public void OnSceneGUI()
    {
        if (Application.isPlaying == true)
        {
            return;
  	    }

        // Handles appear only when the Mission name is combined with the Custom type; every other
        // combination draws nothing.
        if ((locationName == WbLocationName.Mission) && (locationType == WbLocationType.Custom))
        {
            Vector3 pos = transform.TransformPoint(customPosition);
		    Quaternion rotation = Quaternion.Euler(customRotation);

            if (WbMissionEditorHelper.isPositionToolActive() == true)
            {
 		        // The handle returns a world position, which is turned back into local space so
 		        // the spot moves with the action's object.
 		        customPosition = transform.InverseTransformPoint(WbMissionEditorHelper.positionHandle(pos, rotation));
            }
            if (WbMissionEditorHelper.isRotationToolActive() == true)
            {
			    customRotation = WbMissionEditorHelper.rotationHandle(pos, rotation).eulerAngles;         
            }

		    WbMissionEditorHelper.drawArrow(pos, rotation, 1f, WbMissionEditorColors.actionColor);
		    WbMissionEditorHelper.textHandle("Foreman", pos);
		}
    }
}
