// Jobs E10 (export a mission), E11 (open it and its final stage meshes) and R1 (the game builds the mission from the
// .wbm): a mission made in the Mission Editor host, written through File > Export Mission to..., read back.
using System;
using System.IO;
using System.Text.RegularExpressions;
using UnityEditor;
using UnityEngine;
using WbMissionEditorScripts;
using Xunit;

public class MissionFileTests : TempProject
{
	string path;

	public MissionFileTests()
	{
		// The file is named after the mission id. The preview beside it uses the same stem plus
		// "MissionPreview.png", and that match brings the one preview chunk into the file.
		path = Path.Combine(dir, "m42.wbm");
	}

	// a mission hooked in the editor: a stage with a WaitForSeconds condition, a ShowMessage action and a LoadObject
	// action holding a wall; a final stage holding a wall; a preview beside the file
	WbMission build(string author)
	{
		string res = Path.Combine(dir, "Assets", "Resources", "Test");
		Directory.CreateDirectory(res);
		// One triangle with corners (0,0,0), (2,0,0) and (0,3,0). Its (2,0,0) corner is what the
		// game test finds once the walls are placed: (6,0,2) for the wall at (4,0,2) and (12,0,0)
		// for the one at (10,0,0).
		File.WriteAllText(Path.Combine(res, "WallMesh.obj"), "v 0 0 0\nv 2 0 0\nv 0 3 0\nf 1 2 3\n");
		File.WriteAllText(Path.Combine(res, "WallMat.mat"), "{ \"name\": \"Wall\", \"shader\": \"Diffuse\" }");
		File.WriteAllText(Path.Combine(res, "Wall.prefab"), "{ \"name\": \"Wall\", \"components\": [ { \"type\": \"MeshFilter\", \"fields\": { \"sharedMesh\": \"Assets/Resources/Test/WallMesh.obj\" } },"
			+ " { \"type\": \"MeshRenderer\", \"fields\": { \"sharedMaterial\": \"Assets/Resources/Test/WallMat.mat\" } }, { \"type\": \"WbConstructionKitElement\" } ] }");
		File.WriteAllBytes(Path.Combine(dir, "m42MissionPreview.png"), new Texture2D(2, 2).EncodeToPNG());

		WbMission mission = new GameObject("Mission").AddComponent<WbMission>();
		mission.missionId = "m42"; mission.author = author; mission.headline = "Dig"; mission.type = WbMissionType.Mod;
		mission.constructionSiteSize = WbConstructionSiteSize.Empty;
		string shown = EditorHost.Run("menu Mission Editor/Open\nframe\nshow Mission Editor");
		// The button's label wraps onto two lines in the shown text, so the button is found and
		// clicked by its "#id".
		EditorHost.Run("click #" + Regex.Match(shown, "#(\\d+) Button \"Add\nStage\"").Groups[1].Value + "\nframe");
		WbMissionEditorMissionHierarchy h = WbMissionEditorMissionHierarchy.instance;
		// The final stage has to exist before a wall can go under its "Final" child.
		h.addFinalStage();
		wall(mission.transform.FindChild("FinalStage").FindChild("Final"), new Vector3(4, 0, 2));
		WbConditionWaitForSeconds wait = (WbConditionWaitForSeconds)h.addCondition(WbMissionEditorMissionHierarchy.findNodeOfObject(mission.subMissions[0]), typeof(WbConditionWaitForSeconds));
		wait.seconds = 7.5f;
		EditorHost.Run("frame");
		((WbActionShowMessage)h.addAction(WbMissionEditorMissionHierarchy.findNodeOfObject(wait), typeof(WbActionShowMessage))).text = "hello";
		WbActionLoadObject load = (WbActionLoadObject)h.addAction(WbMissionEditorMissionHierarchy.findNodeOfObject(wait), typeof(WbActionLoadObject));
		// This wall has no parent, so (10,0,0) is its world position.
		load.addObjects(new UnityEngine.Object[] { wall(null, new Vector3(10, 0, 0)) });
		return mission;
	}

	static GameObject wall(Transform parent, Vector3 position)
	{
		GameObject go = (GameObject)PrefabUtility.InstantiatePrefab(Resources.Load("Test/Wall"));
		go.transform.parent = parent;
		go.transform.localPosition = position;
		return go;
	}

	string export()
	{
		// The path command answers the file dialog that Export Mission to... opens.
		return EditorHost.Run("frame\nclick File\npath " + path + "\nchoose Export Mission to...\nframe");
	}

	[Fact]
	public void exportWritesTheMissionFileThatReadsBack()
	{
		build("Me");
		Assert.Contains("Mission saved successfully!", export());
		Assert.Contains("Mission saved successfully!", EditorHost.Run("click File\nchoose Export Mission\nframe"));   // again to the last path

		WbMissionData file = new WbMissionData();
		file.Open(path);
		WbMissionData data = file.GetData<WbMissionData>();
		WbFinalStateData finalState = file.finalStateData.GetData<WbFinalStateData>();
		WbSubmissionData subStage = ((WbFile.FileDataList)file.SubmissionsMeshData[0]).GetData<WbSubmissionData>();
		int previews = file.MissionPreviewChunk.Count;
		file.Close();
		Assert.Equal("m42", data.missionId);
		// The version is a float, so it is compared to three decimal places.
		Assert.Equal(0.02f, data.version, 3);
		WbMissionConditionData condition = data.subMissions[0].conditions[0];
		Assert.Equal("WbConditionWaitForSeconds", condition.type);
		Assert.Equal("7.5", condition.parameter.Find(p => p.key == "seconds").value);
		Assert.Equal("hello", condition.actions[0].parameter.Find(p => p.key == "text").value);
		Assert.Equal(new[] { "Test/Wall" }, finalState.prefabNames);
		Assert.Equal(new Vector3(4, 0, 2), finalState.positions[0]);
		// Materials are kept as Resources paths without extension: "Test/WallMat" for
		// Assets/Resources/Test/WallMat.mat.
		Assert.Equal("Test/WallMat", Assert.Single(data.FinalStageMeshes).material);
		Assert.Equal("Test/WallMat", Assert.Single(subStage.SubStageMeshes).material);
		Assert.Equal(1, previews);
	}

