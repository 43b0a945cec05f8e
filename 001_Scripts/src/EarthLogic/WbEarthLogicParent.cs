/*
 * Keeps a deformable terrain as a list of WbEarthLogicVertex objects spread over several
 * WbEarthLogicGround meshes, and moves, compresses, colours, smooths and saves those vertices.
 * After deserialization, recreate rebuilds the per-ground lists, the neighbour links and a KD
 * tree; tree queries return indices into earthVertices. addChangedGround queues grounds in
 * changedGrounds, and LateUpdate flushes that queue every frame, sometimes adds a smoothing pass,
 * and runs spike removal over lastChangedVertices. Target heights and compressions loaded from
 * arrays drive DiggingProgress and getRollingProgress. onStore and onRestore save changed vertices
 * as Base64 text, and restoring waits until isInitialized is set.
 */
using System;
using UnityEditor;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

[SelectionBase]
[ExecuteInEditMode]
[RequireComponent(typeof(WbEarthLogicPreCalculation))]
public partial class WbEarthLogicParent : WbRestorableObject {

	[HideInInspector]
	public Material cuttedMaterial;
	[HideInInspector]
	public PhysicMaterial offroadMaterial;
	public bool debug;
	/// <summary>
	/// Gates the queries and every coroutine that waits before touching vertices; recreate sets it,
	/// and destroyChilds and StartSetup clear it.
	/// </summary>
	public bool isInitialized = false;
	/// <summary>
	/// While true, onVehicleEnter does not call StartSetup again; destroyChilds clears it.
	/// </summary>
	public bool isInitializing = false;
	[HideInInspector]
	public GameObject colliderPrefab;
	public float earthUnloadValueExcavator = 0.01f;
	public float earthUnloadValueBulk      = 0.014f;
	public bool selectOnlyParent           = true;
	public float cutSize                   = 6f;
	public string dataPath                 = String.Empty;
	public float maxDepth                  = -5f;
	public float maxDrillingDepth			   = -10f;

	/// <summary>
	/// Master vertex list whose index is shared by KD tree results, the target arrays, stored
	/// records and transformToEarthVertex.
	/// </summary>
	[SerializeField]
	[HideInInspector]
	private List<WbEarthLogicVertex> earthVertices = new List<WbEarthLogicVertex>();

	[SerializeField]
	[HideInInspector]
	private List<WbEarthLogicVertex> correspondends = new List<WbEarthLogicVertex>();

	[SerializeField]
	[HideInInspector]
	public WbKDTree kdtree;

	/// <summary>
	/// Not serialized, so recreate rebuilds it with one inner list per entry of grounds.
	/// </summary>
	[System.NonSerialized]
	[HideInInspector]
	private List<List<WbEarthLogicVertex>> earthVerticesOnGround = new List<List<WbEarthLogicVertex>>();

	/// <summary>
	/// Order matters: a ground's position here must match its indexOnParent and the indexOfGround
	/// stored on correspondents.
	/// </summary>
	public List<WbEarthLogicGround> grounds = new List<WbEarthLogicGround>();

	/// <summary>
	/// When positive, updateChangedGrounds yields after each ground; zero or less updates every
	/// queued ground in one frame.
	/// </summary>
	public int groundUpdateIntervall;
	/// <summary>
	/// Stops LateUpdate from starting another updateMeshes while one is still pending.
	/// </summary>
	private bool    updateIsRunning = false;
	public  int     colliderUpdate  = 50;

	/// <summary>
	/// Pool of deactivated collider objects handed back through releaseColliderObject and reused by
	/// getFreeColliderObject.
	/// </summary>
	[HideInInspector]
	private Stack<GameObject> colliderStack = new Stack<GameObject>();
	/// <summary>
	/// Every collider this component instantiated, including those still in use, so
	/// unregisterFromParent can destroy them all.
	/// </summary>
	private List<GameObject>  colliderObjects = new List<GameObject>();

	private WbEarthLogicPreCalculation preCalculation;
	public  WbEarthLogicPreCalculation surroundingPreCalculation;

	/// <summary>
	/// Only the first this many entries of earthVertices take part in target heights, compression,
	/// colours and progress, and every loaded array must have exactly this length.
	/// </summary>
	public int diggingMeshVerticesCount = 0;

	/// <summary>
	/// Grounds whose meshes must be rebuilt; LateUpdate drains the queue through updateMeshes.
	/// </summary>
	private List<WbEarthLogicGround> changedGrounds = new List<WbEarthLogicGround>();
	private bool sourroundingMeshPresent = false;

	public List<int> markPointIndices = new List<int>();
	public float maxAverageChange = 1f;
	public int maxNbOfCycles      = 2;

	public bool combineIsRunning 	= false;
	/// <summary>
	/// Counter limit for smoothing: with countToSmooth 3, smoothCount goes 0→1→2→3 over qualifying
	/// frames, and smoothing starts on the fourth, which resets it to 0.
	/// </summary>
	public int countToSmooth;
	public int smoothCount        = 0;

