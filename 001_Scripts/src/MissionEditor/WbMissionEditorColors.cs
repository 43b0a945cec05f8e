/*
 * Holds shared static colors for drawing the mission editor's hierarchy, splitters and item types;
 * any caller can reassign them, and every reader sees the change.
 */
using UnityEngine;

//holds colors for the mission editor
public class WbMissionEditorColors{

	public static Color stageSplitter = Color.black;
	public static Color conditionSplitter = Color.grey;
	public static Color hierarchyBackground = new Color(0.12f, 0.12f, 0.12f, 1);
	public static Color submissionColor = new Color(0.9f, 0.3f, 0.23f, 1);
	/// <summary>
	/// Built from three components only, so Unity's Color constructor sets alpha to 1, the same as
	/// its neighbours.
	/// </summary>
	public static Color missionColor = new Color(0.224f, 0.71f, 0.29f);
	public static Color conditionColor = new Color(0.17f, 0.24f, 0.31f, 1);
	public static Color actionColor = new Color(0.16f, 0.50f, 0.72f, 1);
	public static Color finalStage = new Color(0.95f, 0.92f, 0.41f, 1);
}
