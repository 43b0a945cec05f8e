using UnityEngine;
using System.Collections.Generic;

public static class MeshExtensions
{
	/// <summary>
	/// Merges vertices closer than threshold into the first of them (which keeps its normal, uvs, colour and tangent) and remaps the triangles onto it
	/// </summary>
	public static Mesh WeldVerteces(this Mesh mesh, float threshold)
	{
		Vector3[] vertices = mesh.vertices;
		int[] triangles = mesh.triangles;
		List<int> kept = new List<int>();
		int[] map = new int[vertices.Length];
		// kept vertices by grid cell of the threshold's size: a close vertex lies in the same or a neighbour cell
		Dictionary<long, List<int>> cells = new Dictionary<long, List<int>>();
		for (int i = 0; i < vertices.Length; i++)
		{
			// threshold must be above zero; e.g. with 0.01 a coordinate of 0.015 falls in cell 1.
			int x = (int)Mathf.Floor(vertices[i].x / threshold), y = (int)Mathf.Floor(vertices[i].y / threshold), z = (int)Mathf.Floor(vertices[i].z / threshold);
			// Merging is not transitive: a vertex joins the first kept vertex found within
			// threshold, not a vertex that was itself merged.
			map[i] = findClose(vertices, kept, cells, x, y, z, vertices[i], threshold * threshold);
			if (map[i] == -1)
			{
				map[i] = kept.Count;
				kept.Add(i);
				long key = cellKey(x, y, z);
				if (!cells.ContainsKey(key))
				{
					cells.Add(key, new List<int>());
				}
				// Cells hold indices into kept, which are also the new vertex indices.
				cells[key].Add(map[i]);
			}
		}

		for (int i = 0; i < triangles.Length; i++)
		{
			triangles[i] = map[triangles[i]];
		}

		Vector3[] normals = mesh.normals;
		Vector2[] uv = mesh.uv;
		Vector2[] uv2 = mesh.uv2;
		Color32[] colors = mesh.colors32;
		Vector4[] tangents = mesh.tangents;
		// Every channel is read before Clear drops it; clearing first also drops the old
		// triangles, so the shorter vertex array can be assigned while nothing indexes past it.
		mesh.Clear();
		mesh.vertices = keep(vertices, kept);
		mesh.normals = keep(normals, kept);
		mesh.uv = keep(uv, kept);
		mesh.uv2 = keep(uv2, kept);
		mesh.colors32 = keep(colors, kept);
		mesh.tangents = keep(tangents, kept);
		mesh.triangles = triangles;
		mesh.RecalculateBounds();
		return mesh;
	}

	private static long cellKey(int x, int y, int z)
	{
		// collisions only add candidates, the distance decides
		return ((long)x * 73856093) ^ ((long)y * 19349663) ^ ((long)z * 83492791);
	}

	private static int findClose(Vector3[] vertices, List<int> kept, Dictionary<long, List<int>> cells, int x, int y, int z, Vector3 vertex, float sqrThreshold)
	{
		for (int dx = -1; dx <= 1; dx++)
		{
			for (int dy = -1; dy <= 1; dy++)
			{
				for (int dz = -1; dz <= 1; dz++)
				{
					List<int> cell;
					if (cells.TryGetValue(cellKey(x + dx, y + dy, z + dz), out cell))
					{
						foreach (int k in cell)
						{
							if ((vertices[kept[k]] - vertex).sqrMagnitude < sqrThreshold)
							{
								return k;
							}
						}
					}
				}
			}
		}
		return -1;
	}

	private static T[] keep<T>(T[] channel, List<int> kept)
	{
		// An absent channel stays absent.
		if (channel.Length == 0)
		{
			return channel;
		}
		T[] result = new T[kept.Count];
		for (int i = 0; i < kept.Count; i++)
		{
			result[i] = channel[kept[i]];
		}
		return result;
	}
}