	public WbLocationName locationName 						= WbLocationName.Undefined;
	public bool           enableOnLocationEnter    = false;
	private WbLocation             location;
	private WbLocationEventVehicle locationEvent;
	public WbVehicleFunctionCategory vehicleFunctionCategory;
	public WbVehicleFunctionSubCategory vehicleFunctionSubCategory = WbVehicleFunctionSubCategory.Any;
	public bool enableOnStart        = false;
	/// <summary>
	/// True while lerpTargetHeights runs; LateUpdate does not smooth meanwhile.
	/// </summary>
	public bool isLerping            = false;
	public bool isBlocked            = false;

	private WbConstructionSite constructionSite = null;

	/// <summary>
	/// While true, LateUpdate leaves changedGrounds queued.
	/// </summary>
	public bool waitWithUpdate       = false;

	public List<Plane> planesVertical = new List<Plane>();
	public List<Plane> planesHorizontal = new List<Plane>();

	/// <summary>
	/// Sum of the current height offsets of target vertices; with sumTargetDistances it forms
	/// DiggingProgress.
	/// </summary>
	public float sumDistances           = 0f;
	private float sumTargetDistances    = 0f;

	/// <summary>
	/// smooth yields once its counter reaches this value, so it does countToYield + 1 moved
	/// vertices per frame; the counter is a field and carries over between runs.
	/// </summary>
	public int countToYield             = 200;

	[HideInInspector]
	public List<WbEarthLogicVertex> changedVertices = new List<WbEarthLogicVertex>();

	[HideInInspector]
	public List<WbEarthLogicVertex> lastChangedVertices = new List<WbEarthLogicVertex>();

	/// <summary>
	/// Lets only one of setToTargetPosition(arrays) and lerpTargetHeights move vertices at a time;
	/// the other waits frame by frame.
	/// </summary>
	private bool settingToTargetHeight  = false;
	private int verticesSinceYield = 0;

	private bool findingSpikes = false;

	public List<WbVehicleComponent> registeredComponents = new List<WbVehicleComponent>();

	/// <summary>
	/// onRestore adds itself here when called before setup has finished.
	/// </summary>
	public List<Action> initializedCallbacks = new List<Action>();

	public bool doSmoothing = true;

	public List<Vector3> polyPoints = new List<Vector3>();

	public void Start() {

	}

	/// <summary>
	/// A given construction site replaces the stored one, and a null argument keeps it. Setup runs
	/// only in play mode and only when no vertices exist yet; isInitialized is cleared first in
	/// either case.
	/// </summary>
	public void StartSetup(WbConstructionSite constructionSite = null, bool registerDiggingTerrain = false) {
		if (constructionSite != null) {
			this.constructionSite = constructionSite;
		}
		if (Application.isPlaying) {
			isInitialized = false;
			if (earthVertices.Count == 0) {
				if (Application.isPlaying) {
					StartCoroutine(init(Time.realtimeSinceStartup, true, registerDiggingTerrain));
				} else {
					WbEditorCoroutine.start(init(Time.realtimeSinceStartup, true, registerDiggingTerrain));
				}
			}
		}
	}

	/// <summary>
	/// In the editor, outside the game scene, rebuilds the runtime-only state after the component
	/// is enabled.
	/// </summary>
	void OnEnable() {
		if (!Application.isPlaying) {
			if (EditorApplication.currentScene == "Assets/Scenes/02-Game.unity") {
				return;
			}
			recreate();
		}
	}

	/// <summary>
	/// Runs only when vertices exist. Each vertex is filed under its ground's indexOnParent.
	/// Neighbour objects are rebuilt when stored indices exist but the object lists are empty, as
	/// after deserialization. The KD tree is built before the links are restored. Correspondents
	/// get their parent and ground back. Tangents are then reassigned on every ground mesh.
	/// </summary>
	public void recreate() {
		if (earthVertices.Count > 0) {
			if (earthVerticesOnGround == null || earthVerticesOnGround.Count == 0) {
				earthVerticesOnGround = new List<List<WbEarthLogicVertex>>();
				for (int i = 0, c = grounds.Count; i < c; i++) {
					earthVerticesOnGround.Add(new List<WbEarthLogicVertex>());
				}
				foreach (WbEarthLogicVertex vertex in earthVertices) {
					vertex.calculateLocalToWorldPosition();
					earthVerticesOnGround[vertex.ground.indexOnParent].Add(vertex);
				}
			}

			if (earthVertices[0].neighborsIndices.Count > 0 && earthVertices[0].neighbors.Count == 0) {
				createKDTree();
				foreach (WbEarthLogicVertex vertex in earthVertices) {
					vertex.restoreNeighborsAndCorrespondets(this);
					foreach (WbEarthLogicVertex c in vertex.correspondents) {
						c.parent = this;
						c.ground = grounds[c.indexOfGround];
					}
				}
			}
			isInitialized = true;
		}

		foreach (WbEarthLogicGround ground in grounds) {
			ground.mesh.tangents = ground.tangents;
		}
	}

	public void OnDestroy() {

	}