	// the working height a concrete condition asks for: its highest element above the mission
	[Fact]
	public void concreteWorkingHeightIsMeasuredFromTheMission()
	{
		WbMission mission = new GameObject("Mission").AddComponent<WbMission>();
		mission.transform.position = new Vector3(3, 5, 0);
		mission.transform.localScale = new Vector3(2, 2, 2);
		WbConditionConcrete concrete = new GameObject("Condition").AddComponent<WbConditionConcrete>();
		concrete.mission = mission;
		WbConstructionKitElement element = new GameObject("Slab").AddComponent<WbConstructionKitElement>();
		// The height is measured in the mission's local units: (9 - 5) / scale 2 = 2.
		element.transform.position = new Vector3(4, 9, 0);
		concrete.cElements.Add(element);
		concrete.updateRequiredVehicleFuntions();
		Assert.Equal(2f, concrete.workingHeight, 4);
	}

	[Fact]
	public void exportWithoutAuthorIsRefused()
	{
		build("");
		Assert.Contains("Mission Author not set", export());
		// A refused export leaves no file behind.
		Assert.False(File.Exists(path));
	}

	[Fact]
	public void openFileRebuildsTheSavedMissionInTheEditor()
	{
		build("Me");
		export();
		// loadXML takes its file from the path answered here.
		EditorHost.Run("path " + path);
		WbMissionEditorMissionHierarchy.loadXML();   // File > Open File... (offered only when WbEditor is true)

		WbMission mission = UnityEngine.Object.FindObjectOfType<WbMission>();
		WbConditionWaitForSeconds wait = (WbConditionWaitForSeconds)mission.subMissions[0].conditions[0];
		Assert.Equal(7.5f, wait.seconds);
		Assert.Equal("hello", ((WbActionShowMessage)wait.actions[0]).text);
		Transform wall = mission.transform.FindChild("FinalStage").FindChild("Final").FindChild("Wall");
		Assert.Equal(new Vector3(4, 0, 2), wall.localPosition);
		Assert.Equal("Test/Wall", WbMissionPrefabHelper.getPrefabPath(wall.gameObject));
	}

	// Open File with no mission in the scene closes the file it read: Export Mission writes it again
	[Fact]
	public void openFileWithoutAMissionThenExportToTheSameFile()
	{
		build("Me");
		export();
		EditorHost.Reset();
		WbMissionPrefabHelper.instance = null;   // as in a fresh editor: no helper hooked yet
		EditorHost.Run("menu Mission Editor/Open\nframe\npath " + path);
		WbMissionEditorMissionHierarchy.loadXML();
		UnityEngine.Object.FindObjectOfType<WbMission>().author = "Me";   // the build from the file leaves the author to the editor's user
		Assert.Contains("Mission saved successfully!", export());
	}

	[Fact]
	public void gameBuildsTheMissionFromTheFileAndLoadsItsMeshes()
	{
		WbMission built = build("Me");
		Transform finalWall = built.transform.FindChild("FinalStage").FindChild("Final").FindChild("Wall");
		built.GetComponentsInChildren<WbActionLoadObject>()[0].addObjects(new UnityEngine.Object[] { finalWall.gameObject });   // an entry included in the final stage
		export();
		EditorHost.Reset();
		// A fresh scene in play mode, where the mission command builds the mission from the file
		// as the game does.
		EditorHost.Run("play\nmission " + path + "\nframe");

		WbMission mission = UnityEngine.Object.FindObjectOfType<WbMission>();
		Assert.Equal("Mission_0", mission.name);
		Assert.Equal("m42", mission.missionId);
		WbMissionCondition condition = mission.subMissions[0].conditions[0];
		Assert.Equal(7.5f, ((WbConditionWaitForSeconds)condition).seconds);
		Assert.Equal("hello", ((WbActionShowMessage)condition.actions[0]).text);
		// Each action built from the file points back to the condition that holds it.
		Assert.Same(condition, condition.actions[1].condition);

		GameObject finalStage = EngineHost.Find("FinalStage");   // the game's part loads it with the mission
		Assert.Contains(new Vector3(6, 0, 2), finalStage.GetComponentInChildren<MeshFilter>().sharedMesh.vertices);
		// 8 s passes the 7.5 s wait, so the condition's actions run and the load action places its
		// objects.
		EditorHost.Run("wait 8");
		// Index 1 is the final-stage wall added above. It is placed under the loaded final stage
		// at its stored local position.
		GameObject loaded = ((WbActionLoadObject)condition.actions[1]).loadedObjects[1];
		Assert.Same(finalStage.transform, loaded.transform.parent);
		Assert.Equal(new Vector3(4, 0, 2), loaded.transform.localPosition);
		Mesh subMesh = mission.missionData.loadSubmissionStage(mission.subMissions[0]).GetComponentInChildren<MeshFilter>().sharedMesh;
		Assert.Contains(new Vector3(12, 0, 0), subMesh.vertices);
	}
}
