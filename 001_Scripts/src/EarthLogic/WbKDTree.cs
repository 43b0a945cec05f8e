using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A 2-d tree over the x/z plane of a set of points; the queries return indices into the points it was made from.
/// Each range [from, to) of nodes holds a subtree, its median (from + to) / 2 the splitting point (x on even depths, z on odd).
/// </summary>
[Serializable]
public class WbKDTree {

	[SerializeField]
	private Vector3[] points = new Vector3[0];
	[SerializeField]
	private int[] nodes = new int[0];

	/// <summary>
	/// Keeps a reference to the given array rather than a copy, so moving its points later leaves
	/// the tree ordered for the old positions. nodes starts as 0..n-1 and is reordered in place.
	/// </summary>
	public static WbKDTree makeFromPoints(Vector3[] points) {
		WbKDTree tree = new WbKDTree();
		tree.points = points;
		tree.nodes = new int[points.Length];
		for (int i = 0; i < points.Length; i++) {
			tree.nodes[i] = i;
		}
		// One scratch buffer serves every level: each call writes and sorts only its own [from,
		// to) range, and sibling ranges never overlap.
		tree.build(0, points.Length, 0, new float[points.Length]);
		return tree;
	}

	private float coordinate(int index, int depth) {
		return depth % 2 == 0 ? points[index].x : points[index].z;
	}

	private void build(int from, int to, int depth, float[] keys) {
		// Ranges of zero or one node need no split.
		if (to - from < 2) {
			return;
		}
		for (int i = from; i < to; i++) {
			keys[i] = coordinate(nodes[i], depth);
		}
		// Sorts the node indices together with their keys, so after this the median holds the
		// middle coordinate, with lower or equal keys before it and higher or equal keys after it.
		Array.Sort(keys, nodes, from, to - from);
		// Example: from 0 and to 5 give median 2, left range [0, 2) and right range [3, 5).
		int median = (from + to) / 2;
		build(from, median, depth + 1, keys);
		build(median + 1, to, depth + 1, keys);
	}

	/// <summary>Index of the point nearest to position on x/z, -1 when the tree is empty.</summary>
	public int findNearest(Vector3 position) {
		int best = -1;
		float bestDistance = float.MaxValue;
		findNearest(0, nodes.Length, 0, position, ref best, ref bestDistance);
		return best;
	}

	private void findNearest(int from, int to, int depth, Vector3 position, ref int best, ref float bestDistance) {
		if (from >= to) {
			return;
		}
		int median = (from + to) / 2;
		int index = nodes[median];
		float dx = points[index].x - position.x;
		float dz = points[index].z - position.z;
		// Squared distances are compared, so no square root is needed.
		if (dx * dx + dz * dz < bestDistance) {
			bestDistance = dx * dx + dz * dz;
			best = index;
		}
		// Signed distance from the query to the splitting line. The near side is searched first.
		// The far side is searched only when that line is closer than the best squared distance so
		// far.
		float difference = (depth % 2 == 0 ? position.x : position.z) - coordinate(index, depth);
		if (difference <= 0f) {
			findNearest(from, median, depth + 1, position, ref best, ref bestDistance);
			if (difference * difference < bestDistance) {
				findNearest(median + 1, to, depth + 1, position, ref best, ref bestDistance);
			}
		} else {
			findNearest(median + 1, to, depth + 1, position, ref best, ref bestDistance);
			if (difference * difference < bestDistance) {
				findNearest(from, median, depth + 1, position, ref best, ref bestDistance);
			}
		}
	}

	/// <summary>Indices of the points within radius of position, measured on x/z.</summary>
	public List<int> findNearestInRadius(Vector3 position, float radius) {
		return findInBox(position.x - radius, position.x + radius, position.z - radius, position.z + radius, p => {
			float dx = p.x - position.x;
			float dz = p.z - position.z;
			return dx * dx + dz * dz <= radius * radius;
		});
	}

	/// <summary>Indices of the points within radius of position in 3d.</summary>
	public List<int> findNearestInRadius3D(Vector3 position, float radius) {
		// The box prunes on x and z only; the y part of the sphere is checked only by the
		// predicate.
		return findInBox(position.x - radius, position.x + radius, position.z - radius, position.z + radius, p => (p - position).sqrMagnitude <= radius * radius);
	}

	/// <summary>Indices of the points in the width (x) by height (z) rectangle centred on position.</summary>
	public List<int> findNearestInRect(Vector3 position, float width, float height) {
		float minX = position.x - width / 2f, maxX = position.x + width / 2f, minZ = position.z - height / 2f, maxZ = position.z + height / 2f;
		return findInBox(minX, maxX, minZ, maxZ, p => p.x >= minX && p.x <= maxX && p.z >= minZ && p.z <= maxZ);
	}

	/// <summary>Indices of the points inside the polygon, whose points are (x, z).</summary>
	public List<int> findNearestInPolygon(Vector2[] polygon) {
		if (polygon.Length == 0) {
			return new List<int>();
		}
		// The polygon's bounding box limits the descent. The polygon is closed implicitly, since j
		// starts at the last corner.
		float minX = polygon[0].x, maxX = polygon[0].x, minZ = polygon[0].y, maxZ = polygon[0].y;
		foreach (Vector2 corner in polygon) {
			minX = Math.Min(minX, corner.x);
			maxX = Math.Max(maxX, corner.x);
			minZ = Math.Min(minZ, corner.y);
			maxZ = Math.Max(maxZ, corner.y);
		}
		return findInBox(minX, maxX, minZ, maxZ, p => {
			bool inside = false;
			for (int i = 0, j = polygon.Length - 1; i < polygon.Length; j = i++) {
				// Even-odd crossing test. The first condition means the edge spans p.z, so its two
				// y values differ and the division cannot be by zero.
				if ((polygon[i].y > p.z) != (polygon[j].y > p.z) &&
					p.x < (polygon[j].x - polygon[i].x) * (p.z - polygon[i].y) / (polygon[j].y - polygon[i].y) + polygon[i].x) {
					inside = !inside;
				}
			}
			return inside;
		});
	}

	private List<int> findInBox(float minX, float maxX, float minZ, float maxZ, Func<Vector3, bool> accepts) {
		List<int> found = new List<int>();
		findInBox(0, nodes.Length, 0, minX, maxX, minZ, maxZ, accepts, found);
		return found;
	}

	private void findInBox(int from, int to, int depth, float minX, float maxX, float minZ, float maxZ, Func<Vector3, bool> accepts, List<int> found) {
		if (from >= to) {
			return;
		}
		int median = (from + to) / 2;
		int index = nodes[median];
		// Every visited node is tested with accepts, so accepts alone decides the exact shape; the
		// box only prunes.
		if (accepts(points[index])) {
			found.Add(index);
		}
		float split = coordinate(index, depth);
		// Both comparisons include equality, because points equal to the split can sit on either
		// side after sorting.
		if ((depth % 2 == 0 ? minX : minZ) <= split) {
			findInBox(from, median, depth + 1, minX, maxX, minZ, maxZ, accepts, found);
		}
		if ((depth % 2 == 0 ? maxX : maxZ) >= split) {
			findInBox(median + 1, to, depth + 1, minX, maxX, minZ, maxZ, accepts, found);
		}
	}
}