	public void destroyChilds() {
		changedGrounds.Clear();
		earthVerticesOnGround.Clear();
		earthVertices.Clear();
		grounds.Clear();
		isInitialized = false;
		isInitializing = false;
		kdtree = null;

		// No increment: DestroyImmediate takes the child out of the hierarchy at once, so index 0
		// is always the next child.
		for (int i = 0; i < transform.childCount;) {
			DestroyImmediate(transform.GetChild(i).gameObject);
		}
	}

	/// <summary>
	/// Point i is earthVertices[i].worldPosition, so tree results index straight into
	/// earthVertices; rebuild it whenever that list or the positions it relies on change.
	/// </summary>
	public void createKDTree() {
		int c = earthVertices.Count;
		Vector3[] points = new Vector3[c];
		for (int i = 0; i < c; i++) {
			points[i] = earthVertices[i].worldPosition;
		}

		kdtree = WbKDTree.makeFromPoints(points);
	}

	public void LateUpdate() {
		// findingSpikes keeps a second spike pass from starting until the first finishes.
		if (!findingSpikes && lastChangedVertices.Count > 0) {
			findingSpikes = true;
			StartCoroutine(findSpikes());
		}

		if (!waitWithUpdate && !updateIsRunning && changedGrounds.Count > 0) {
			updateIsRunning = true;
			// Smoothing is counted only on frames where it is allowed, so the interval counts
			// frames that have both queued grounds and smoothing enabled.
			if (doSmoothing && isInitialized && !isLerping) {
				if (smoothCount == countToSmooth) {
					StartCoroutine(smooth(false));
					smoothCount = 0;
				} else {
					smoothCount++;
				}
			}
			StartCoroutine(updateMeshes(false));
		}
	}

	/// <summary>
	/// Each ground is removed at index i after its update, so the loop empties the whole queue in
	/// one frame. updateIsRunning is cleared before the final yield.
	/// </summary>
	public IEnumerator updateMeshes(bool updateColliderNow = false) {
		for(int i = 0; i < changedGrounds.Count;) {
			WbEarthLogicGround ground = changedGrounds[i];
			ground.updateMesh(ground.newVertices, true, updateColliderNow);
			changedGrounds.RemoveAt(i);
		}
		updateIsRunning = false;
		yield return null;
	}

	public void addChangedGround(WbEarthLogicGround changedGround, int updateColliderIntervall = -1, bool skipColliderUpdate = false) {
		// A non-negative interval updates the mesh at once with that collider interval. The
		// default -1 queues the ground for LateUpdate instead.
		if (updateColliderIntervall >= 0) {
			changedGround.updateMesh(changedGround.newVertices, true, false, updateColliderIntervall, skipColliderUpdate);
		} else {
			changedGrounds.AddIfNotContained(changedGround);
		}
	}

	public IEnumerator updateChangedGrounds() {
		for (int i = 0; i < changedGrounds.Count;) {
			WbEarthLogicGround ground = changedGrounds[i];
			ground.updateMesh(ground.newVertices, true, false);
			changedGrounds.RemoveAt(i);
			if (groundUpdateIntervall > 0) {
				yield return groundUpdateIntervall;
			}
		}
	}

	public void resetTargetHeight(bool resetTargetHeightSet = false) {
		foreach (WbEarthLogicVertex vertex in EarthVertices) {
			vertex.resetTargetHeight(resetTargetHeightSet);
		}
	}

	public void resetTargetCompression(bool resetCompressionSet = false) {
		foreach (WbEarthLogicVertex vertex in EarthVertices) {
			vertex.resetTargetCompression(resetCompressionSet);
		}
	}

	/// <summary>
	/// Same as setToTargetPosition, but waits one frame first. targetHeight is an offset from
	/// startPosition, so a vertex starting at y 2 with target -0.5 ends at 1.5. Neighbours within 3
	/// units are set to their current position and lose isMoved, which keeps them out of smooth.
	/// </summary>
	public IEnumerator setToTargetPositionCoroutine(bool clearTargetHeight = false, bool clearMoved = false) {
		yield return null;
		for(int i = 0; i < diggingMeshVerticesCount; i++) {
			WbEarthLogicVertex vertex = earthVertices[i];
			if (vertex.targetHeightSet) {
				Vector3 pos = vertex.startPosition;
				pos.y += vertex.targetHeight;
				vertex.setPosition(pos, null);
				foreach (var neighbor in vertex.neighbors) {
					if (Vector3.Distance(vertex.worldPosition, neighbor.worldPosition) < 3f) {
						neighbor.setPosition(neighbor.worldPosition);
						neighbor.isMoved = false;
					}
				}
				if (clearMoved) {
					vertex.isMoved = false;
				}
				if (clearTargetHeight) {
					vertex.targetHeight = 0f;
				}
			}
		}
		foreach (WbEarthLogicGround ground in grounds) {
			ground.updateMesh(ground.newVertices, true, true);
		}
	}

