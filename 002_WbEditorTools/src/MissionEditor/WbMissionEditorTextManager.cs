// the Mission Editor's texts: the texts of WbTextManager, the key itself where it has none
public static class WbMissionEditorTextManager
{
	public static string getText(string key)
	{
		return WbTextManager.getText(key, true);
	}

	public static string SplitCamelCase(string str)
	{
		return WbMissionEditorHelper.SplitCamelCase(str);
	}
}
