using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class WbEarthLogicParent {

	/// <summary>
	/// Builds the grounds and their earth vertices: one ground (a child mesh) for the digging terrain of this object's
	/// WbEarthLogicPreCalculation and one for the surrounding terrain if there is one. Vertices at the same place are joined:
	/// the first is the earth vertex, the others are its correspondents. Then neighbours (precalculated or from the
	/// triangles), edges and the KD tree; the digging terrain's vertices come first (diggingMeshVerticesCount).
	/// </summary>
	public IEnumerator init(float startTime, bool usePreCalculation = false, bool registerDiggingTerrain = false) {
		// Removes the previous grounds and vertex lists so a repeated init starts from an empty
		// state.
		destroyChilds();
		correspondends.Clear();
		changedVertices.Clear();
		lastChangedVertices.Clear();
		isInitializing = true;

		preCalculation = GetComponent<WbEarthLogicPreCalculation>();
		sourroundingMeshPresent = surroundingPreCalculation != null;
		List<WbEarthLogicPreCalculation> sources = new List<WbEarthLogicPreCalculation> { preCalculation };
		if (sourroundingMeshPresent) {
			sources.Add(surroundingPreCalculation);
		}
		LayerMask earthLayer = new LayerMask();
		earthLayer.value = LayerMask.NameToLayer("Earth");
		LayerMask earthCollisionLayer = new LayerMask();
		earthCollisionLayer.value = LayerMask.NameToLayer("EarthCollision");

		List<WbEarthLogicVertex> allVertices = new List<WbEarthLogicVertex>();
		for (int g = 0; g < sources.Count; g++) {
			WbEarthLogicGround ground = createGround(sources[g], g, earthLayer);
			List<WbEarthLogicPreInfos> preInfos = null;
			// Precalculated neighbours are used only when their count matches the ground's
			// vertices. Otherwise they come from the triangles.
			if (usePreCalculation) {
				if (sources[g].preInfos.Count == 0) {
					sources[g].init();
				}
				if (sources[g].preInfos.Count == ground.newVertices.Length) {
					preInfos = sources[g].preInfos;
				}
			}
			int[] triangles = ground.Mesh.triangles;
			List<WbEarthLogicVertex> verticesOnGround = new List<WbEarthLogicVertex>();
			for (int i = 0; i < ground.newVertices.Length; i++) {
				WbEarthLogicVertex vertex = new WbEarthLogicVertex();
				vertex.init(ground, i, ground.newVertices[i], earthLayer, earthCollisionLayer);
				vertex.indexOfGround = g;
				// Only the first source (g == 0) is the digging terrain.
				vertex.isOnDiggingTerrain = g == 0;
				if (preInfos != null) {
					vertex.neighborsIndices = new List<int>(preInfos[i].neighbors);
				} else {
					vertex.getNeighborsIndicesFromGroundMesh(triangles);
				}
				verticesOnGround.Add(vertex);
				allVertices.Add(vertex);
				// Spreads the work over frames while playing. countToYield must not be 0, as the
				// modulo would throw.
				if (Application.isPlaying && allVertices.Count % countToYield == 0) {
					yield return null;
				}
			}
			earthVerticesOnGround.Add(verticesOnGround);
		}

		// vertices at the same place: the first one is the earth vertex, the later ones its correspondents
		Vector3[] positions = new Vector3[allVertices.Count];
		for (int i = 0; i < positions.Length; i++) {
			positions[i] = allVertices[i].worldPosition;
		}
		WbKDTree positionTree = WbKDTree.makeFromPoints(positions);
		Dictionary<WbEarthLogicVertex, WbEarthLogicVertex> correspondentAssignment = new Dictionary<WbEarthLogicVertex, WbEarthLogicVertex>();
		diggingMeshVerticesCount = 0;
		for (int i = 0; i < allVertices.Count; i++) {
			WbEarthLogicVertex vertex = allVertices[i];
			if (vertex.isCorresponded) {
				continue;
			}
			// Vertices within 0.01 are joined. Only later, not yet joined indices become
			// correspondents, so the lowest index at a place stays the earth vertex. Digging
			// terrain vertices come first, so a shared place keeps its digging terrain vertex.
			foreach (int other in positionTree.findNearestInRadius3D(positions[i], 0.01f)) {
				WbEarthLogicVertex correspondent = allVertices[other];
				if (other > i && !correspondent.isCorresponded) {
					correspondent.isCorresponded = true;
					correspondent.indexInParentCorrespondends = correspondends.Count;
					correspondends.Add(correspondent);
					correspondent.correspondents.Add(vertex);
					vertex.correspondents.Add(correspondent);
					vertex.hasCorrespondentes = true;
					correspondentAssignment.Add(correspondent, vertex);
				}
			}
			// Digging terrain earth vertices take indices 0 to diggingMeshVerticesCount - 1. The
			// per-vertex arrays (target heights, compression, colours) index them this way.
			vertex.indexOnParent = earthVertices.Count;
			earthVertices.Add(vertex);
			if (vertex.isOnDiggingTerrain) {
				diggingMeshVerticesCount++;
			}
		}

		// Runs only after every correspondent is known, since it takes the full
		// correspondentAssignment.
		foreach (WbEarthLogicVertex vertex in allVertices) {
			vertex.getNeighborsVertices(correspondentAssignment);
		}
		foreach (WbEarthLogicVertex vertex in earthVertices) {
			if (vertex.hasCorrespondentes) {
				vertex.addNeighborsFromCorrespondets();
			}
			vertex.saveNeighborAndCorrespondetsIndices();
			// Drops the index entries beyond the neighbour count.
			vertex.neighborsIndices.RemoveRange(vertex.neighbors.Count, vertex.neighborsIndices.Count - vertex.neighbors.Count);
		}
		// Runs only once all neighbour lists are complete.
		foreach (WbEarthLogicVertex vertex in earthVertices) {
			vertex.checkEdge();
		}
		// Tree indices are earthVertices indices.
		createKDTree();

		isInitialized = true;
		isInitializing = false;
		if (debug) {
			Debug.Log(name + ": " + earthVertices.Count + " earth vertices initialized in " + (Time.realtimeSinceStartup - startTime) + "s");
		}
		if (registerDiggingTerrain) {
			registerObject();
		}
		// Iterates a copy, so a callback may change the list. Callbacks added during the loop are
		// cleared without running.
		foreach (Action callback in initializedCallbacks.ToArray()) {
			callback();
		}
		initializedCallbacks.Clear();
	}

	/// <summary>
	/// A child ground with a copy of the source's mesh (in this object's space) and the earth layer.
	/// </summary>
	private WbEarthLogicGround createGround(WbEarthLogicPreCalculation source, int index, LayerMask earthLayer) {
		Mesh sourceMesh = source.GetComponent<MeshFilter>().sharedMesh;
		Vector3[] vertices = sourceMesh.vertices;
		for (int i = 0; i < vertices.Length; i++) {
			vertices[i] = transform.InverseTransformPoint(source.transform.TransformPoint(vertices[i]));
		}
		Color32[] colors = sourceMesh.colors32;
		// A source mesh without colours, or with a different colour count, gets colorNotChanged
		// for every vertex.
		if (colors.Length != vertices.Length) {
			colors = new Color32[vertices.Length];
			for (int i = 0; i < colors.Length; i++) {
				colors[i] = WbEarthLogicVertex.colorNotChanged;
			}
		}
		Mesh mesh = new Mesh();
		mesh.vertices = vertices;
		mesh.triangles = sourceMesh.triangles;
		mesh.uv = sourceMesh.uv;
		mesh.normals = sourceMesh.normals;
		mesh.tangents = sourceMesh.tangents;
		mesh.colors32 = colors;

		GameObject groundObject = new GameObject("Ground" + index);
		groundObject.layer = earthLayer;
		groundObject.transform.parent = transform;
		groundObject.transform.localPosition = Vector3.zero;
		groundObject.transform.localRotation = Quaternion.identity;
		groundObject.transform.localScale = Vector3.one;
		groundObject.AddComponent<MeshFilter>().sharedMesh = mesh;
		groundObject.AddComponent<MeshRenderer>().sharedMaterial = cuttedMaterial;
		groundObject.AddComponent<MeshCollider>().sharedMesh = mesh;
		// The source's own renderer is hidden so only the copied ground is drawn.
		if (source.renderer != null) {
			source.renderer.enabled = false;
		}

		WbEarthLogicGround ground = groundObject.AddComponent<WbEarthLogicGround>();
		ground.parent = this;
		ground.indexOnParent = index;
		ground.mesh = mesh;
		ground.tangents = mesh.tangents;
		// newVertices is the array the mesh was built from. Later edits reach the mesh only
		// through updateMesh.
		ground.newVertices = vertices;
		grounds.Add(ground);
		return ground;
	}
}