	/// <summary>
	/// Runs synchronously over the target vertices and then rebuilds every ground mesh with
	/// collider updates.
	/// </summary>
	public void setToTargetPosition(bool clearTargetHeight = false, bool clearMoved = false) {
		for(int i = 0; i < diggingMeshVerticesCount; i++) {
			WbEarthLogicVertex vertex = earthVertices[i];
			if (vertex.targetHeightSet) {
				Vector3 pos = vertex.startPosition;
				pos.y += vertex.targetHeight;
				vertex.setPosition(pos, null);
				foreach (var neighbor in vertex.neighbors) {
					if (Vector3.Distance(vertex.worldPosition, neighbor.worldPosition) < 3f) {
						neighbor.setPosition(neighbor.worldPosition);
						neighbor.isMoved = false;
					}
				}
				if (clearMoved) {
					vertex.isMoved = false;
				}
				if (clearTargetHeight) {
					vertex.targetHeight = 0f;
				}
			}
		}
		foreach (WbEarthLogicGround ground in grounds) {
			ground.updateMesh(ground.newVertices, true, true);
		}
	}

	/// <summary>
	/// Waits for the shared lock and then for setup. Arrays whose length is not
	/// diggingMeshVerticesCount change nothing, and the progress sums stay as they were. x and z
	/// keep the current world position. sumTargetDistances adds each vertex's own targetHeight, not
	/// the array value.
	/// </summary>
	public IEnumerator setToTargetPosition(float[] targetHeights, bool[] targetHeightsSet, bool clearTargetHeight = false, bool clearMoved = false, bool skipColliderUpdate = false) {
		while (settingToTargetHeight) {
			yield return null;
		}
		settingToTargetHeight = true;
		while (!isInitialized) {
			yield return null;
		}
		if (targetHeights != null && targetHeights.Length == diggingMeshVerticesCount &&
			targetHeightsSet != null && targetHeightsSet.Length == diggingMeshVerticesCount) {
			sumTargetDistances = 0f;
			sumDistances = 0f;
			for(int i = 0; i < targetHeights.Length; i++) {
				if (!targetHeightsSet[i]) {
					continue;
				}
				WbEarthLogicVertex vertex = earthVertices[i];
				Vector3 pos = vertex.worldPosition;
				pos.y = vertex.startPosition.y + targetHeights[i];
				vertex.setPosition(pos, null, false, false, true, -1, false, skipColliderUpdate, false, false);
				sumTargetDistances += earthVertices[i].targetHeight;
			}
		}
		settingToTargetHeight = false;
	}

	public void setToTargetCompression() {
		for(int i = 0; i < diggingMeshVerticesCount; i++) {
			WbEarthLogicVertex vertex = earthVertices[i];
			// Only vertices whose target is true are changed; a false target never clears existing
			// compression.
			if (vertex.targetCompression) {
				vertex.setCompressed(vertex.targetCompression);
			}
		}
		foreach (WbEarthLogicGround ground in grounds) {
			ground.updateMesh(ground.newVertices, true, true);
		}
	}

	/// <summary>
	/// Both arrays must match diggingMeshVerticesCount, otherwise an error is logged. Vertices
	/// whose set flag is true become compressed.
	/// </summary>
	public IEnumerator setToTargetCompression(bool[] targetCompression, bool[] targetCompressionSet) {
		while (!isInitialized) {
			yield return null;
		}
		if (targetCompression != null && targetCompression.Length == diggingMeshVerticesCount &&
			targetCompressionSet != null && targetCompressionSet.Length == diggingMeshVerticesCount) {
			for(int i = 0; i < targetCompression.Length; i++) {
				WbEarthLogicVertex vertex = earthVertices[i];
				if (targetCompressionSet[i]) {
					vertex.setCompressed(true);
				}
			}
			foreach (WbEarthLogicGround ground in grounds) {
				ground.updateMesh(ground.newVertices, true, true);
			}
		} else {
			Debug.LogError("Could not set Target Compression!");
		}
	}

	public void resetVertices() {
		foreach (WbEarthLogicVertex vertex in earthVertices) {
			vertex.reset();
		}
	}

	/// <summary>
	/// Sums the current y offsets of target vertices, e.g. -0.5 and -1.0 give -1.5, so
	/// DiggingProgress can be rebuilt after a restore.
	/// </summary>
	public void restoreDiggingProgress() {
		sumDistances = 0f;
		for (int i = 0; i < diggingMeshVerticesCount; i++) {
			WbEarthLogicVertex vertex = earthVertices[i];
			if (vertex.targetHeightSet) {
				sumDistances += vertex.worldPosition.y - vertex.startPosition.y;
			}
		}
	}

	/// <summary>
	/// Share of compression-target vertices already compressed, e.g. 3 of 4 gives 0.75. With no
	/// targets, InverseLerp(0, 0, 0) gives 0.
	/// </summary>
	public float getRollingProgress() {
		int sum = 0;
		int count = 0;
		for (int i = 0; i < diggingMeshVerticesCount; i++) {
			WbEarthLogicVertex vertex = earthVertices[i];
			if (vertex.targetCompressionSet) {
				if (vertex.isCompressed) {
					sum++;
				}
				count++;
			}
		}
		return Mathf.InverseLerp(0f, count, sum);
	}

	/// <summary>
	/// Clamped to 0..1 by InverseLerp, and works for negative digging sums: target -3 and current
	/// -1.5 give 0.5. With a zero target sum it returns 0.
	/// </summary>
	public float DiggingProgress {
		get {
			return Mathf.InverseLerp(0f, sumTargetDistances, sumDistances);
		}
	}

