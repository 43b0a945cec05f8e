using System;
using UnityEngine;

public abstract class WbMissionAction : WbRestorableObject
{
    [HideInMissionEditorInspector]
    [NotSerializedInMission]
    public WbMission mission = null;

    [HideInMissionEditorInspector]
    [NotSerializedInMission]
    public WbSubMission subMission = null;

    [HideInMissionEditorInspector]
    [NotSerializedInMission]
    public WbMissionCondition condition = null;

    [NotSerializedInMission]
    [HideInMissionEditorInspector]
    public string actionId = string.Empty;

    [NotSerializedInMission]
    [HideInMissionEditorInspector]
    public WbMissionActionState state = WbMissionActionState.Wait;

    [NotSerializedInMission]
    [HideInMissionEditorInspector]
    public bool resetOnRestore = false;

    [NotSerializedInMission]
    [HideInMissionEditorInspector]
    public WbMissionActionState resetState = WbMissionActionState.Wait;

    bool doClientRestore = false;

    [NonSerialized]
    [UnityEngine.HideInInspector]
    [HideInMissionEditorInspector]
    [NotSerializedInMission]
    public bool initInEditor = false;

    [NotSerializedInMission]
    [HideInMissionEditorInspector]
    [UnityEngine.HideInInspector]
    public bool isOpendInEditorInspector = false;//cross platform (not in UNITY_EDITOR) so it can also be exported in presets

    protected WbMissionAction() { }
    
    void OnDestroy()
    {
        // The object is unregistered when it is destroyed, so it is not left registered after it
        // is gone.
        unregisterObject();
    }

    public void startAction()
    { 
        // The state is set to Started before initAction runs, so an override already sees the
        // action as started. updateAction only calls doAction while the state is Started.
        state = WbMissionActionState.Started;
        initAction();
    }

    public void updateAction()
    {
        // The state check comes first, so doAction is never called on an action that is waiting or
        // already ended.
        if (state == WbMissionActionState.Started && doAction())
        {
            // Ended is set before endAction runs. A later updateAction call, even one made from
            // inside endAction, then skips doAction and cannot end the action twice.
            state = WbMissionActionState.Ended;
            endAction(WbMissionOperation.Finish);
        }
    }

    public void endMission()
    {
        // No operation is passed on, so onEndMission always receives the default Finish here.
        onEndMission();
    }

    /// <summary>
    /// Will be called in update of mission action if the state is WbMissionActionState.Active.
    /// Return true if all subconditions are fulfilled, false otherwise
    /// </summary>
    public virtual bool doAction()
    {
        return true;
    }

    /// <summary>
    /// initialize following variables if required: mission, submission, condition, prev, next
    /// Is called in first active frame!
    /// </summary>
	public virtual void initAction () 
    {

    }

    /// <summary>
    /// Called when action state is finished or aborted (passed as operation). In case of mission operation the onEndMission method is also called.
    /// </summary>
    public virtual void endAction(WbMissionOperation operation = WbMissionOperation.Finish)
    {

    }

    public virtual void onEndSubMission(WbMissionOperation operation = WbMissionOperation.Finish)
    {

    }

    public virtual void onEndMission(WbMissionOperation operation = WbMissionOperation.Finish)
    {

    }

    /// <summary>
    /// This method is called within startAction function, before clientTransferAction is checked (in startAction). Can be used to start a routine which uses yield return null.
    /// </summary>
    public virtual void remoteInitAction()
    {
    }

    /// <summary>
    /// This method is called within endAction function before unregisterObject() is called. Can be used to start a routine which uses yield return null.
    /// </summary>
    public virtual void remoteEndAction(WbMissionOperation operation = WbMissionOperation.Finish)
    {
    }

    public virtual void remoteOnEndSubMission(WbMissionOperation operation = WbMissionOperation.Finish)
    {

    }

    public virtual void remoteOnEndMission(WbMissionOperation operation = WbMissionOperation.Finish)
    {

    }
    // General restore stuff

    /// <summary>
    /// Only called on server restore.
    /// </summary>
    public override void onRestore()
    {
        // With resetOnRestore, the stored "state" is ignored and resetState is used, so an action
        // can start over after a restore.
        state = resetOnRestore ? resetState : getParameter<WbMissionActionState>("state");
    }

    /// <summary>
    /// Only called on client restore. Noting should be done, since client has already the complete mission information. Restoring is only done for: Check if mission is finished and then unregister mission.
    /// </summary>
    public void onClientRestore()
    {
        doClientRestore = true;
        // A client restore goes through the same onRestore as the server and reads the same stored
        // "state".
        onRestore();
    }

    public override void onStore()
    {
        // The key "state" must match the one read in onRestore, or a restore cannot find the
        // stored value.
        addParameter("state", state);
    }

    ////////////////////////
    #region editor stuff //
    ////////////////////////

    public virtual void initOnEditor(bool loading)
    { }

    public virtual void initOnEditorAddAction()
    {

    }

    public virtual void onEditorUpdate()
    { }

    // activate event
    public void onSetActive(bool enabled)
    {
        onActivate(enabled);
    }

    public virtual void onActivate(bool enabled)
    {

    }

    public virtual void onEditorSave()
    {

    }

    #endregion
    ////////////////////////
}
