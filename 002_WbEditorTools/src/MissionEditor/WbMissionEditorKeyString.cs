/// <summary>
/// Text constants for the mission editor windows; the hierarchy window appends CURRENCY to its
/// profit and price labels.
/// </summary>
public static class WbMissionEditorKeyString
{
	public const string CURRENCY = "¢";	// the money symbol of WbUtility's number formats
}