	/// <summary>
	/// Polygon points are handed to the KD tree as given; each returned index maps into
	/// EarthVertices.
	/// </summary>
	public List<WbEarthLogicVertex> getVerticesInPolygon(Vector2[] polygon) {
		List<WbEarthLogicVertex> vertices = new List<WbEarthLogicVertex>();
		List<int> indices = kdtree.findNearestInPolygon(polygon);
		foreach(int i in indices) {
			vertices.Add(EarthVertices[i]);
		}
		return vertices;
	}

	/// <summary>
	/// Holds the same lock as setToTargetPosition. Vertices are collected only while
	/// DiggingProgress is below 0.99, and only those more than 0.05 from their target. They are
	/// then set in one pass, and isBlocked is cleared at the end.
	/// </summary>
	public IEnumerator lerpTargetHeights(bool clearMoved = false, bool skipChanged = false) {
		while (settingToTargetHeight) {
			yield return null;
		}
		settingToTargetHeight = true;
		isLerping = true;
		List<WbEarthLogicVertex> verticesToLerp = new List<WbEarthLogicVertex>();
		if (DiggingProgress < 0.99f) {
			for(int i = 0; i < diggingMeshVerticesCount; i++) {
				WbEarthLogicVertex vertex = earthVertices[i];
				if (vertex.targetHeightSet && Mathf.Abs(vertex.worldPosition.y - vertex.startPosition.y - vertex.targetHeight) > 0.05) {
					verticesToLerp.Add(vertex);
				}
			}
		}
		for (int i = 0; i < verticesToLerp.Count; i++) {
			WbEarthLogicVertex vertex = verticesToLerp[i];
			if (skipChanged && vertex.isChanged) {
				continue;
			}
			Vector3 pos = vertex.startPosition;
			pos.y = vertex.startPosition.y + vertex.targetHeight;
			vertex.setPosition(pos, null, false, true, true, -1, false, true, false);
			if (clearMoved) {
				vertex.isMoved = false;
			}
		}
		isLerping = false;
		isBlocked = false;
		settingToTargetHeight = false;
		yield break;
	}

	/// <summary>
	/// Waits for setup. The array must match diggingMeshVerticesCount or nothing is coloured.
	/// skipChanged leaves vertices marked isChanged untouched.
	/// </summary>
	public IEnumerator setColors(Color[] colors, bool skipChanged = false) {
		while (!isInitialized) {
			yield return null;
		}
		if (colors != null && colors.Length == diggingMeshVerticesCount) {
			for (int i = 0; i < colors.Length; i++) {
				if (skipChanged && earthVertices[i].isChanged) {
					continue;
				}
				earthVertices[i].setColor(colors[i], true, true);
			}
		}

	}

	/// <summary>
	/// A null array ends the coroutine at once, without the callback. isDrilling needs
	/// targetHeightsSet to be non-null, because it is read per vertex. A matching flag array sets
	/// each vertex's flag, and in drilling mode flags already true are kept. Without flags, any
	/// non-zero height marks the vertex set. The callback runs even when the length check fails.
	/// </summary>
	public IEnumerator loadTargetHeights(float[] loadedTargetHeights, bool setToTargetHeight = false, bool[] targetHeightsSet = null, bool clearMoved = false, Action callback = null, bool skipChanged = false, bool isDrilling = false) {
		if (loadedTargetHeights != null) {
			while (!isInitialized) {
				yield return null;
			}
			bool setTargetHeightSet = false;
			if (targetHeightsSet!= null && targetHeightsSet.Length == loadedTargetHeights.Length) {
				setTargetHeightSet = true;
			}
			if (loadedTargetHeights.Length == diggingMeshVerticesCount) {
				sumTargetDistances = 0f;
				sumDistances = 0f;
				for (int i = 0; i < loadedTargetHeights.Length; i++) {
					// Waits frame by frame until setup has created vertex i.
					while (i >= earthVertices.Count) {
						yield return null;
					}

					if (!isDrilling || targetHeightsSet[i]) {
						earthVertices[i].targetHeight = loadedTargetHeights[i];
					}
					if (setTargetHeightSet) {
						if (!isDrilling || !earthVertices[i].targetHeightSet) {
							earthVertices[i].targetHeightSet = targetHeightsSet[i];
						}
					} else {
						if (loadedTargetHeights[i] != 0f) {
							earthVertices[i].targetHeightSet = true;
						}
					}
					if (earthVertices[i].targetHeightSet) {
						sumTargetDistances += earthVertices[i].targetHeight;
					}
				}

				if (setToTargetHeight) {
					StartCoroutine(lerpTargetHeights(clearMoved, skipChanged));
				}
			} else {
				Debug.Log("Target Height Count doesn't match Vertex Count! Vertices: " + earthVertices.Count + " | Target Heights: " + loadedTargetHeights.Length);
			}
			if (callback != null) {
				callback();
			}
		}
	}

