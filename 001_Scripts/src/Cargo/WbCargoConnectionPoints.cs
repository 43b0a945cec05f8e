using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Points of a cargo object where the ropes to the hook are fixed (local positions of the cargo object)
/// </summary>
public class WbCargoConnectionPoints : MonoBehaviour
{
	public List<Vector3> connectionPoints = new List<Vector3>();
	public Material ropeMaterial;
	public float ropeWidth = 0.06f;

	/// <summary>
	/// creates a rope from each connection point to the sling point above their centre, as high as the farthest point is away from it (ropes at 45 degrees or steeper)
	/// </summary>
	public void initConnectionPoints()
	{
		Vector3 center = Vector3.zero;
		foreach (Vector3 point in connectionPoints)
		{
			center += point;
		}
		// With an empty list this divides by zero and the centre is not a number, but no rope is
		// built because the loop below then runs zero times.
		center /= connectionPoints.Count;

		float height = 0f;
		foreach (Vector3 point in connectionPoints)
		{
			// Height is the largest horizontal distance, e.g. points at (-1,0,0) and (1,0,0) give
			// a sling point at (0,1,0).
			height = Mathf.Max(height, Vector2.Distance(new Vector2(point.x, point.z), new Vector2(center.x, center.z)));
		}
		Vector3 slingPoint = center + Vector3.up * height;

		for (int i = 0; i < connectionPoints.Count; i++)
		{
			GameObject ropeGo = new GameObject("Rope" + i);
			ropeGo.transform.parent = transform;
			ropeGo.transform.localPosition = Vector3.zero;
			ropeGo.transform.localRotation = Quaternion.identity;

			LineRenderer rope = ropeGo.AddComponent<LineRenderer>();
			// Local space keeps the ropes attached when the cargo moves.
			rope.useWorldSpace = false;
			rope.castShadows = false;
			rope.receiveShadows = false;
			rope.material = ropeMaterial;
			rope.SetWidth(ropeWidth, ropeWidth);
			rope.SetVertexCount(2);
			rope.SetPosition(0, connectionPoints[i]);
			rope.SetPosition(1, slingPoint);
		}
	}
}
