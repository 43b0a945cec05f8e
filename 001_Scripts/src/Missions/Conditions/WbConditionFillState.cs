/*
 * Gives the mission editor a fill-state goal with vehicle requirements, a navigation target and
 * description text. checkCondition returns false.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[WbMissionEditorNotIncluded]
public class WbConditionFillState : WbMissionCondition
{
    [ConditionDescriptionPlaceHolder(0)]
    public WbVehicleFunctionCategory vehicleFunctionCategory;
    [ConditionDescriptionPlaceHolder(1)]
    public WbVehicleFunctionSubCategory vehicleFunctionSubCategory = WbVehicleFunctionSubCategory.Any;
    /// <summary>
    /// FillUp: FillState of vehicle has to be exact the given value or above
    /// UnLoad: FillState of vehicle has to be exact the given value or below
    /// </summary>
    [Description("Direction to test fillstate.\nFillUp: FillState of vehicle has to be exact the given value or above.\nUnLoad: FillState of vehicle has to be exact the given value or below.", "")]
    [ConditionDescriptionPlaceHolder(2)]
    public WbConditionFillStateDirection direction;
    [Description("Fillstate Value to test against.", "")]
    [ConditionDescriptionPlaceHolder(3)]
    public float fillState = .9f;

    /// <summary>
    /// setNavigationTarget copies these three fields into the base navigation target before the
    /// base method runs.
    /// </summary>
    [MissionEditorFieldName("Navigation Target Location Name")]
    public WbLocationName targetFillStateLocationName = WbLocationName.Mission;
    [MissionEditorFieldName("Navigation Target Location Type")]
    public WbLocationType targetFillStateLocationType = WbLocationType.Undefined;
    [MissionEditorFieldName("Navigation Target Position")]
    [ShowIfTrue("showCustom")]
    public Vector3 targetFillStateLocationPosition = Vector3.zero;

    public WbConditionFillState()
    {
    }

    public override bool checkCondition()
    {
        return false;
    }

    public override void setNavigationTarget()
    {
        targetLocationName = targetFillStateLocationName;
        targetLocationType = targetFillStateLocationType;
        targetLocationPosition = targetFillStateLocationPosition;

        base.setNavigationTarget();
    }

    public override void onRestore()
    {
        base.onRestore();
    }

    public override void updateRequiredVehicleFuntions()
    {
        this.requiredVehicleFunctionCategory = vehicleFunctionCategory;
        this.requiredVehicleFunctionSubCategory = vehicleFunctionSubCategory;
    }

    public override void onEditorSave()
    {
        base.onEditorSave();
    }

    public override string getDescription()
    {
        // FillUp picks the up template and every other direction picks the down template. {0} is
        // the vehicle function text and {1} is the percentage.
        string fillString = direction == WbConditionFillStateDirection.FillUp ? WbTextManager.getText("fillStateUpDescription") : WbTextManager.getText("fillStateDownDescription");
        string vehicleFunctionString = WbVehicleFunction.getVehicleFunctionDescription(this.vehicleFunctionCategory, this.vehicleFunctionSubCategory);

        return string.Format(fillString, vehicleFunctionString, WbUtility.getPercentageString(this.fillState));
    }

    /// <summary>
    /// Placeholder order follows the field attributes: 0 category, 1 subcategory, 2 direction, 3
    /// fill value. It produces the same text as getDescription from stored strings.
    /// </summary>
    public static string getDataDescription(List<string> placeholder)
    {
        WbVehicleFunctionCategory vehicleFunctionCategory = (WbVehicleFunctionCategory)WbUtility.getValue(placeholder[0], typeof(WbVehicleFunctionCategory));
        WbVehicleFunctionSubCategory vehicleFunctionSubCategory = (WbVehicleFunctionSubCategory)WbUtility.getValue(placeholder[1], typeof(WbVehicleFunctionSubCategory));
        WbConditionFillStateDirection fillStateDirection = (WbConditionFillStateDirection)WbUtility.getValue(placeholder[2], typeof(WbConditionFillStateDirection));
        float fillState = (float)WbUtility.getValue(placeholder[3], typeof(float));

        string fillString = fillStateDirection == WbConditionFillStateDirection.FillUp ? WbTextManager.getText("fillStateUpDescription") : WbTextManager.getText("fillStateDownDescription");
        string vehicleFunctionString = WbVehicleFunction.getVehicleFunctionDescription(vehicleFunctionCategory, vehicleFunctionSubCategory);

        return string.Format(fillString, vehicleFunctionString, WbUtility.getPercentageString(fillState));
    }

    public bool showCustom()
    {
        // The position field appears only for a Custom location name whose type is Custom or
        // Undefined.
        return targetFillStateLocationName == WbLocationName.Custom && (targetFillStateLocationType == WbLocationType.Custom || targetFillStateLocationType == WbLocationType.Undefined);
    }
}
