/*
 * Exercises scene-side classes without the editor host: a delete-object action registers objects
 * the mission prefab helper must leave out of the final stage, a load-object action records
 * Resources paths and stage membership and rebuilds its objects after a save, and WeldVerteces
 * merges close vertices. Each prefab test first installs a fresh WbMissionPrefabHelper.instance
 * through newPrefabHelper, so the static helper calls work on a new instance. The load test points
 * Application.dataPath at a temporary folder and restores it and deletes the folder in finally.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// Scene classes: mission prefab helper (final stage, Resources paths), mesh welding.
public class SceneClassesTests
{
	private static GameObject child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	private static WbMissionPrefabHelper newPrefabHelper()
	{
		// The static instance is replaced, so the ignore list of an earlier test cannot carry
		// over.
		WbMissionPrefabHelper.instance = new GameObject("Mission").AddComponent<WbMissionPrefabHelper>();
		return WbMissionPrefabHelper.instance;
	}

	[Fact]
	public void deletedObjectIsLeftOutOfTheFinalStageUntilTheEntryIsRemoved()
	{
		newPrefabHelper();
		GameObject finalStage = new GameObject("FinalStage");
		GameObject wall = child(finalStage, "Wall");
		wall.AddComponent<WbConstructionKitElement>();
		WbActionDeleteObject deleteObject = new GameObject("Action").AddComponent<WbActionDeleteObject>();

		// The action first holds the stage; changing slot 0 to the wall inside it records the
		// wall's GUID and puts the wall on the helper's ignore list.
		deleteObject.addObjects(new UnityEngine.Object[] { finalStage });
		deleteObject.changeObject(wall, 0);

		Assert.Equal(WbMissionPrefabHelper.gameObjectToGUID(wall), deleteObject.uIDs[0]);
		Assert.True(WbMissionPrefabHelper.isIgnoreInFinalStage(wall));
		Assert.Single(WbMissionPrefabHelper.instance.ignoredInFinalStage);

		// Deleting entry 0 takes the wall off the ignore list again.
		deleteObject.deleteObject(0);
		Assert.False(WbMissionPrefabHelper.isIgnoreInFinalStage(wall));
	}

	[Fact]
	public void loadObjectStoresResourcesPathAndKeepsFinalStageObjectsInPlace()
	{
		string dir = Path.Combine(Path.GetTempPath(), "p5_" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Path.Combine(dir, "Assets", "Resources", "Kit"));
		// The prefab's element component points its construction and final state fields at the two
		// named children.
		File.WriteAllText(Path.Combine(dir, "Assets", "Resources", "Kit", "Wall.prefab"),
			"{ \"name\": \"Wall\", \"components\": [ { \"type\": \"WbConstructionKitElement\", \"fields\": { \"constructionState\": \"#/Construction\", \"finalState\": \"#/Final\" } } ],"
			+ " \"children\": [ { \"name\": \"Construction\" }, { \"name\": \"Final\" } ] }");
		string oldDataPath = Application.dataPath;
		// Resources paths resolve under dataPath, so "Kit/Wall" finds the prefab written above.
		Application.dataPath = Path.Combine(dir, "Assets");
		try
		{
			newPrefabHelper();
			GameObject finalStage = new GameObject("FinalStage");
			GameObject inFinalStage = WbMissionPrefabHelper.instantiatePrefab("Kit/Wall");
			inFinalStage.transform.parent = finalStage.transform;
			GameObject free = WbMissionPrefabHelper.instantiatePrefab("Kit/Wall");
			WbActionLoadObject loadObject = new GameObject("Action").AddComponent<WbActionLoadObject>();

			// For each object, addObjects records its Resources path and whether it lies under the
			// final stage; only objects outside it are reparented to the action and shown in their
			// construction state.
			loadObject.addObjects(new UnityEngine.Object[] { inFinalStage, free });

			Assert.Equal(new[] { "Kit/Wall", "Kit/Wall" }, loadObject.prefabNames);
			Assert.Equal(new[] { true, false }, loadObject.includedInFinalStage);
			Assert.Same(finalStage.transform, inFinalStage.transform.parent);
			Assert.Same(loadObject.transform, free.transform.parent);
			Assert.True(free.GetComponent<WbConstructionKitElement>().constructionState.activeSelf);
			Assert.False(free.GetComponent<WbConstructionKitElement>().finalState.activeSelf);
			// A child of a prefab instance has no Resources path of its own.
			Assert.Equal(string.Empty, WbMissionPrefabHelper.getPrefabPath(free.GetComponent<WbConstructionKitElement>().finalState));

			// saved in world space and loaded again: an entry whose prefab is gone keeps its place, the later ones their pose and scale
			GameObject gone = WbMissionPrefabHelper.instantiatePrefab("Kit/Wall"), last = WbMissionPrefabHelper.instantiatePrefab("Kit/Wall");
			last.transform.position = new Vector3(3, 0, 4);
			last.transform.localScale = new Vector3(2, 2, 2);
			loadObject.transform.position = new Vector3(10, 0, 0);
			loadObject.useWorldPositon = true;
			// gone and last are appended as entries 2 and 3.
			loadObject.addObjects(new UnityEngine.Object[] { gone, last });
			loadObject.onEditorSave();
			// With world positions, entry 3 is stored as (3, 0, 4) and not relative to the action
			// at (10, 0, 0).
			Assert.Equal(new Vector3(3, 0, 4), loadObject.positions[3]);
			loadObject.prefabNames[2] = "Kit/Gone";
			loadObject.loadedObjects.Clear();   // as read from the mission file
			// Rebuilding from the saved lists leaves a null placeholder for the missing prefab, so
			// entry 3 keeps index 3 and its pose.
			loadObject.initOnEditor(true);
			Assert.Null(loadObject.loadedObjects[2]);
			Assert.Equal(new Vector3(3, 0, 4), loadObject.loadedObjects[3].transform.position);
			Assert.Equal(new Vector3(2, 2, 2), loadObject.loadedObjects[3].transform.localScale);
			// Deactivation reaches the loaded objects too.
			loadObject.onActivate(false);
			Assert.False(loadObject.loadedObjects[3].activeSelf);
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
		// Traced with distance 0.05: vertex 3 equals vertex 0 and merges into 0, vertex 4 lies
		// 0.01 from vertex 2 and merges into 2, vertex 5 is new as index 3, and vertex 6 lies 0.1
		// from vertex 5 and becomes index 4. That gives 5 vertices and triangles 0 1 2, 0 2 3, 3 2
		// 4, and the dropped duplicates' (9, 9) UVs give way to the first vertex's.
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
