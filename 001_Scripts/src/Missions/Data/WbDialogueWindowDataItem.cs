using System;

/// <summary>
/// Helper datastructure for storing information about one dialogue item (i.e. speaker icon and dialogue text)
/// </summary>
[Serializable]
public class WbDialogueWindowDataItem
{
    public string speakerIcon = string.Empty;

	public string dialogueText = string.Empty;

    /// <summary>
    /// Leaves both strings empty rather than null when built without arguments.
    /// </summary>
    public WbDialogueWindowDataItem() { }

    public WbDialogueWindowDataItem(string speakerIcon, string dialogueText)
    {
        this.speakerIcon = speakerIcon;
        this.dialogueText = dialogueText;
    }
}
