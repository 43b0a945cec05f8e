/*
 * Checks the digging terrain that WbEarthLogicParent builds from small flat grid meshes.
 * gridObject makes each grid together with its precalculation component. initialisedParent
 * attaches the parent, can link a second grid as the surrounding terrain, and runs init to its end
 * on the spot. The tests then read back the vertex list, neighbour links, edge flags, seam
 * correspondents and kd-tree, run polygon and radius queries, move single vertices against the
 * depth limit, raise heights recursively and run the spike search. Every test builds its own
 * objects, so nothing carries over between them.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// R12: the digging terrain (WbEarthLogicParent.init and its vertex queries).
public class EarthLogicTests
{
	// A size x size grid of unit squares' corners at (offsetX + x, 0, z), index z * size + x, normals up.
	static GameObject gridObject(string name, float offsetX, int size = 4)
	{
		Mesh mesh = new Mesh();
		Vector3[] vertices = new Vector3[size * size];
		Vector3[] normals = new Vector3[size * size];
		for (int z = 0; z < size; z++)
			for (int x = 0; x < size; x++)
			{
				vertices[z * size + x] = new Vector3(offsetX + x, 0f, z);
				normals[z * size + x] = new Vector3(0f, 1f, 0f);
			}
		List<int> triangles = new List<int>();
		// Each square gets two triangles, split along the diagonal from (x, z+1) to (x+1, z). With
		// size 4 that is 9 squares, 18 triangles and 54 indices, and it is why an inner vertex
		// ends up with six neighbours.
		for (int z = 0; z < size - 1; z++)
			for (int x = 0; x < size - 1; x++)
			{
				int i = z * size + x;
				triangles.AddRange(new[] { i, i + size, i + 1, i + 1, i + size, i + size + 1 });
			}
		mesh.vertices = vertices;
		mesh.normals = normals;
		mesh.triangles = triangles.ToArray();
		GameObject go = new GameObject(name);
		go.AddComponent<MeshFilter>().sharedMesh = mesh;
		// Every grid, whether digging or surrounding, carries a WbEarthLogicPreCalculation. The
		// surrounding one is handed to the parent through surroundingPreCalculation before init
		// runs.
		go.AddComponent<WbEarthLogicPreCalculation>();
		return go;
	}

	static WbEarthLogicParent initialisedParent(GameObject surrounding = null, int size = 4)
	{
		WbEarthLogicParent parent = gridObject("DiggingTerrain", 0f, size).AddComponent<WbEarthLogicParent>();
		if (surrounding != null)
			parent.surroundingPreCalculation = surrounding.GetComponent<WbEarthLogicPreCalculation>();
		// init is a coroutine. Calling MoveNext until it returns false runs all its steps at once,
		// so the asserts see a finished terrain.
		IEnumerator routine = parent.init(Time.realtimeSinceStartup);
		while (routine.MoveNext()) { }
		return parent;
	}

	static List<Vector3> positions(List<WbEarthLogicVertex> vertices)
	{
		// Results are sorted by x, then z, so comparisons do not depend on the order a query
		// returns them in.
		return vertices.Select(v => v.worldPosition).OrderBy(p => p.x).ThenBy(p => p.z).ToList();
	}

	[Fact]
	public void InitBuildsEarthVerticesNeighboursEdgesAndKdTree()
	{
		WbEarthLogicParent parent = gridObject("DiggingTerrain", 0f).AddComponent<WbEarthLogicParent>();
		bool called = false;
		// The callback records isInitialized at the moment it runs; afterwards the callback list
		// is expected to be emptied.
		parent.initializedCallbacks.Add(() => called = parent.isInitialized);
		IEnumerator routine = parent.init(Time.realtimeSinceStartup);
		while (routine.MoveNext()) { }

		Assert.True(called);
		Assert.Empty(parent.initializedCallbacks);
		Assert.Single(parent.grounds);
		Assert.Equal(16, parent.EarthVertices.Count);
		Assert.Equal(16, parent.diggingMeshVerticesCount);
		WbEarthLogicVertex inner = parent.EarthVertices[5]; // (1, 0, 1)
		Assert.Equal(new Vector3(1f, 0f, 1f), inner.worldPosition);
		Assert.Equal(6, inner.neighbors.Count);
		Assert.Equal(inner.neighbors.Select(n => n.indexOnParent).OrderBy(i => i), inner.neighborsIndices.OrderBy(i => i));
		Assert.Contains(parent.EarthVertices[2], inner.neighbors); // (2, 0, 0): the diagonal of the square's triangles
		Assert.False(inner.isOnEdge);
		Assert.True(parent.EarthVertices[1].isOnEdge);
		Assert.True(parent.EarthVertices[15].isOnEdge);
		// All vertices lie at y = 0, so the nearest one to (2.2, 5, 1.9) is decided in x and z.
		// That is (2, 0, 2), index 2 * 4 + 2 = 10, which is 0.2 and 0.1 away.
		Assert.Equal(10, parent.Kdtree.findNearest(new Vector3(2.2f, 5f, 1.9f)));
	}

	[Fact]
	public void SurroundingTerrainIsJoinedAtTheSeamAfterTheDiggingVertices()
	{
		// the surrounding grid starts at x = 3: its first column lies on the digging grid's last column
		WbEarthLogicParent parent = initialisedParent(gridObject("Surrounding", 3f));

		Assert.Equal(2, parent.grounds.Count);
		// The surrounding grid covers x = 3 to 6 and its x = 3 column coincides with the digging
		// grid's. So only its other 12 vertices are expected as new entries, and its 4 seam
		// vertices as correspondents.
		Assert.Equal(16 + 12, parent.EarthVertices.Count);
		Assert.Equal(16, parent.diggingMeshVerticesCount);
		Assert.All(parent.EarthVertices.Take(16), v => Assert.True(v.isOnDiggingTerrain));
		Assert.Equal(4, parent.Correspondents.Count);
		WbEarthLogicVertex seam = parent.EarthVertices[7]; // (3, 0, 1)
		Assert.True(seam.hasCorrespondentes);
		Assert.True(seam.correspondents.Single().isCorresponded);
		Assert.Contains(seam.neighbors, n => n.worldPosition == new Vector3(4f, 0f, 1f));
		Assert.Contains(seam.neighbors, n => n.worldPosition == new Vector3(2f, 0f, 1f));
		Assert.False(seam.isOnEdge);
	}

	[Fact]
	public void VerticesInPolygonAndRadius()
	{
		WbEarthLogicParent parent = initialisedParent();

		List<WbEarthLogicVertex> inPolygon = parent.getVerticesInPolygon(new[] { new Vector2(0.5f, 0.5f), new Vector2(2.5f, 0.5f), new Vector2(2.5f, 2.5f), new Vector2(0.5f, 2.5f) });
		Assert.Equal(new[] { new Vector3(1, 0, 1), new Vector3(1, 0, 2), new Vector3(2, 0, 1), new Vector3(2, 0, 2) }, positions(inPolygon));

		// The centre is 3 above the grid, yet the five vertices within 1.01 in x and z are
		// expected, so the radius is measured without height. The diagonal (2, 0, 2), at √2 ≈
		// 1.41, falls outside.
		List<WbEarthLogicVertex> inRadius = parent.getVerticesInRadius(new Vector3(1f, 3f, 1f), 1.01f);
		Assert.Equal(new[] { new Vector3(0, 0, 1), new Vector3(1, 0, 0), new Vector3(1, 0, 1), new Vector3(1, 0, 2), new Vector3(2, 0, 1) }, positions(inRadius));
	}

	[Fact]
	public void AVertexDugPastTheMaximumDepthGoesNoDeeperButCanComeBack()
	{
		WbEarthLogicVertex vertex = initialisedParent().EarthVertices[5];   // (1, 0, 1); maxDepth -5

		Assert.True(vertex.setPosition(new Vector3(1f, -6f, 1f)));   // one step may pass it, as a drilling target does
		// Once the vertex is below the limit, a further lowering is refused, but the raise that
		// follows is accepted.
		Assert.False(vertex.setPosition(new Vector3(1f, -7f, 1f)));
		Assert.True(vertex.setPosition(new Vector3(1f, -1f, 1f)));
		vertex.reset();
		Assert.Equal(vertex.startPosition, vertex.worldPosition);
	}

	[Fact]
	public void MoveWithTheDefaultReachMovesOnlyTheVertexItself()
	{
		WbEarthLogicParent parent = initialisedParent(null, 5);
		List<WbEarthLogicVertex> moved = null;
		// moved starts null and is expected back holding only the moved vertex. In the size 5
		// grid, index 6 is z = 1, x = 1.
		parent.EarthVertices[6].move(-0.5f, new Vector3(1f, 0f, 0f), ref moved);   // (1, 0, 1) pushed towards +x

		Assert.Equal(new[] { parent.EarthVertices[6] }, moved);
		Assert.Equal(-0.5f, parent.EarthVertices[6].worldPosition.y);
		Assert.Equal(0f, parent.EarthVertices[8].worldPosition.y);   // (3, 0, 1): two steps away
	}

	[Fact]
	public void RecursiveHeightRaisesEachVertexOnce()
	{
		WbEarthLogicParent parent = initialisedParent(null, 5);
		parent.EarthVertices[12].setHeightRecusivly2(1f, 3f);   // (2, 0, 2)

		// Index 18 is (3, 0, 3), √2 from the centre. The expected 1 − √2 / 3 ≈ 0.529 is a height
		// of 1 falling off linearly over the reach of 3, applied once.
		Assert.Equal(1f, parent.EarthVertices[12].worldPosition.y);
		// (3, 0, 3) is a neighbour of both (3, 0, 2) and (2, 0, 3)
		Assert.Equal(1f - (float)System.Math.Sqrt(2) / 3f, parent.EarthVertices[18].worldPosition.y, 4);
	}

	[Fact]
	public void SpikeSearchLooksAtEveryChangedVertex()
	{
		WbEarthLogicParent parent = initialisedParent(null, 5);
		parent.EarthVertices[13].setPosition(new Vector3(3f, 1f, 2f));   // a spike at (3, 0, 2), beside (3, 0, 3) only
		// The spike itself is not in the changed list; only (3, 0, 3), next to it, is.
		parent.lastChangedVertices.Clear();
		parent.lastChangedVertices.AddRange(new[] { parent.EarthVertices[6], parent.EarthVertices[18] });   // (1, 0, 1), (3, 0, 3)

		// findSpikes is run to its end up to three times, stopping early once lastChangedVertices
		// is empty.
		for (int run = 0; run < 3 && parent.lastChangedVertices.Count > 0; run++)
		{
			IEnumerator routine = parent.findSpikes();
			while (routine.MoveNext()) { }
		}
		Assert.Equal(0f, parent.EarthVertices[13].worldPosition.y);   // smoothed to its neighbours' height
	}
}
