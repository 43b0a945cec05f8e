using System.Collections.Generic;

public static class WbEarthLogicMeshHelper {

	/// <summary>
	/// Indices of the vertices that share a triangle with the vertex at vertexIndex.
	/// </summary>
	public static List<int> getNeighbors(int[] triangles, int vertexIndex) {
		List<int> neighbors = new List<int>();
		// i + 2 < Length ignores a trailing partial triangle. Duplicates are skipped, so
		// neighbours keep their order of first appearance. Each call scans every triangle.
		for (int i = 0; i + 2 < triangles.Length; i += 3) {
			if (triangles[i] == vertexIndex || triangles[i + 1] == vertexIndex || triangles[i + 2] == vertexIndex) {
				for (int j = i; j < i + 3; j++) {
					if (triangles[j] != vertexIndex && !neighbors.Contains(triangles[j])) {
						neighbors.Add(triangles[j]);
					}
				}
			}
		}
		return neighbors;
	}
}
