using System;
using System.IO;
using UnityEngine;
using Xunit;

// Scene classes: construction kit element states, mission prefab helper (GUID map, final stage, Resources paths), mesh welding.
public class SceneClassesTests
{
	private static GameObject child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	private static WbConstructionKitElement element(GameObject stage, bool withConstructionFinal)
	{
		GameObject go = child(stage, "Element");
		WbConstructionKitElement e = go.AddComponent<WbConstructionKitElement>();
		e.constructionState = child(go, "Construction");
		e.constructionFinalState = withConstructionFinal ? child(go, "ConstructionFinal") : null;
		e.finalState = child(go, "Final");
		return e;
	}

	private static WbMissionPrefabHelper newPrefabHelper()
	{
		WbMissionPrefabHelper.instance = new GameObject("Mission").AddComponent<WbMissionPrefabHelper>();
		return WbMissionPrefabHelper.instance;
	}

	[Fact]
	public void loadStageShowsEachElementInTheStateOfItsStage()
	{
		WbConstructionKitActivator activator = new GameObject("FinalStage").AddComponent<WbConstructionKitActivator>();
		activator.addStage(new GameObject("Final"));
		activator.addStage();
		activator.addStage();
		WbConstructionKitElement done = element(activator.stages[0], true);
		WbConstructionKitElement doneWithoutOwnLook = element(activator.stages[0], false);
		WbConstructionKitElement current = element(activator.stages[1], true);
		WbConstructionKitElement later = element(activator.stages[2], true);

		activator.loadStage(1);

		Assert.True(done.constructionFinalState.activeSelf);
		Assert.False(done.constructionState.activeSelf);
		Assert.False(done.finalState.activeSelf);
		Assert.True(doneWithoutOwnLook.finalState.activeSelf);
		Assert.False(doneWithoutOwnLook.constructionState.activeSelf);
		Assert.True(current.constructionState.activeSelf);
		Assert.False(current.constructionFinalState.activeSelf);
		Assert.False(later.constructionState.activeSelf || later.constructionFinalState.activeSelf || later.finalState.activeSelf);

		activator.loadFinalStage();
		Assert.True(done.finalState.activeSelf && current.finalState.activeSelf && later.finalState.activeSelf);
		Assert.False(done.constructionFinalState.activeSelf || current.constructionState.activeSelf);

		activator.hideStages();
		Assert.False(done.finalState.activeSelf || current.finalState.activeSelf || doneWithoutOwnLook.finalState.activeSelf);
	}

	[Fact]
	public void finalStageObjectIsFoundAgainByTheGuidItWasSavedWith()
	{
		newPrefabHelper();
		GameObject saved = new GameObject("Wall");
		string guid = WbMissionPrefabHelper.gameObjectToGUID(saved, true);
		Assert.Equal(guid, WbMissionPrefabHelper.gameObjectToGUID(saved));

		// loading the mission: the final stage object is instantiated anew and connected to its saved id
		WbMissionPrefabHelper.clearGuidConnections();
		GameObject reloaded = new GameObject("Wall");
		WbMissionPrefabHelper.addGuidConnection(reloaded, guid);

		WbActionLoadObject loadObject = new GameObject("Action").AddComponent<WbActionLoadObject>();
		loadObject.prefabNames.Add("Kit/Wall");
		loadObject.positions.Add(Vector3.zero);
		loadObject.rotations.Add(Quaternion.identity);
		loadObject.scale.Add(Vector3.one);
		loadObject.includedInFinalStage.Add(true);
		loadObject.uIDs.Add(guid);
		loadObject.initOnEditor(true);

		Assert.Same(reloaded, loadObject.loadedObjects[0]);
		Assert.Equal(guid, WbMissionPrefabHelper.gameObjectToGUID(reloaded));
		Assert.NotEqual(guid, WbMissionPrefabHelper.gameObjectToGUID(saved));
	}

