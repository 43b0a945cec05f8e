// Jobs E2, E3, E4, E15, E16 from the start a user takes: the Mission Editor's menus and buttons, run by the editor host in-process.
using System;
using System.IO;
using UnityEditor;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Each test drives the Mission Editor through EditorHost.Run scripts with one command per line
/// (menu, click, choose, set, answer, frame, show) and reads back the listing that show produces.
/// dir comes from TempProject.
/// </summary>
public class EditorMissionTests : TempProject
{
	/// <summary>
	/// Opens the editor, picks New Mission from the Mission menu, fills both fields, presses Create
	/// Mission and runs one frame so the creation completes.
	/// </summary>
	const string newMission = "menu Mission Editor/Open\nclick Mission\nchoose New Mission\nset Headline = Test\nset Author = Me\nclick Create Mission\nframe\n";

	[Fact]
	public void createMissionBuildsMissionGroundPlaneSiteWaysAndFirstStage()
	{
		string shown = EditorHost.Run(newMission + "show");
		Assert.DoesNotContain("Exception", shown);
		// The creation window's heading must be gone from the listing, which means that window has
		// closed.
		Assert.DoesNotContain("== Create new Mission", shown);

		WbMission mission = Object.FindObjectOfType<WbMission>();
		Assert.Equal("Mission", mission.name);
		Assert.Equal("Test", mission.headline);
		Assert.Equal(WbConstructionSiteSize._20X20, mission.constructionSiteSize);
		Assert.NotNull(mission.GetComponent<WbTransformLocker>());
		Assert.NotNull(mission.GetComponent<WbMissionPrefabHelper>());

		WbEarthLogicParent earth = mission.earthLogicParent;
		Assert.Equal("DiggingTerrain_2x2", earth.name);
		Assert.Same(mission.transform, earth.transform.parent);
		Assert.True(earth.isInitialized);
		// A 20X20 site is expected to give 21 vertices per side, 441 in all, with no surrounding
		// terrain added to the count.
		Assert.Equal(21 * 21, earth.diggingMeshVerticesCount);
		Assert.Equal(21 * 21, earth.EarthVertices.Count);
		Assert.Single(earth.grounds);
		Assert.NotNull(earth.grounds[0].GetComponent<MeshCollider>().sharedMesh);

		Transform way = mission.transform.FindChild("SiteWay1");
		Assert.NotNull(mission.transform.FindChild("SiteWay2"));
		Assert.True(way.localPosition.z > 10f);   // beyond the site's far edge

		Assert.Single(mission.subMissions);
		Assert.Same(mission.transform, mission.subMissions[0].transform.parent);

		// the window left open while the Mission Editor is not (as after the editor reloads its scripts) opens it on create
		EditorHost.Reset();
		WbMissionEditorMissionHierarchy.instance = null;
		WbMissionEditorNewMissionWindow.open();
		shown = EditorHost.Run("set Headline = Again\nset Author = Me\nclick Create Mission\nframe\nshow");
		Assert.DoesNotContain("Exception", shown);
		Assert.Contains("== Mission Editor", shown);
		Assert.Equal("Again", Object.FindObjectOfType<WbMission>().headline);
	}

	[Fact]
	public void deleteMissionRemovesMissionFinalStageAndNodesOnlyWhenConfirmed()
	{
		EditorHost.Run(newMission + "click Add FinalStage\nframe");
		WbMission mission = Object.FindObjectOfType<WbMission>();
		Assert.NotEmpty(Resources.FindObjectsOfTypeAll<WbMissionEditorNode>());

		// answer queues the reply to the confirmation dialog before choose raises it; after a no,
		// the mission must still exist.
		EditorHost.Run("click Mission\nanswer no\nchoose Delete Mission\nframe");
		Assert.True(mission != null);

		string shown = EditorHost.Run("click Mission\nanswer yes\nchoose Delete Mission\nframe\nshow Mission Editor");
		Assert.Contains("Dialog: Delete Mission", shown);
		Assert.True(mission == null);
		Assert.Null(Object.FindObjectOfType<WbConstructionKitActivator>());
		Assert.Empty(Resources.FindObjectsOfTypeAll<WbMissionEditorNode>());
		// Once the mission is gone, the Add Stage button no longer appears.
		Assert.DoesNotContain("Add\nStage", shown);
	}