	/// <summary>
	/// loadedTargetCompressionSet must be at least as long as loadedTargetCompression, since both
	/// are indexed together.
	/// </summary>
	public IEnumerator loadTargetCompression(bool[] loadedTargetCompression, bool[] loadedTargetCompressionSet, Action callback = null) {
		while (!isInitialized) {
			yield return null;
		}
		if (loadedTargetCompression != null) {
			if (loadedTargetCompression.Length == diggingMeshVerticesCount) {
				for (int i = 0; i < loadedTargetCompression.Length; i++) {
					WbEarthLogicVertex vertex = earthVertices[i];
					vertex.targetCompression = loadedTargetCompression[i];
					vertex.targetCompressionSet = loadedTargetCompressionSet[i];
				}
				StartCoroutine(updateChangedGrounds());
			} else {
				Debug.Log("Target Compression Count doesn't match Vertex Count! Vertices: " + earthVertices.Count + " | Target Compressions: " + loadedTargetCompression.Length);
			}
			if (callback != null) {
				callback();
			}
		}
	}

	/// <summary>
	/// Returns an empty list before setup; otherwise maps the KD tree indices into earthVertices.
	/// </summary>
	public List<WbEarthLogicVertex> getVerticesInRect(Vector3 worldPosition, float width, float height) {
		if (!isInitialized) {
			return new List<WbEarthLogicVertex>();
		}
		List<int> indices = kdtree.findNearestInRect(worldPosition, width, height);
		List<WbEarthLogicVertex> vertices = new List<WbEarthLogicVertex>();
		foreach(int i in indices) {
			vertices.Add(earthVertices[i]);
		}
		return vertices;
	}

	public List<WbEarthLogicVertex> getVerticesInRadius(Vector3 worldPosition, float radius) {
		if (!isInitialized) {
			return new List<WbEarthLogicVertex>();
		}
		List<int> indices = kdtree.findNearestInRadius(worldPosition, radius);
		List<WbEarthLogicVertex> vertices = new List<WbEarthLogicVertex>();
		foreach(int i in indices) {
			vertices.Add(earthVertices[i]);
		}
		return vertices;
	}

	/// <summary>
	/// The polygon is formed from the x and z of the transforms, in list order, once setup has
	/// finished.
	/// </summary>
	public void lockVertices(List<Transform> transforms, bool locked) {
		StartCoroutine(lockIfInitialied(transforms, locked));
	}

	private IEnumerator lockIfInitialied(List<Transform> transforms, bool locked) {
		while (!isInitialized) {
			yield return null;
		}
		Vector2[] polygon = new Vector2[transforms.Count];
		for (int i = 0; i < transforms.Count; i++) {
			polygon[i] = new Vector2(transforms[i].position.x, transforms[i].position.z);
		}
		List<int> indices = Kdtree.findNearestInPolygon(polygon);
		foreach(int index in indices) {
			EarthVertices[index].locked = locked;
		}
	}

	/// <summary>
	/// The vertex index is encoded in the local y Euler angle times 1000, e.g. 0.123 gives 123.
	/// Out-of-range indices and a null transform return null.
	/// </summary>
	public WbEarthLogicVertex transformToEarthVertex(Transform transform) {
		if (transform != null) {
			int index = (int)Mathf.Round(transform.localEulerAngles.y * 1000);
			if (earthVertices.Count > index) {
				return earthVertices[index];
			}
		}
		return null;
	}

	/// <summary>
	/// The depth is carried in the local z Euler angle, rounded to an integer.
	/// </summary>
	public int getTransformVertexDepth(Transform transform) {
		return (int)Mathf.Round(transform.localEulerAngles.z);
	}

	[HideInInspector]
	public List<WbEarthLogicVertex> EarthVertices {
		get {
			return earthVertices;
		}
		set {
			earthVertices = value;
		}
	}

	[HideInInspector]
	public List<List<WbEarthLogicVertex>> EarthVerticesOnGround {
		get {
			return earthVerticesOnGround;
		}
		set {
			earthVerticesOnGround = value;
		}
	}

	[HideInInspector]
	public List<WbEarthLogicVertex> Correspondents {
		get {
			return correspondends;
		}
		set {
			correspondends = value;
		}
	}

	[HideInInspector]
	public WbKDTree Kdtree {
		get {
			return kdtree;
		}
		set {
			kdtree = value;
		}
	}

	/// <summary>
	/// If not initialized or while lerping, it waits one frame and then continues. Only vertices
	/// with isMoved are changed. Each new height lies halfway between the neighbour average and the
	/// vertex's own height: neighbours 1, 2, 3 and own 4 give 3. After smoothCount passes, the
	/// vertex loses isMoved. The parameter shadows the field of the same name.
	/// </summary>
	public IEnumerator smooth(bool smoothNow = false, int smoothCount = 3) {
		if (!isInitialized || isLerping) {
			yield return null;
		}
		float neighborHeightSum = 0f;
		foreach (WbEarthLogicVertex vertex in earthVertices) {
			if(!vertex.isMoved) {
				continue;
			}
			int neighborCount = vertex.neighbors.Count;
			if (vertex.neighbors.Count > 0) {
				neighborHeightSum = 0f;
				for (int n = 0; n < neighborCount; n++) {
					neighborHeightSum += vertex.neighbors[n].worldPosition.y;
				}
				Vector3 pos = vertex.worldPosition;
				pos.y = Mathf.Lerp(neighborHeightSum/neighborCount, vertex.worldPosition.y, 0.5f);
				vertex.setPosition(pos);
			}
			vertex.smoothTimes++;
			if (vertex.smoothTimes == smoothCount) {
				vertex.isMoved = false;
				vertex.smoothTimes = 0;
			}
			if (!smoothNow) {
				if (verticesSinceYield == countToYield) {
					yield return null;
					verticesSinceYield = 0;
				} else {
					verticesSinceYield++;
				}
			}
		}
	}

