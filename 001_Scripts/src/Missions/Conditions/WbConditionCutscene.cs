/*
 * Makes a mission condition that carries cutscene settings: a location, camera and target start
 * and end positions, and a length. Within this class, initCondition and the end hooks do nothing
 * and checkCondition always returns true, so the condition is met on its first check. A static
 * counter shared by all instances backs isCutsceneActive, and this class never changes it.
 */
using UnityEngine;

[Description("Start a predefined Cutscene.", "")]
public class WbConditionCutscene : WbMissionCondition
{
    public bool showHud = false;

    private AnimationCurve curve;
    private float currentLength = 0.0f;

    public WbLocationName locationName = WbLocationName.Mission;
    [ShowIfTrue("checkCustom")]
    public Vector3 customLocation = Vector3.zero;
    
    public Vector3 camStartPosition = new Vector3(30.0f, 30.0f, 30.0f);
    public Vector3 targetStartPosition = Vector3.zero;

    public Vector3 camEndPosition = new Vector3(30.0f, 30.0f, 30.0f);
    public Vector3 targetEndPosition = Vector3.zero;

    /// <summary>
    /// Shared by every instance; isCutsceneActive reports true while it is above zero.
    /// </summary>
    public static int activeCutsceneCounter = 0;

    public float cutsceneLength = 5.0f;

    private Vector3 globalCamStartPosition = Vector3.zero;
    private Vector3 globalTargetStartPosition = Vector3.zero;

    private Vector3 globalCamEndPosition = Vector3.zero;
    private Vector3 globalTargetEndPosition = Vector3.zero;

    public override void initCondition()
    {
    }

    /// <summary>
    /// No waiting is done here; the condition counts as met immediately.
    /// </summary>
    public override bool checkCondition()
    {
        return true;
    }

    public override void onEndSubMission(WbMissionOperation operation)
    {
    }

    public override void remoteOnEndSubMission(WbMissionOperation operation)
    {
        onEndSubMission(operation);
    }

    public override void onEndMission(WbMissionOperation operation)
    {
    }

    public override void remoteOnEndMission(WbMissionOperation operation)
    {
        onEndMission(operation);
    }

    public static bool isCutsceneActive()
    {
        return activeCutsceneCounter > 0;
    }

    /// <summary>
    /// Re-runs initCondition for an active restored condition, which is currently empty.
    /// </summary>
    public override void onRestore()
    {
        base.onRestore();

        if (state == WbMissionConditionState.Active)
        {
            // there is no start event for the condition to be inited, so call init if the condition is still active...
            initCondition();
        }
    }

    /// <summary>
    /// Used by ShowIfTrue so customLocation is shown only when the location is Custom.
    /// </summary>
    public bool checkCustom()
    {
        return (locationName == WbLocationName.Custom);
    }
}