	[Fact]
	public void deletedObjectIsLeftOutOfTheFinalStageUntilTheEntryIsRemoved()
	{
		newPrefabHelper();
		GameObject finalStage = new GameObject("FinalStage");
		GameObject wall = child(finalStage, "Wall");
		wall.AddComponent<WbConstructionKitElement>();
		WbActionDeleteObject deleteObject = new GameObject("Action").AddComponent<WbActionDeleteObject>();

		deleteObject.addObjects(new UnityEngine.Object[] { finalStage });
		deleteObject.changeObject(wall, 0);

		Assert.Equal(WbMissionPrefabHelper.gameObjectToGUID(wall), deleteObject.uIDs[0]);
		Assert.True(WbMissionPrefabHelper.isIgnoreInFinalStage(wall));
		Assert.Single(WbMissionPrefabHelper.instance.ignoredInFinalStage);

		deleteObject.deleteObject(0);
		Assert.False(WbMissionPrefabHelper.isIgnoreInFinalStage(wall));
	}

	[Fact]
	public void loadObjectStoresResourcesPathAndKeepsFinalStageObjectsInPlace()
	{
		string dir = Path.Combine(Path.GetTempPath(), "p5_" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Path.Combine(dir, "Assets", "Resources", "Kit"));
		File.WriteAllText(Path.Combine(dir, "Assets", "Resources", "Kit", "Wall.prefab"),
			"{ \"name\": \"Wall\", \"components\": [ { \"type\": \"WbConstructionKitElement\", \"fields\": { \"constructionState\": \"#/Construction\", \"finalState\": \"#/Final\" } } ],"
			+ " \"children\": [ { \"name\": \"Construction\" }, { \"name\": \"Final\" } ] }");
		string oldDataPath = Application.dataPath;
		Application.dataPath = Path.Combine(dir, "Assets");
		try
		{
			newPrefabHelper();
			GameObject finalStage = new GameObject("FinalStage");
			GameObject inFinalStage = WbMissionPrefabHelper.instantiatePrefab("Kit/Wall");
			inFinalStage.transform.parent = finalStage.transform;
			GameObject free = WbMissionPrefabHelper.instantiatePrefab("Kit/Wall");
			WbActionLoadObject loadObject = new GameObject("Action").AddComponent<WbActionLoadObject>();

			loadObject.addObjects(new UnityEngine.Object[] { inFinalStage, free });

			Assert.Equal(new[] { "Kit/Wall", "Kit/Wall" }, loadObject.prefabNames);
			Assert.Equal(new[] { true, false }, loadObject.includedInFinalStage);
			Assert.Same(finalStage.transform, inFinalStage.transform.parent);
			Assert.Same(loadObject.transform, free.transform.parent);
			Assert.True(free.GetComponent<WbConstructionKitElement>().constructionState.activeSelf);
			Assert.False(free.GetComponent<WbConstructionKitElement>().finalState.activeSelf);
			Assert.Equal(string.Empty, WbMissionPrefabHelper.getPrefabPath(free.GetComponent<WbConstructionKitElement>().finalState));
		}
		finally
		{
			Application.dataPath = oldDataPath;
			Directory.Delete(dir, true);
		}
	}

	[Fact]
	public void weldVertecesMergesCloseVerticesAndKeepsTheFirstOnesChannels()
	{
		Mesh mesh = new Mesh();
		// two triangles of a quad, the shared edge's vertices duplicated (one of them slightly off), one vertex just beyond the distance
		mesh.vertices = new[] { new Vector3(0, 0, 0), new Vector3(0, 1, 0), new Vector3(1, 1, 0),
			new Vector3(0, 0, 0), new Vector3(1, 1.01f, 0), new Vector3(1, 0, 0), new Vector3(1, 0.1f, 0) };
		mesh.uv = new[] { new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 1), new Vector2(9, 9), new Vector2(9, 9), new Vector2(1, 0), new Vector2(5, 5) };
		mesh.triangles = new[] { 0, 1, 2, 3, 4, 5, 5, 4, 6 };

		Mesh welded = MeshExtensions.WeldVerteces(mesh, 0.05f);

		Assert.Equal(5, welded.vertexCount);
		Assert.Equal(new[] { 0, 1, 2, 0, 2, 3, 3, 2, 4 }, welded.triangles);
		Assert.Equal(new Vector2(1, 1), welded.uv[2]);
		Assert.Equal(new Vector3(1, 0.1f, 0), welded.vertices[4]);
	}
}
