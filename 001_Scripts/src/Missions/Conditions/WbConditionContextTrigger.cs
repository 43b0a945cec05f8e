/*
 * Makes a mission condition that is met once its trigger has been activated, either locally
 * through setTriggerActivated or from another player through remoteSetTriggerActivated. Its
 * description is built by formatting a text key, translated unless marked pre-translated, with a
 * variable that is treated the same way. The navigation target comes from the location name,
 * location type and custom position. In the editor, scene handles let the designer move the custom
 * position and resize the radius when the location is Mission with a Custom type.
 */
using System.Collections.Generic;
using UnityEngine;

[Description("Trigger the player has to go to.", ""), MissionEditorSceneGUI("OnSceneGUI")]
public class WbConditionContextTrigger : WbMissionCondition
{
    #region Variables
    /// <summary>
    /// Format string, or a text key for one; placeholder indices 0 to 3 let getDataDescription
    /// rebuild the text from stored values.
    /// </summary>
    [ConditionDescriptionPlaceHolder(0), LanguageID, ShowSpecialIfTrue("blockDescriptionInput"), Description("Example:\n1.) 'talkTo' + 'foreman' (both not preTranslated) = 'Talk to foreman' in each language\n2.) 'talkTo' + 'Hape' (with variable preTranslated) = 'Talk to Hape'", "")]
    public string description = "talkTo";
    [ConditionDescriptionPlaceHolder(1)]
    public bool descriptionPreTranslated = false;
    [LanguageID, ShowSpecialIfTrue("blockVariableInput")]
    [ConditionDescriptionPlaceHolder(2)]
    public string descriptionVariable = "foreman";
    [ConditionDescriptionPlaceHolder(3)]
    public bool variablePreTranslated = false;
    private bool triggerActivated = false;
    [HideInMissionEditorInspector]
    public bool remoteTriggerActivated = false;
    [HideInMissionEditorInspector]
    public bool isInitialized = false;

    [Description("Location for the Context Trigger.\nChoose 'Mission' to use construction site of this mission as target.", "")]
    public WbLocationName locationName = WbLocationName.Undefined;
    public WbLocationType locationType = WbLocationType.Undefined;
    /// <summary>
    /// Kept in the condition's local space; OnSceneGUI converts it to and from world space.
    /// </summary>
    [ShowIfTrue("checkCustom")]
    public Vector3 customPosition = Vector3.zero;
    [MissionEditorFieldName("Trigger Radius")] 
    public float triggerRadius = 2.0f;

    [HideInMissionEditorInspector]
    public int triggeredPlayerId = -1;
    #endregion Variables

    #region Functions
    #region MissionCondition
    public override string getConditionSpriteName()
    {
        return "GameMenuIcons_32x32_Chat";
    }

    /// <summary>
    /// Copies this condition's location settings into the base navigation fields before the base
    /// logic runs.
    /// </summary>
    public override void setNavigationTarget()
    {
        targetLocationName = locationName;
        targetLocationType = locationType;
        targetLocationPosition = customPosition;

        base.setNavigationTarget();
    }
    
    /// <summary>
    /// Example from the field help: 'talkTo' is translated into a format string and 'foreman' is
    /// translated and inserted as {0}, giving 'Talk to foreman'.
    /// </summary>
    public override string getDescription()
    {
        if(variablePreTranslated)
        {
            return string.Format(descriptionPreTranslated ? description : WbTextManager.getText(description, false), descriptionVariable);
        }
        else
        {
            return string.Format(descriptionPreTranslated ? description : WbTextManager.getText(description, false), WbTextManager.getText(descriptionVariable, false));
        }


    }

    /// <summary>
    /// Reads the same four values by placeholder index; indices 1 and 3 are parsed as bools that
    /// decide whether 0 and 2 are translated.
    /// </summary>
    public static string getDataDescription(List<string> placeholder)
    {
        bool descriptionPreTranslated = (bool)WbUtility.getValue(placeholder[1], typeof(bool));
        bool variablePreTranslated = (bool)WbUtility.getValue(placeholder[3], typeof(bool));
        return string.Format(descriptionPreTranslated ? placeholder[0] : WbTextManager.getText(placeholder[0], false), (variablePreTranslated ? placeholder[2] : WbTextManager.getText(placeholder[2], false)));
    }
    #endregion MissionCondition

    #region external activation functions
    public override bool checkCondition()
    {
        // Either activation path is enough, so a remote activation completes the condition locally
        // as well.
        return triggerActivated || remoteTriggerActivated;
    }

    public void setTriggerActivated()
    {
        triggerActivated = true;
    }

    /// <summary>
    /// Records which player triggered it along with the remote flag.
    /// </summary>
    public void remoteSetTriggerActivated(int playerID)
    {
        triggeredPlayerId = playerID;
        remoteTriggerActivated = true;
    }

    public override void onRestore()
    {
        base.onRestore();

        if (state == WbMissionConditionState.Active)
        {
            // there is no start event for the condition to be inited, so call init if the condition is still active...
            initCondition();
        }
    }
    #endregion external activation functions
    #endregion Functions

    #region Editor Only Functions
    #region local mission condition functions
    public bool checkCustom()
    {
        return (locationName == WbLocationName.Custom || locationType == WbLocationType.Custom);
    }

    public bool blockDescriptionInput()
    {
        return !descriptionPreTranslated;
    }

    public bool blockVariableInput()
    {
        return !variablePreTranslated;
    }

	/// <summary>
	/// Editor-only handles that are skipped while playing; the handles work in world space and the
	/// result is stored back as local.
	/// </summary>
	public void OnSceneGUI()
	{
		if(Application.isPlaying)
			return;
			
		//handle only for mission location!
        if (locationName == WbLocationName.Mission && locationType == WbLocationType.Custom)
        {
		    customPosition = transform.InverseTransformPoint(WbMissionEditorHelper.positionHandle(transform.TransformPoint(customPosition), transform.rotation));
		    triggerRadius = WbMissionEditorHelper.radiusHandle(triggerRadius, transform.TransformPoint(customPosition), transform.rotation);
		    
		    WbMissionEditorHelper.textHandle("Context Trigger", transform.TransformPoint(customPosition));
		}
	}
    #endregion local mission condition functions
    #endregion Editor Only Functions
}
