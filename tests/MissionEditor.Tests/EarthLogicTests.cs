using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// R12: the digging terrain (WbEarthLogicParent.init, its vertex queries and the KD tree under them).
public class EarthLogicTests
{
	// A size x size grid of unit squares' corners at (offsetX + x, 0, z), index z * size + x, normals up.
	internal static GameObject gridObject(string name, float offsetX, int size = 4)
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
		go.AddComponent<WbEarthLogicPreCalculation>();
		return go;
	}

	static WbEarthLogicParent initialisedParent(GameObject surrounding = null)
	{
		WbEarthLogicParent parent = gridObject("DiggingTerrain", 0f).AddComponent<WbEarthLogicParent>();
		if (surrounding != null)
			parent.surroundingPreCalculation = surrounding.GetComponent<WbEarthLogicPreCalculation>();
		IEnumerator routine = parent.init(Time.realtimeSinceStartup);
		while (routine.MoveNext()) { }
		return parent;
	}

	static List<Vector3> positions(List<WbEarthLogicVertex> vertices)
	{
		return vertices.Select(v => v.worldPosition).OrderBy(p => p.x).ThenBy(p => p.z).ToList();
	}

	[Fact]
	public void InitBuildsEarthVerticesNeighboursEdgesAndKdTree()
	{
		WbEarthLogicParent parent = gridObject("DiggingTerrain", 0f).AddComponent<WbEarthLogicParent>();
		bool called = false;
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
		Assert.Equal(10, parent.Kdtree.findNearest(new Vector3(2.2f, 5f, 1.9f)));
	}

	[Fact]
	public void SurroundingTerrainIsJoinedAtTheSeamAfterTheDiggingVertices()
	{
		// the surrounding grid starts at x = 3: its first column lies on the digging grid's last column
		WbEarthLogicParent parent = initialisedParent(gridObject("Surrounding", 3f));

		Assert.Equal(2, parent.grounds.Count);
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

		List<WbEarthLogicVertex> inRadius = parent.getVerticesInRadius(new Vector3(1f, 3f, 1f), 1.01f);
		Assert.Equal(new[] { new Vector3(0, 0, 1), new Vector3(1, 0, 0), new Vector3(1, 0, 1), new Vector3(1, 0, 2), new Vector3(2, 0, 1) }, positions(inRadius));
	}

	[Fact]
	public void MovedVertexReachesTheGroundMesh()
	{
		WbEarthLogicParent parent = initialisedParent();
		WbEarthLogicVertex vertex = parent.EarthVertices[5];

		Assert.True(vertex.setPosition(new Vector3(1f, -0.5f, 1f)));
		IEnumerator update = parent.updateMeshes();
		while (update.MoveNext()) { }

		Assert.Equal(-0.5f, parent.grounds[0].Mesh.vertices[5].y);
		Assert.Equal(-0.5f, vertex.worldPosition.y);
		Assert.False(parent.EarthVertices[0].setPosition(new Vector3(0f, -0.5f, 0f))); // edge vertices stay
	}

	// a brute-force scan of the same points decides every query
	[Fact]
	public void KdTreeQueriesAgreeWithBruteForce()
	{
		System.Random random = new System.Random(7);
		Vector3[] points = new Vector3[300];
		for (int i = 0; i < points.Length; i++)
			points[i] = new Vector3((float)random.NextDouble() * 20f, (float)random.NextDouble() * 4f, (float)random.NextDouble() * 20f);
		points[1] = points[0]; // a double point
		WbKDTree tree = WbKDTree.makeFromPoints(points);
		Func<Func<Vector3, bool>, int[]> scan = accept => Enumerable.Range(0, points.Length).Where(i => accept(points[i])).ToArray();
		Func<List<int>, int[]> sorted = list => list.OrderBy(i => i).ToArray();
		Func<Vector3, Vector3, float> distXZ = (a, b) => (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.z - b.z) * (a.z - b.z));

		Assert.Equal(-1, new WbKDTree().findNearest(Vector3.zero));
		for (int q = 0; q < 20; q++)
		{
			Vector3 p = new Vector3((float)random.NextDouble() * 24f - 2f, 1f, (float)random.NextDouble() * 24f - 2f);
			float r = (float)random.NextDouble() * 4f;
			Assert.Equal(points.Min(x => distXZ(x, p)), distXZ(points[tree.findNearest(p)], p));
			Assert.Equal(scan(x => distXZ(x, p) <= r), sorted(tree.findNearestInRadius(p, r)));
			Assert.Equal(scan(x => Math.Sqrt(distXZ(x, p) * distXZ(x, p) + (x.y - p.y) * (x.y - p.y)) <= r), sorted(tree.findNearestInRadius3D(p, r)));
			Assert.Equal(scan(x => Math.Abs(x.x - p.x) <= r && Math.Abs(x.z - p.z) <= r / 2f), sorted(tree.findNearestInRect(p, 2f * r, r)));
		}
		Assert.Equal(new[] { 0, 1 }, sorted(tree.findNearestInRadius(points[0], 0)));

		// an L-shaped (concave) polygon: [2,12]x[2,6] joined with [2,6]x[6,16]
		Vector2[] polygon = { new Vector2(2, 2), new Vector2(12, 2), new Vector2(12, 6), new Vector2(6, 6), new Vector2(6, 16), new Vector2(2, 16) };
		Assert.Equal(scan(x => x.x > 2 && x.z > 2 && ((x.x < 12 && x.z < 6) || (x.x < 6 && x.z < 16))), sorted(tree.findNearestInPolygon(polygon)));
	}
}
