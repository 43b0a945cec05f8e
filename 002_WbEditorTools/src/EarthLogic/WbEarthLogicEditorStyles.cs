using UnityEngine;

/// <summary>
/// Just a simple helper class to store Gui stuff like icons and style objects
/// </summary>
public class WbEarthLogicEditorStyles
{
	/// <summary>
	/// Textures missing from a Resources folder load as null, giving an empty icon.
	/// </summary>
	public GUIContent[] toolModeIcons =
	{
		new GUIContent((Texture2D)Resources.Load("Icons/Setup", typeof(Texture2D))),
		new GUIContent((Texture2D)Resources.Load("Icons/Edit", typeof(Texture2D))),
		new GUIContent((Texture2D)Resources.Load("Icons/Debug", typeof(Texture2D)))
	};

	/// <summary>
	/// Resolved by name from the current GUI skin.
	/// </summary>
	public GUIStyle command = "Command";
}
