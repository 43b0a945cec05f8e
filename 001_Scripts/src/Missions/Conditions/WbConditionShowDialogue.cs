/*
 * Holds two mission conditions. The dialogue condition completes once dialogueFinished is true,
 * which confirmDialogue sets, and it stays out of the objective and overview lists. The loading
 * screen condition always passes its check, so it completes on the first evaluation. After a
 * restore, each condition re-runs initCondition only while it is still active.
 */
using UnityEngine;
using System.Collections.Generic;

[Description("Wait for dialogue between characters to be completed.", "")]
public class WbConditionShowDialogue : WbMissionCondition {
	/// <summary>
	/// Marked as a language ID, with the special editor shown only while preTranslated is false, as
	/// showLanguageManager returns.
	/// </summary>
	[LanguageID]
    [MissionEditorFieldName("Dialog Header")]
    [ShowSpecialIfTrue("showLanguageManager")]
    public string dialogueHeader = string.Empty;

    [MissionEditorFieldName("Pre translated")]
    public bool preTranslated = false;

    [MissionEditorFieldName("Dialog Items")]
    [Description("1.) 'CharacterIcons_64x64_01' etc. for a specific speaker icon\n2.) '#player' for the icon of the player\n3.) '#foreman' for the icon of the mission's foreman", "")]
    [ListAddEmptyAction("addEmpty")]
	public List<WbDialogueWindowDataItem> dialogueDataItems = new List<WbDialogueWindowDataItem>();

    [HideInMissionEditorInspector]
    public int triggeredId = -1;

    private WbDialogueWindowData dialogueData;

    [HideInMissionEditorInspector]
    public bool dialogueFinished = false;

    [HideInMissionEditorInspector]
    public bool isInitialized = false;
    
    #region implemented abstract members of WbMissionCondition
    /// <summary>
    /// Empty, so the remote init and restore paths that call it add no setup.
    /// </summary>
    public override void initCondition() {
    }
    
    public override void remoteInitCondition() {
        this.initCondition();
    }
    
    public override bool ShowInMissionObjectiveOverride {
        get {
            return false;
        }
    }
    
    public override bool ShowInMissionOverviewOverride {
        get {
            return false;
        }
    }
    
    public override bool checkCondition () {
        return dialogueFinished;
    }

    #endregion
    
    private void confirmDialogue() {
        dialogueFinished = true;
    }

    /// <summary>
    /// List add action named in ListAddEmptyAction; it appends a default item.
    /// </summary>
    public void addEmpty() {
        dialogueDataItems.Add(new WbDialogueWindowDataItem());
    }
    
    public bool showLanguageManager() {
        return !preTranslated;
    }
    
    /// <summary>
    /// Only a condition still active after the base restore is initialised again.
    /// </summary>
    public override void onRestore() {
        base.onRestore();
        if(state == WbMissionConditionState.Active) {
            this.initCondition();
        }
    }
}

[Description("Blend in/out Loading Screen", "")]
public class WbConditionShowLoadingScreen : WbMissionCondition {
    public bool openLoadingScreen = true;
    public bool fadeTransition = true;
    
    private bool didExecute = false;
    
    private bool alreadyActive = false;
    
    #region implemented abstract members of WbMissionCondition
    public override void initCondition () {   
    }

    /// <summary>
    /// Always true, so this condition completes on its first check.
    /// </summary>
    public override bool checkCondition () {
        return true;
    }

    public override void onRestore() {
        base.onRestore();
        if(state == WbMissionConditionState.Active) {
            this.initCondition();
        }
    }
    #endregion
}
