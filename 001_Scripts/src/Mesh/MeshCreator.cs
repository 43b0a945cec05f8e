using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Creates simple meshes: a sphere of radius 1 and a cube of edge 1, both around the origin
/// </summary>
public class MeshCreator
{
	private List<Vector3> vertices;
	private Dictionary<long, int> middlePoints;

	/// <summary>
	/// Icosphere: an icosahedron whose triangles are split in four recursionLevel times
	/// </summary>
	public Mesh CreateSphere(int recursionLevel)
	{
		vertices = new List<Vector3>();
		middlePoints = new Dictionary<long, int>();
		// The golden ratio; the corners (±1, ±t, 0) and their cyclic shifts form a regular
		// icosahedron.
		float t = 1.618034f;
		float[] corners = { -1, t, 0, 1, t, 0, -1, -t, 0, 1, -t, 0, 0, -1, t, 0, 1, t, 0, -1, -t, 0, 1, -t, t, 0, -1, t, 0, 1, -t, 0, -1, -t, 0, 1 };
		for (int i = 0; i < corners.Length; i += 3)
		{
			addVertex(new Vector3(corners[i], corners[i + 1], corners[i + 2]));
		}
		List<int> triangles = new List<int> { 0, 11, 5, 0, 5, 1, 0, 1, 7, 0, 7, 10, 0, 10, 11, 1, 5, 9, 5, 11, 4, 11, 10, 2, 10, 7, 6, 7, 1, 8,
			3, 9, 4, 3, 4, 2, 3, 2, 6, 3, 6, 8, 3, 8, 9, 4, 9, 5, 2, 4, 11, 6, 2, 10, 8, 6, 7, 9, 8, 1 };

		for (int level = 0; level < recursionLevel; level++)
		{
			List<int> subdivided = new List<int>();
			for (int i = 0; i < triangles.Count; i += 3)
			{
				int a = triangles[i], b = triangles[i + 1], c = triangles[i + 2];
				int ab = middlePoint(a, b), bc = middlePoint(b, c), ca = middlePoint(c, a);
				// Each triangle becomes three corner triangles plus the middle one, so n levels
				// give 20·4ⁿ triangles and 10·4ⁿ+2 vertices, e.g. 320 and 162 for n = 2.
				subdivided.AddRange(new int[] { a, ab, ca, b, bc, ab, c, ca, bc, ab, bc, ca });
			}
			triangles = subdivided;
		}

		Mesh mesh = new Mesh();
		mesh.vertices = vertices.ToArray();
		// Every position lies on the unit sphere, so each is its own normal.
		mesh.normals = vertices.ToArray();
		mesh.triangles = triangles.ToArray();
		mesh.RecalculateBounds();
		return mesh;
	}

	private int addVertex(Vector3 position)
	{
		vertices.Add(position.normalized);
		return vertices.Count - 1;
	}

	private int middlePoint(int a, int b)
	{
		// Ordering the pair lets both triangles on an edge share one midpoint, so there are no
		// cracks or duplicate vertices.
		long key = a < b ? ((long)a << 32) + b : ((long)b << 32) + a;
		int index;
		if (!middlePoints.TryGetValue(key, out index))
		{
			index = addVertex((vertices[a] + vertices[b]) * 0.5f);
			middlePoints.Add(key, index);
		}
		return index;
	}

	/// <summary>
	/// Cube whose faces are grids of (subdivisions + 1)² quads, each face with its own vertices and normal
	/// </summary>
	public Mesh CreateCube(int subdivisions)
	{
		Vector3 x = new Vector3(1f, 0f, 0f), y = Vector3.up, z = Vector3.forward;
		// per face: normal, then two axes whose cross product is the normal
		Vector3[] faces = { x, y, z, -x, z, y, y, z, x, -y, x, z, z, x, y, -z, y, x };
		int steps = subdivisions + 1;
		List<Vector3> cubeVertices = new List<Vector3>();
		List<Vector3> normals = new List<Vector3>();
		List<int> triangles = new List<int>();
		for (int f = 0; f < faces.Length; f += 3)
		{
			// Each face gets its own vertices so the edge vertices can carry that face's normal.
			int start = cubeVertices.Count;
			for (int i = 0; i <= steps; i++)
			{
				for (int j = 0; j <= steps; j++)
				{
					cubeVertices.Add(faces[f] * 0.5f + faces[f + 1] * ((float)i / steps - 0.5f) + faces[f + 2] * ((float)j / steps - 0.5f));
					normals.Add(faces[f]);
				}
			}
			for (int i = 0; i < steps; i++)
			{
				for (int j = 0; j < steps; j++)
				{
					// Rows hold steps + 1 vertices; p10 is the same column one row on.
					int p00 = start + i * (steps + 1) + j, p10 = p00 + steps + 1;
					triangles.AddRange(new int[] { p00, p10, p10 + 1, p00, p10 + 1, p00 + 1 });
				}
			}
		}

		Mesh mesh = new Mesh();
		mesh.vertices = cubeVertices.ToArray();
		mesh.normals = normals.ToArray();
		mesh.triangles = triangles.ToArray();
		mesh.RecalculateBounds();
		return mesh;
	}
}
