// Job E1 from the start a user takes: the menu items of the Mission Editor, run by the editor host in-process.
using System;
using System.IO;
using UnityEditor;
using UnityEngine;
using Xunit;

public class MissionEditorWindowTests : TempProject
{
	[Fact]
	public void openHooksToTheMissionAndCloseClosesTheWindow()
	{
		GameObject missionObject = new GameObject("Mission");
		missionObject.AddComponent<WbMission>();

		string shown = EditorHost.Run("menu Mission Editor/Open\nframe\nshow");
		Assert.Contains("== Mission Editor", shown);
		Assert.Contains("Button \"Hook to Mission\"", shown);
		Assert.Contains("Total XP: 0", shown);
		Assert.Contains("To Pay:", shown);
		Assert.NotNull(missionObject.GetComponentInChildren<WbMissionEditorSceneHelper>());

		shown = EditorHost.Run("menu Mission Editor/Close\nframe\nshow");
		Assert.DoesNotContain("== Mission Editor", shown);
	}
}
