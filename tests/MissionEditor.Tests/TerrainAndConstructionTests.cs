// Jobs E14, E18-E21 through the editor host in-process; R10-R12 through their public calls in play mode.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEditor;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class TerrainAndConstructionTests : TempProject
{
	/// <summary>
	/// Serves both as the project-relative asset path and, without "Assets/Resources/", as the
	/// Resources path "Terrain/Grid".
	/// </summary>
	const string Res = "Assets/Resources/Terrain/";
	/// <summary>
	/// Taken before the constructor changes the working directory, and restored in Dispose.
	/// </summary>
	readonly string cwd = Directory.GetCurrentDirectory();

	// the repository's Assets plus Terrain/Grid.prefab (5 x 5 vertices, 1 m apart); the working folder is the project folder, as in Unity
	public TerrainAndConstructionTests()
	{
		string terrain = Path.Combine(dir, Res);
		Directory.CreateDirectory(terrain);
		StringBuilder obj = new StringBuilder();
		// Vertices go row by row with x running fastest, so the vertex at (x, z) is line z * 5 +
		// x, 1-based in OBJ face indices.
		for (int z = 0; z < 5; z++) for (int x = 0; x < 5; x++) obj.Append("v " + x + " 0 " + z + "\n");
		// i is the 1-based index of the cell's (x, z) corner; for x = z = 0, i = 1 gives faces 1 6
		// 2 and 2 6 7, that is (0,0),(0,1),(1,0) and (1,0),(0,1),(1,1), both split along the same
		// diagonal.
		for (int z = 0; z < 4; z++) for (int x = 0; x < 4; x++) { int i = z * 5 + x + 1; obj.Append("f " + i + " " + (i + 5) + " " + (i + 1) + "\nf " + (i + 1) + " " + (i + 5) + " " + (i + 6) + "\n"); }
		File.WriteAllText(Path.Combine(terrain, "GridMesh.obj"), obj.ToString());
		// The mesh filter references the OBJ by asset path, and the grid also carries the
		// precalculation and earth-logic parent components.
		File.WriteAllText(Path.Combine(terrain, "Grid.prefab"), "{ \"name\": \"Grid\", \"components\": [ { \"type\": \"MeshFilter\", \"fields\": { \"sharedMesh\": \"" + Res + "GridMesh.obj\" } }, { \"type\": \"WbEarthLogicPreCalculation\" }, { \"type\": \"WbEarthLogicParent\" } ] }");
		File.WriteAllText(Path.Combine(terrain, "Wall.mat"), "{ \"name\": \"Wall\", \"shader\": \"Diffuse\" }");
		// Project-relative asset paths in the tests resolve only because the working directory is
		// the temporary project.
		Directory.SetCurrentDirectory(dir);
	}

	public override void Dispose()
	{
		// The working directory goes back first, so the folder that base.Dispose deletes is no
		// longer the working directory.
		Directory.SetCurrentDirectory(cwd);
		base.Dispose();
	}

	static WbEarthLogicParent terrain()
	{
		// Each call makes a new prefab instance; the cut-face material is set because the prefab
		// does not assign one.
		WbEarthLogicParent p = ((GameObject)PrefabUtility.InstantiatePrefab(Resources.Load("Terrain/Grid", typeof(GameObject)))).GetComponent<WbEarthLogicParent>();
		p.cuttedMaterial = (Material)AssetDatabase.LoadAssetAtPath(Res + "Wall.mat", typeof(Material));
		return p;
	}

	// index of the earth vertex at (x, 0, z): the mesh file's vertices come in the order its faces name them
	static int at(WbEarthLogicParent p, float x, float z) { return p.Kdtree.findNearest(new Vector3(x, 0f, z)); }

	static WbConstructionKitElement element(string name, Transform parent, WbConstructionKitType type = WbConstructionKitType.Wall)
	{
		WbConstructionKitElement e = new GameObject(name).AddComponent<WbConstructionKitElement>();
		e.type = type;
		e.transform.parent = parent;
		e.constructionState = new GameObject("Construction");
		e.finalState = new GameObject("Final");
		// Each state gets a MeshRenderer so the style tests can give it a material or colour.
		foreach (GameObject s in new[] { e.constructionState, e.finalState }) { s.AddComponent<MeshRenderer>(); s.transform.parent = e.transform; }
		return e;
	}

	[Fact]
	public void terrainEditorInitsFormsPaintsAndKeepsMeshAssets()
	{
		WbEarthLogicParent p = terrain();
		// Digs at (2, 2) with the circle brush while recording a target height, then paints (1, 1)
		// blue, all in one script.
		string shown = EditorHost.Run("select Grid\nclick Init\nclick Edit\nclick Circle\nset Set Target Height = true\nsceneclick 2 2\nclick Paint\nset Paint Color = 0,0,1,1\nsceneclick 1 1\nframe");
		Assert.DoesNotContain("Exception", shown);
		WbEarthLogicVertex formed = p.EarthVertices[at(p, 2, 2)];
		Assert.True(formed.targetHeightSet && formed.worldPosition.y < 0f && formed.targetHeight < 0f);
		// The ground mesh vertex mirrors the earth vertex through indexOnGround.
		Assert.Equal(formed.worldPosition.y, p.grounds[0].Mesh.vertices[formed.indexOnGround].y);
		Assert.Equal(new Color32(0, 0, 255, 255), p.EarthVertices[at(p, 1, 1)].color);

		// Reset clears both the height and the target flag; Create Mesh Assets stores the ground
		// mesh inside Grid.prefab.
		EditorHost.Run("click Setup\nclick Reset Height\nclick Reset Target Height Set\nclick Debug\nclick Create Mesh Assets");
		Assert.Equal(0f, formed.worldPosition.y);
		Assert.False(formed.targetHeightSet);
		Assert.Equal(Res + "Grid.prefab", AssetDatabase.GetAssetPath(p.grounds[0].Mesh));
	}

	// a mission on the grid with a condition (or an action under a digging condition) of type T, opened in the editor inspector
	// as a click on its node does; then a polygon around the inner vertices
	static T authored<T>(WbEarthLogicParent p) where T : Object
	{
		GameObject m = new GameObject("Mission");
		// The grid is moved under the mission so that "select Mission/Grid" finds it, and Add
		// Stage creates the WbSubMission node used below.
		m.AddComponent<WbMission>().earthLogicParent = p;
		p.transform.parent = m.transform;
		EditorHost.Run("menu Mission Editor/Open\nclick Add Stage\nselect Mission/Grid\nclick Init\nselect Main Camera\nframe");
		WbMissionEditorMissionHierarchy h = WbMissionEditorMissionHierarchy.instance;
		// Action types need a digging condition as parent, so that condition is added first;
		// otherwise T itself is added.
		Object node = h.addCondition(h.allNodes.First(n => n.connectedObject is WbSubMission), typeof(WbMissionAction).IsAssignableFrom(typeof(T)) ? typeof(WbConditionDigging) : typeof(T));
		EditorHost.Run("frame");
		// node now refers to the action under that condition.
		if (typeof(WbMissionAction).IsAssignableFrom(typeof(T))) node = h.addAction(h.allNodes.First(n => n.connectedObject == node), typeof(T));
		EditorHost.Run("frame");
		WbMissionEditorInspector.open(node, h.allNodes.First(n => n.connectedObject == node), h, "Terrain");
		// The four ctrl-clicks at 0.6 and 3.4 outline a square that holds the vertices at 1, 2 and
		// 3 on both axes, the inner 3 x 3 of the grid.
		EditorHost.Run("frame\nclick Tools\nsceneclick 0.6 0.6 ctrl\nsceneclick 3.4 0.6 ctrl\nsceneclick 3.4 3.4 ctrl\nsceneclick 0.6 3.4 ctrl");
		return (T)node;
	}

	[Fact]
	public void diggingConditionSavesLoadsAndClearsItsTargetHeights()
	{
		WbEarthLogicParent p = terrain();
		WbConditionDigging digging = authored<WbConditionDigging>(p);
		// The target of -1 is set inside the polygon and saved into the condition; Reset Digging
		// Terrain then flattens the terrain again.
		string shown = EditorHost.Run("set Height to Set = -1\nclick Set Height\nclick Setup\nclick Save\nclick Reset Digging Terrain\nframe");
		Assert.DoesNotContain("Exception", shown);
		int middle = at(p, 2, 2);
		// Each polygon point marks its nearest vertex, in click order: (0.6, 0.6) marks (1, 1),
		// (3.4, 0.6) marks (3, 1) and so on.
		Assert.Equal(new List<int> { at(p, 1, 1), at(p, 3, 1), at(p, 3, 3), at(p, 1, 3) }, digging.markPointIndices);
		Assert.True(digging.targetHeights[middle] == -1f && digging.targetHeightsSet[middle]);
		Assert.Equal(0f, p.EarthVertices[middle].worldPosition.y);   // reset

		// Load Data puts the saved targets back on the terrain and the state switch applies them,
		// so the middle sinks below -0.5.
		EditorHost.Run("click Load Data\nframe\nclick Set State to Digging Terrain\nframe");
		Assert.True(p.EarthVertices[middle].targetHeight == -1f && p.EarthVertices[middle].worldPosition.y < -0.5f);

		// Answering no leaves the data; only the second click, answered yes, clears it.
		EditorHost.Run("answer no\nclick Clear Condition Data\nanswer yes\nclick Clear Condition Data");
		Assert.Empty(digging.markPointIndices);
	}

	[Fact]
	public void embeddedBrushRadiusAndStrengthShapeWhatASceneClickDigs()
	{
		WbEarthLogicParent p = terrain();
		authored<WbConditionDigging>(p);
		EditorHost.Run("click Circle\nset Radius = 2\nset Strength = -0.1\nsceneclick 2 2");
		// These brush fields are static and shared by all tests, so they are put back after this
		// test's click.
		WbEarthLogicParentEditor.radius = 1f;   // the brush's defaults for the other tests
		WbEarthLogicParentEditor.strength = -0.05f;
		Assert.True(p.EarthVertices[at(p, 2, 2)].worldPosition.y < -0.09f && p.EarthVertices[at(p, 3, 2)].worldPosition.y < 0f);   // 1 m off: inside radius 2
	}

	[Fact]
	public void aSceneDragMovesAPolygonPointThroughItsHandle()
	{
		WbEarthLogicParent p = terrain();
		authored<WbConditionDigging>(p);
		// A plain click near the first polygon point grabs its handle, and the drag moves it.
		EditorHost.Run("sceneclick 0.6 0.6\nscenedrag 1.6 1.1\nframe");
		Assert.Equal(new Vector3(1.6f, 0f, 1.1f), p.polyPoints[0]);
		Assert.Equal(at(p, 2, 1), p.markPointIndices[0]);   // the vertex it marks follows
		EditorHost.Run("scenedrag 0.1 0.1\nframe");
		// The origin vertex has index 0, so the following check tells that the mark really moved.
		Assert.Equal(0, at(p, 0, 0));
		Assert.Equal(0, p.markPointIndices[0]);   // vertex 0 too
	}

	[Fact]
	public void rollingConditionAndSetDiggingTerrainActionSaveTheirData()
	{
		WbEarthLogicParent p = terrain();
		WbConditionRolling rolling = authored<WbConditionRolling>(p);
		EditorHost.Run("click Set to be compressed\nclick Setup\nclick Save");
		// The middle lies inside the polygon and is marked for compression; the corner lies
		// outside and is not.
		Assert.True(rolling.targetCompression[at(p, 2, 2)] && rolling.targetCompressionSet[at(p, 2, 2)] && !rolling.targetCompression[at(p, 0, 0)]);

		// The host is reset so that the second mission is authored in a fresh editor.
		EditorHost.Reset();
		WbActionSetDiggingTerrain action = authored<WbActionSetDiggingTerrain>(p = terrain());
		EditorHost.Run("set Height to Set = 1\nclick Set Height\nclick Setup\nclick Save");
		WbEarthLogicVertex raised = p.EarthVertices[at(p, 2, 2)];   // the spike search in LateUpdate smooths the small raised patch
		// heights stores each vertex's displacement from its start position, and untouched
		// vertices store 0.
		Assert.True(action.heights[at(p, 2, 2)] > 0f && action.heights[at(p, 2, 2)] == raised.worldPosition.y - raised.startPosition.y && action.heights[at(p, 0, 0)] == 0f);
		Assert.Equal(Color.red, action.colors[at(p, 2, 2)]);   // over ground
	}

	[Fact]
	public void precalculationIsWrittenBesideThePrefabAndReadBack()
	{
		WbEarthLogicPreCalculation pre = terrain().GetComponent<WbEarthLogicPreCalculation>();
		string shown = EditorHost.Run("select Grid\nclick Pre Calculate\nclick Serialize Precalculation\nframe");
		Assert.DoesNotContain("Exception", shown);
		// The data file is named after the prefab with a _PreCalacData suffix, and the component
		// keeps its Resources path without extension.
		Assert.True(File.Exists(Path.Combine(dir, Res + "Grid_PreCalacData.bytes")));
		Assert.Equal("Terrain/Grid_PreCalacData", pre.preInfoDataPath);
		// Serializing moves the infos to the file and empties the list; Deserialize fills it
		// again.
		Assert.Empty(pre.preInfos);

		EditorHost.Run("click Deserialize\nframe");
		List<Vector3> v = pre.mesh.vertices.ToList();
		// Import order need not follow the grid, so vertices are found by position.
		WbEarthLogicPreInfos middle = pre.preInfos[v.IndexOf(new Vector3(2, 0, 2))];
		// Neighbours are encoded as x * 10 + z: the middle (2, 2) touches (1,2), (1,3), (2,1),
		// (2,3), (3,1) and (3,2), its four axis neighbours plus the two ends of the cells' shared
		// diagonal.
		Assert.Equal(new[] { 12, 13, 21, 23, 31, 32 }, middle.neighbors.Select(i => (int)(v[i].x * 10 + v[i].z)).OrderBy(i => i));
		Assert.True(!middle.isOnEdge && pre.preInfos[v.IndexOf(new Vector3(2, 0, 0))].isOnEdge);

		// ground inspector back to the parent; vertex inspector of a clicked vertex, then of its neighbour
		EditorHost.Run("click Init\nselect Grid/Ground0\nclick ^ Go to parent^\nframe");
		Assert.Same(pre.gameObject, Selection.activeGameObject);
		// Clicking the neighbour button 7 in the clicked vertex's foldout moves the vertex
		// inspector to vertex 7.
		shown = EditorHost.Run("click Debug\nsceneclick 2 2\nclick Vertex 12 Infos\nclick 7\nframe\nshow Inspector");
		Assert.Contains("Foldout \"Vertex 7 Infos\"", shown);
		// 25 is one past the last of the 25 vertices, so vertex 7 stays selected.
		shown = EditorHost.Run("set Vertex to select = 25\nclick Set as selectedVertex\nframe\nshow Inspector");   // one past the last vertex: kept
		Assert.DoesNotContain("Exception", shown);
		Assert.Contains("Foldout \"Vertex 7 Infos\"", shown);
	}

	[Fact]
	public void activateStagePanelAndActivatorInspectorLoadStages()
	{
		new GameObject("Mission").AddComponent<WbMission>();
		EditorHost.Run("menu Mission Editor/Open\nclick Add FinalStage\nclick Add new Stage\nclick Add new Stage\nframe");
		WbConstructionKitActivator activator = Object.FindObjectOfType<WbConstructionKitActivator>();
		// The activator lists the stages in order, with Final last.
		Assert.Equal(new[] { "Stage 1", "Stage 2", "Final" }, activator.stages.Select(s => s.name));
		WbConstructionKitElement first = element("Slab", activator.stages[0].transform), last = element("Roof", activator.stages[2].transform);

		EditorHost.Run("click Stage 2");
		Assert.True(first.finalState.activeSelf && !first.constructionState.activeSelf);   // built stage without own ConstructionFinal
		Assert.False(last.finalState.activeSelf);
		EditorHost.Run("click Final");
		// Final turns every final state on, then Deactivate All turns them all off.
		EditorHost.Run("click Deactivate All");
		Assert.False(first.finalState.activeSelf || last.finalState.activeSelf);

		EditorHost.Run("answer no\nclick Delete Stage 1.\nclick Delete Stage 2.\nframe");   // Stage 1 has children: asked
		Assert.Equal(new[] { "Stage 1", "Final" }, activator.stages.Select(s => s.name));
		Assert.Same(first.transform.parent.gameObject, activator.stages[0]);

		// With the final stage selected, Stage 1 shows its slab in the construction state.
		EditorHost.Run("select Mission/FinalStage\nclick Stage 1");
		Assert.True(first.constructionState.activeSelf);
	}

	[Fact]
	public void styleChooserRestylesAndHelperTagsKitPrefabs()
	{
		GameObject kit = new GameObject("Kit");
		kit.AddComponent<WbConstructionKitStyleChooser>();
		WbConstructionKitElement door = element("Door", kit.transform, WbConstructionKitType.Door), roof = element("Roof", kit.transform, WbConstructionKitType.Roof);
		for (int i = 0; i < 2; i++) new GameObject("Deco" + i).transform.parent = door.transform;
		door.decoObjects = new List<GameObject> { door.transform.FindChild("Deco0").gameObject, door.transform.FindChild("Deco1").gameObject };

		string shown = EditorHost.Run("select Kit\nclick 2\nset Construction Wall Material = " + Res + "Wall.mat\nclick Set Material\nclick Switch to Final");
		Assert.DoesNotContain("Exception", shown);
		// The chosen style shows only Deco1, and Switch to Final swaps the roof to its final
		// state.
		Assert.True(door.decoObjects[1].activeSelf && !door.decoObjects[0].activeSelf && roof.finalState.activeSelf && !roof.constructionState.activeSelf);
		// The material reaches the door's construction state but not the roof's.
		Assert.Equal("Wall", door.constructionState.GetComponent<MeshRenderer>().sharedMaterial.name);
		Assert.Null(roof.constructionState.GetComponent<MeshRenderer>().sharedMaterial);

		// elements of two kits sharing one mesh asset, coloured differently: each keeps its colour, the asset stays as it is
		GameObject kit2 = new GameObject("Kit2");
		kit2.AddComponent<WbConstructionKitStyleChooser>();
		WbConstructionKitElement other = element("Wall", kit2.transform);
		Mesh shared = (Mesh)AssetDatabase.LoadAssetAtPath(Res + "GridMesh.obj", typeof(Mesh));
		foreach (WbConstructionKitElement e in new[] { door, other }) e.finalState.AddComponent<MeshFilter>().sharedMesh = shared;
		// #66 is the colour field in the style chooser's inspector, set once for each kit.
		EditorHost.Run("show Inspector\nset #66 = 1,0,0,1\nclick Set Color\nselect Kit2\nframe\nshow Inspector\nset #66 = 0,0,1,1\nclick Set Color\nframe");
		Assert.All(door.finalState.GetComponent<MeshFilter>().sharedMesh.colors32, c => Assert.Equal(new Color32(255, 0, 0, 255), c));
		Assert.All(other.finalState.GetComponent<MeshFilter>().sharedMesh.colors32, c => Assert.Equal(new Color32(0, 0, 255, 255), c));
		// Both elements hold 25 colours, one per grid vertex, while the shared asset has none, so
		// each element got its own copy of the mesh.
		Assert.Equal(new[] { 25, 25, 0 }, new[] { door.finalState.GetComponent<MeshFilter>().sharedMesh.colors32.Length, other.finalState.GetComponent<MeshFilter>().sharedMesh.colors32.Length, shared.colors32.Length });

		File.WriteAllText(Path.Combine(dir, Res + "Piece.prefab"), "{ \"name\": \"Piece\", \"children\": [ { \"name\": \"Construction\" }, { \"name\": \"Final\" } ] }");
		// With the Terrain folder selected, the helper adds element components to the prefabs in
		// it.
		Selection.activeObject = AssetDatabase.LoadAssetAtPath(Res.TrimEnd('/'), typeof(Object));
		WbConstructionKitHelper.addConstructionKitElementScript();
		WbConstructionKitElement tagged = ((GameObject)AssetDatabase.LoadAssetAtPath(Res + "Piece.prefab", typeof(GameObject))).GetComponent<WbConstructionKitElement>();
		Assert.True(tagged.constructionState.name == "Construction" && tagged.finalState.name == "Final");
		GameObject plain = (GameObject)AssetDatabase.LoadAssetAtPath(Res + "Grid.prefab", typeof(GameObject));
		Assert.Same(plain, plain.GetComponent<WbConstructionKitElement>().finalState);   // no state children: the whole prefab is final
	}

	[Fact]
	public void concretePourRisesAndSpreads()
	{
		// Play mode is needed for the runtime calls and the frames below.
		EditorHost.Run("play");
		WbConcreteLogicParent concrete = new GameObject("Concrete").AddComponent<WbConcreteLogicParent>();
		concrete.transform.position = new Vector3(10f, 0f, 0f);   // placed away from the origin: init works there and puts it back
		WbConstructionKitElement slab = element("Slab", null);
		slab.concretePlaneElement = Object.Instantiate(terrain().GetComponent<MeshFilter>().gameObject) as GameObject;
		slab.concretePlaneElement.transform.localScale = new Vector3(0.25f, 1f, 0.25f);   // pour cells closer than 0.45 m
		concrete.targets.Add(slab);
		concrete.init();
		// At a scale of 0.25, (0.5, 0.5) is the grid's vertex (2, 2) and (0.75, 0.5) the next one
		// along x.
		int middle = concrete.kdTree.findNearest(new Vector3(0.5f, 0f, 0.5f)), side = concrete.kdTree.findNearest(new Vector3(0.75f, 0f, 0.5f));
		// Ten pours of 0.05 with three frames after each total 0.5, the sum checked below.
		for (int i = 0; i < 10; i++) { concrete.setVertexChange(middle, 0.05f); EditorHost.Run("frame 3"); }
		Assert.True(concrete.getProgress() > 0.05f && concrete.verticesHeight[side] > 0f);   // spread to the neighbours
		Assert.Equal(0.5f, concrete.verticesHeight.Sum(), 4);   // as much as was poured
		Assert.Equal(concrete.verticesHeight.Max(), concrete.verticesHeight[middle]);
		// The combined plane mesh shows each vertex's height as its y.
		Assert.Equal(concrete.verticesHeight[middle], concrete.combinedConcretePlaneMesh.vertices[middle].y, 5);
		Assert.True(concrete.checkSet(middle, 0.05f));   // room left around the middle

		WbConcreteLogicParent pipe = new GameObject("Pipe").AddComponent<WbConcreteLogicParent>();
		for (int i = 0; i < 5; i++)   // five drilling pipe parts with a construction state and no construction final state
		{
			WbConstructionKitElement part = element("Part" + i, null);
			part.concretePlaneElement = Object.Instantiate(terrain().GetComponent<MeshFilter>().gameObject) as GameObject;
			pipe.targets.Add(part);
		}
		// A pipe of parts without a construction final state still gets its kd-tree built.
		pipe.init(null, true);
		Assert.NotNull(pipe.kdTree);
	}

	[Fact]
	public void constructionSiteLoadsStatesFinalStageAndCraneAreas()
	{
		File.WriteAllText(Path.Combine(dir, Res + "SiteFinal.prefab"), "{ \"name\": \"SiteFinal\" }");
		EditorHost.Run("play");
		WbConstructionSite site = new GameObject("Site").AddComponent<WbConstructionSite>();
		// A Resources path to the prefab written above.
		site.finalStatePrefabPath = "Terrain/SiteFinal";
		site.connectedMissionId = "Mission1";
		site.craneLocalPositions.Add(new Vector3(3f, 0f, 0f));
		site.craneLocalRotations.Add(Quaternion.identity);
		GameObject stage = new GameObject("FinalStage");
		// The stage ends up under the site's loaded final state.
		site.setFinalStage(stage);
		Assert.Same(site.finalState.transform, stage.transform.parent);

		// One crane area is loaded per stored local position, here at (3, 0, 0) since the site is
		// at the origin.
		site.enableCraneAreas(true);
		WbCraneArea area = site.loadedCraneAreas.Single();
		Assert.True(area.transform.position == new Vector3(3f, 0f, 0f) && area.diggingTerrainLockPoints.Count == 4);
		// The string is taken while the state is final and the areas are on, which is what
		// setParameters restores below.
		string stored = site.getParametersString();
		site.enableCraneAreas(false);
		Assert.False(area.gameObject.activeSelf);

		site.connectedMissionId = string.Empty;
		site.setState(WbConstructionSiteState.Pre);
		// Pre has no prefab path, so no state object is loaded.
		Assert.Null(site.preState);   // no prefab for that state
		site.setParameters(stored);
		// Restoring the string brings back the final state, the active area and the mission id
		// cleared above.
		Assert.True(site.state == WbConstructionSiteState.Final && site.finalState != null && area.gameObject.activeSelf);
		Assert.Equal("Mission1", site.connectedMissionId);
	}

	[Fact]
	public void diggingTerrainDeformsAndReportsProgress()
	{
		EditorHost.Run("play");
		WbEarthLogicParent p = terrain();
		p.StartSetup();
		// The setup runs and one frame passes before the targets are loaded.
		EditorHost.Run("frame");
		int middle = at(p, 2, 2), inner = at(p, 1, 1);
		float[] heights = new float[25];
		bool[] compressed = new bool[25];
		heights[middle] = heights[inner] = -1f;
		compressed[middle] = compressed[inner] = true;
		// The targets load as coroutines, which advance with the frames run next.
		p.StartCoroutine(p.loadTargetHeights(heights));
		p.StartCoroutine(p.loadTargetCompression(compressed, compressed));
		EditorHost.Run("frame 3");

		List<WbEarthLogicVertex> moved = null;
		// Moves the middle down 0.5, half way to its target of -1.
		p.EarthVertices[middle].move(-0.5f, new Vector3(0f, -1f, 0f), ref moved, 2);
		Assert.True(p.EarthVertices[middle].setCompressed(true));
		Assert.False(p.EarthVertices[at(p, 0, 0)].setCompressed(true));   // edge
		EditorHost.Run("frame 3");
		// Only part of the depth of the two targeted vertices is dug, so progress stays between 0
		// and 0.5.
		Assert.True(p.DiggingProgress > 0f && p.DiggingProgress < 0.5f);
		// Only the middle has been compressed, one of the two vertices marked for compression,
		// giving 0.5.
		Assert.Equal(0.5f, p.getRollingProgress());
		Assert.True(p.grounds[0].Mesh.vertices[p.EarthVertices[middle].indexOnGround].y < 0f);
	}
}
