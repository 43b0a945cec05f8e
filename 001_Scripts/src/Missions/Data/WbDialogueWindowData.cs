using System;
using System.Collections.Generic;

/// <summary>
/// Data structure used for Usable or UI related dialogues (including speaker icon path and dialogueText)
/// </summary>
[Serializable]
public class WbDialogueWindowData
{
	/// <summary>
	/// Header Text - the topic header for the dialogue window.
	/// </summary>
	public string dialogueHeader = string.Empty;

    /// <summary>
    /// Indicates that the text is already translated and should not go through the localization process.
    /// </summary>
    public bool preTranslated;

	/// <summary>
	/// Data Items with speaker icon and dialogue text to show in the dialogue window.
	/// </summary>
	public List<WbDialogueWindowDataItem> dialogueDataItems = new List<WbDialogueWindowDataItem>();

	/// <summary>
	/// Keeps the field defaults: empty header, empty item list, not pre-translated.
	/// </summary>
	public WbDialogueWindowData() { }

    public WbDialogueWindowData(string header, List<WbDialogueWindowDataItem> dialogueDataItems, bool preTranslated = false)
    {
        this.dialogueHeader = header;
        // Stores the caller's list itself, not a copy, so later changes to that list show here
        // too.
        this.dialogueDataItems = dialogueDataItems;
        this.preTranslated = preTranslated;
    }

    public WbDialogueWindowData(string header, List<WbDialogueWindowDataItem> dialogueDataItems, WbMission mission, bool preTranslated = false)
    {
    }
}