	[Fact]
	public void addStageButtonsAndNodeHoverButtonsAddSubmissionsAndFinalStage()
	{
		EditorHost.Run(newMission + "click Add Stage\nclick Add Submission (Same Level)\nclick Add Final Stage (Same Level)\nframe");
		WbMission mission = Object.FindObjectOfType<WbMission>();
		Assert.Equal(3, mission.subMissions.Count);

		Transform finalStage = mission.transform.FindChild("FinalStage");
		Assert.NotNull(finalStage.GetComponent<WbConstructionKitStyleChooser>());
		WbConstructionKitActivator activator = finalStage.GetComponent<WbConstructionKitActivator>();
		Assert.Equal("Final", Assert.Single(activator.stages).name);

		// Adding a final stage when one already exists leaves a single activator and one
		// FinalStage box.
		string shown = EditorHost.Run("click Add FinalStage\nframe\nshow Mission Editor");
		Assert.Single(mission.GetComponentsInChildren<WbConstructionKitActivator>());
		Assert.Contains("Box \"FinalStage\"", shown);
	}

	[Fact]
	public void settingsShowLineDistanceAndMap()
	{
		string shown = EditorHost.Run("menu Mission Editor/Open\nclick Settings\nchoose Show Settings\nframe\nshow Mission Editor");
		Assert.Contains("Window \"Space\"", shown);
		// #7 picks a control by its number in the last show listing.
		EditorHost.Run("set #7 = 40");
		Assert.Equal(40f, WbMissionEditorMissionHierarchy.instance.distanceToLine);

		EditorHost.Run("click Settings\nchoose Show Map");
		Assert.NotNull(WbMissionEditorMissionHierarchy.instance.map.GetComponent<MeshRenderer>());
		// show runs while the Settings menu is open, so the listing holds its entry, now labelled
		// Hide Map, before that entry is chosen.
		shown = EditorHost.Run("click Settings\nshow Mission Editor\nchoose Hide Map");
		Assert.Contains("Hide Map", shown);
		Assert.True(WbMissionEditorMissionHierarchy.instance.map == null);
	}

	[Fact]
	public void aboutOpensDocumentationAndChecksTheVersionSource()
	{
		string shown = EditorHost.Run("menu Mission Editor/Open\nclick About\nshow Mission Editor\nchoose Documentation (English)");
		Assert.Contains("Version: v1.00 (disabled)", shown);
		Assert.Contains("OpenURL https://docs.example/mission-editor/english", shown);

		// Two frames give the update check time to report its dialog.
		shown = EditorHost.Run("click About\nchoose Check for Updates\nframe 2");
		Assert.Contains("Dialog: No update available", shown);

		string source = Path.Combine(dir, "newer.txt");
		File.WriteAllText(source, "1.50\nNew tools.");
		// UpdateSource.txt names a local file whose first line is the version and whose rest is
		// the changelog. Here 1.50 is newer than the installed 1.00, so an update is reported
		// along with its notes.
		File.WriteAllText(Path.Combine(dir, "Assets", "Editor", "MissionEditor", "UpdateSource.txt"), source);
		shown = EditorHost.Run("click About\nchoose Changelog\nframe 2");
		Assert.Contains("Dialog: Update available: Mission Editor v1.50 is available (installed: v1.00).", shown);
		Assert.Contains("New tools.", shown);

		// With the source file gone, reading it fails and the message says so.
		File.Delete(source);
		shown = EditorHost.Run("click About\nchoose Check for Updates\nframe 2");
		Assert.Contains("could not be read", shown);
	}
}