	/// <summary>
	/// Works in slices of about 3 ms of real time. For each recently changed vertex, every
	/// neighbour counts how many of its own neighbours lie more than 0.5 below it. If at most two
	/// are not lower, the neighbour is flattened to their average: with 6 neighbours and 5 lower, 6
	/// - 5 = 1 counts as a spike.
	/// </summary>
	public IEnumerator findSpikes() {
		if (!isInitialized) {
			yield return null;
		}
		float time = Time.realtimeSinceStartup;
		int lowerNeighborCount = 0;
		float neighborHeightSum = 0f;
		for(var i = 0; i < lastChangedVertices.Count;) {
			WbEarthLogicVertex vertex = lastChangedVertices[i];
			if(Time.realtimeSinceStartup - time >= 3f/1000f) {
				yield return null;
				time = Time.realtimeSinceStartup;
			}
			if (vertex == null) {
				if (lastChangedVertices.Count > 0) {
					lastChangedVertices.RemoveAt(i);
					if (i > 0) {
						i--;
					}
				}
			} else {
				foreach(WbEarthLogicVertex neighbor in vertex.neighbors) {
					int neighborCount = neighbor.neighbors.Count;
					if (neighborCount > 0) {
						lowerNeighborCount = 0;
						neighborHeightSum = 0f;
						for(int n = 0; n < neighborCount; n++) {
							if (neighbor.worldPosition.y - neighbor.neighbors[n].worldPosition.y > 0.5) {
								lowerNeighborCount++;
							}
							neighborHeightSum += neighbor.neighbors[n].worldPosition.y;
						}
						if (neighborCount - lowerNeighborCount <= 2) {
							Vector3 pos = neighbor.worldPosition;
							pos.y = neighborHeightSum/neighborCount;
							neighbor.setPosition(pos, null, false, false, true, -1, false, false, true, false);
							// The identity check stops a later neighbour from removing a different
							// entry that has shifted into slot i.
							if (lastChangedVertices.Count > i && lastChangedVertices[i] == vertex) {
								lastChangedVertices.RemoveAt(i);
								if (i > 0) {
									i--;
								}
							}
						} else {
							if (lastChangedVertices.Count > i && lastChangedVertices[i] == vertex) {
								lastChangedVertices.RemoveAt(i);
								if (i > 0) {
									i--;
								}
							}
						}
					} else {
						if (lastChangedVertices.Count > i && lastChangedVertices[i] == vertex) {
							lastChangedVertices.RemoveAt(i);
							if (i > 0) {
								i--;
							}
						}
					}
				}
			}
			i++;
		}
		findingSpikes = false;
	}

	public void updateCurrentColors() {
		foreach(WbEarthLogicVertex vertex in earthVertices) {
			vertex.color = vertex.getColor();
		}
	}

	/// <summary>
	/// Components registered here keep the collider pool alive; unregisterFromParent destroys it
	/// when the last one leaves.
	/// </summary>
	public void registerOnParent(WbVehicleComponent component) {
		registeredComponents.AddIfNotContained(component);
	}

	public void unregisterFromParent(WbVehicleComponent component) {
		registeredComponents.Remove(component);

		// With no components left, both pooled and handed-out colliders are destroyed, and the
		// lists are cleared.
		if (registeredComponents.Count == 0) {
			foreach (var colliderObj in colliderStack.ToArray()) {
				Destroy(colliderObj);
			}
			foreach (var colliderObj in colliderObjects) {
				if (colliderObj != null) {
					Destroy(colliderObj);
				}
			}
			colliderStack.Clear();
			colliderObjects.Clear();
		}
	}

	/// <summary>
	/// Reuses a pooled collider when there is one; otherwise it instantiates one at a random x and
	/// z in -100..99 at y -20. If the popped object has already been destroyed, Unity's null check
	/// fails and a fresh one is made. The result is reparented and activated.
	/// </summary>
	public GameObject getFreeColliderObject() {
		GameObject colliderObject = null;

		if (colliderStack.Count > 0) {
			colliderObject = colliderStack.Pop();
		} else {
			colliderObject = Instantiate(colliderPrefab, new Vector3(UnityEngine.Random.Range(-100, 100), -20f, UnityEngine.Random.Range(-100, 100)), Quaternion.identity) as GameObject;
			colliderObjects.Add(colliderObject);
		}
		if (colliderObject != null) {
			colliderObject.transform.parent = transform;
			colliderObject.SetActive(true);
		} else {
			colliderObject = Instantiate(colliderPrefab, new Vector3(UnityEngine.Random.Range(-100, 100), -20f, UnityEngine.Random.Range(-100, 100)), Quaternion.identity) as GameObject;
			colliderObjects.Add(colliderObject);
			if (colliderObject != null) {
				colliderObject.transform.parent = transform;
				colliderObject.SetActive(true);
			}
		}

		return colliderObject;
	}

