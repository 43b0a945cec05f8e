// Job E1 from the start a user takes: the menu items of the Mission Editor, run by the editor host in-process.
using System;
using System.IO;
using UnityEditor;
using UnityEngine;
using Xunit;

public class MissionEditorWindowTests : IDisposable
{
	readonly string dir = Path.Combine(Path.GetTempPath(), "missioneditor_" + Guid.NewGuid().ToString("N"));

	public MissionEditorWindowTests()
	{
		EngineHost.DataPath = null;   // the repository's Assets
		copy(new DirectoryInfo(EngineHost.DataPath), Path.Combine(dir, "Assets"));
		EngineHost.DataPath = Path.Combine(dir, "Assets");
		EditorHost.Reset();
	}

	public void Dispose()
	{
		EditorHost.Reset();
		EngineHost.DataPath = null;
		Directory.Delete(dir, true);
	}

	static void copy(DirectoryInfo from, string to)
	{
		Directory.CreateDirectory(to);
		foreach (FileInfo file in from.GetFiles()) file.CopyTo(Path.Combine(to, file.Name));
		foreach (DirectoryInfo sub in from.GetDirectories()) copy(sub, Path.Combine(to, sub.Name));
	}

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