	/// <summary>
	/// Deactivated and pushed for reuse; it stays parented here so it is destroyed with the pool.
	/// </summary>
	public void releaseColliderObject(GameObject go) {
		go.transform.parent = transform;
		go.SetActive(false);
		colliderStack.Push(go);
	}

	/// <summary>
	/// Picks the points with the smallest and largest x (left, right) and z (back, front); ties
	/// keep the earlier point. The list must not be empty.
	/// </summary>
	public void getMaxVertices(List<Vector3> vertices, out Vector3 back, out Vector3 front, out Vector3 left, out Vector3 right) {
		Vector3 backVector = vertices[0];
		Vector3 frontVector = backVector;
		Vector3 leftVector = backVector;
		Vector3 rightVector = backVector;
		foreach (Vector3 point in vertices) {
			if (point.x < leftVector.x) {
				leftVector = point;
			}
			if (point.x > rightVector.x) {
				rightVector = point;
			}
			if (point.z < backVector.z) {
				backVector = point;
			}
			if (point.z > frontVector.z) {
				frontVector = point;
			}
		}
		back = backVector;
		front = frontVector;
		left = leftVector;
		right = rightVector;
	}

	/// <summary>
	/// Only for a defined location; the event name joins the location name and restorableObjectId.
	/// </summary>
	public void onReadyToStart(WbEventParameter p) {
		if (locationName != WbLocationName.Undefined) {
			location = WbLocationManager.locations[locationName];
			locationEvent = new WbLocationEventVehicle(location.name + "-" + restorableObjectId, vehicleFunctionCategory, vehicleFunctionSubCategory, onVehicleEnter, onVehicleExit, location);
		}
	}

	public void onVehicleEnter(WbEventParameter p) {
		if (!isInitializing) {
			StartSetup();
		}
	}

	public void onVehicleExit(WbEventParameter p) {
		destroyChilds();
	}

	/// <summary>
	/// Writes one record "index:dy:compressed:color:bulk:excavator;" per vertex that differs from
	/// its start state, then Base64-encodes the UTF-8 text.
	/// </summary>
	public override void onStore() {
		StringBuilder builder = new StringBuilder();
		foreach (WbEarthLogicVertex vertex in earthVertices) {
			if (vertex.worldPosition.y != vertex.startPosition.y || vertex.isCompressed || !vertex.color.Equals(WbEarthLogicVertex.colorNotChanged) || vertex.amountBulkChange != 0f || vertex.amountExcavatorChange != 0f) {
				builder.Append(vertex.indexOnParent + ":" + WbUtility.getString(vertex.worldPosition.y - vertex.startPosition.y) + ":" + WbUtility.getString(vertex.isCompressed) + ":" + WbUtility.getString((Color)vertex.color) + ":" + WbUtility.getString(vertex.amountBulkChange) + ":" + WbUtility.getString(vertex.amountExcavatorChange) + ";");
			}
		}
		addParameter("changedVertices", Convert.ToBase64String(Encoding.UTF8.GetBytes(builder.ToString())));
	}

	public override void onRestore() {
		if (!isInitialized) {
			initializedCallbacks.Add(onRestore);   // the stored vertices are applied once the setup is done
			return;
		}
		string decodedMessage = Encoding.UTF8.GetString(Convert.FromBase64String(getParameter<string>("changedVertices")));
		// The empty piece after the last ';' is skipped by the IsNullOrEmpty check, and indices
		// beyond the vertex list are ignored.
		foreach (string vertexValues in decodedMessage.Split(';')) {
			string[] parts = vertexValues.Split(':');
			if (!string.IsNullOrEmpty(parts[0]) && earthVertices.Count > int.Parse(parts[0])) {
				WbEarthLogicVertex vertex = earthVertices[int.Parse(parts[0])];
				Vector3 pos = vertex.startPosition;
				pos.y += (float)WbUtility.getValue(parts[1], typeof(float));
				vertex.setPosition(pos, null, false, false, true, -1, false, false, false, false);
				vertex.setCompressed((bool)WbUtility.getValue(parts[2], typeof(bool)));
				vertex.setColor((Color)WbUtility.getValue(parts[3], typeof(Color)), true, false);
				vertex.amountBulkChange = (float)WbUtility.getValue(parts[4], typeof(float));
				vertex.amountExcavatorChange = (float)WbUtility.getValue(parts[5], typeof(float));
			}
		}
		// Meshes are rebuilt once after all vertices are applied, and the digging sum is then
		// recomputed from the restored heights.
		foreach (WbEarthLogicGround ground in grounds) {
			ground.updateMesh(ground.newVertices, true, true);
		}
		restoreDiggingProgress();
	}
}
