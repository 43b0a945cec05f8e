// Stand-in for Unity: scene components (renderers, colliders, rigidbody, camera, lights) and Physics
using System;
using System.Collections.Generic;

namespace UnityEngine
{
public class MeshFilter : Component {
	Mesh m_sharedMesh;
	public Mesh sharedMesh { get { return m_sharedMesh; } set { m_sharedMesh = value; } }
}

public class Renderer : Component {
	Material m_material;
	Material[] m_materials;
	bool m_enabled = true, m_castShadows = true, m_receiveShadows = true;
	public Bounds bounds { get { Vector3 min, max; worldBox(out min, out max); return AssetMath.ToBounds(min, max); } }
	/// <summary>
	/// The material getter returns the same shared object as sharedMaterial in this stub, whereas
	/// Unity's material getter gives this renderer its own copy of the material the first time it
	/// is read.
	/// </summary>
	public Material material { get { return m_material; } set { m_material = value; m_materials = null; } }
	public Material sharedMaterial { get { return m_material; } set { m_material = value; m_materials = null; } }
	public Material[] sharedMaterials { get { return m_materials != null ? (Material[])m_materials.Clone() : new[] { m_material }; } internal set { m_materials = (Material[])value.Clone(); m_material = value.Length > 0 ? value[0] : null; } }
	public bool castShadows { get { return m_castShadows; } set { m_castShadows = value; } }
	public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
	public bool receiveShadows { get { return m_receiveShadows; } set { m_receiveShadows = value; } }
	internal virtual void worldBox(out Vector3 min, out Vector3 max) {
		MeshFilter f = gameObject.GetComponent<MeshFilter>();
		if (f is null || f.sharedMesh is null) { min = max = transform.position; return; }
		Vector3 a, b; f.sharedMesh.localBox(out a, out b);
		AssetMath.WorldBox(transform, a, b, out min, out max);
	}
}

public class MeshRenderer : Renderer {
}

public class LineRenderer : Renderer {
	bool m_useWorldSpace = true;
	internal Vector3[] positions = new Vector3[0];
	internal Color startColor, endColor;
	internal float startWidth = 1, endWidth = 1;
	public bool useWorldSpace { get { return m_useWorldSpace; } set { m_useWorldSpace = value; } }
	public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
	public void SetPosition(int index, Vector3 position) { positions[index] = position; }
	public void SetVertexCount(int count) { Array.Resize(ref positions, count); }
	public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
	internal override void worldBox(out Vector3 min, out Vector3 max) {
		min = max = transform.position;
		for (int i = 0; i < positions.Length; i++) {
			Vector3 p = useWorldSpace ? positions[i] : transform.TransformPoint(positions[i]);
			min = i == 0 ? p : AssetMath.Min(min, p); max = i == 0 ? p : AssetMath.Max(max, p);
		}
	}
}

public struct LOD {
	internal float screenRelativeTransitionHeight;
	internal Renderer[] renderers;
	public LOD(float screenRelativeTransitionHeight, Renderer[] renderers) { this.screenRelativeTransitionHeight = screenRelativeTransitionHeight; this.renderers = renderers; }
}

public class LODGroup : Component {
	internal LOD[] lods = new LOD[0];
	internal Vector3 boundsMin, boundsMax;
	public void RecalculateBounds() {
		bool first = true;
		foreach (LOD l in lods) foreach (Renderer r in l.renderers ?? new Renderer[0]) {
			if (r is null) continue;
			Vector3 min, max; r.worldBox(out min, out max);
			boundsMin = first ? min : AssetMath.Min(boundsMin, min); boundsMax = first ? max : AssetMath.Max(boundsMax, max); first = false;
		}
	}
	public void SetLODS(LOD[] lods) { this.lods = (LOD[])lods.Clone(); }
}

public class Projector : Behaviour {
	float m_orthographicSize = 10;
	public float orthographicSize { get { return m_orthographicSize; } set { m_orthographicSize = value; } }
}

public class Light : Behaviour {
}

public class Camera : Behaviour {
	internal static Camera currentCamera;
	/// <summary>
	/// In this stub pixelHeight is a stored, settable value that starts at 1000, whereas Unity's
	/// Camera.pixelHeight is read-only and comes from the camera's viewport on screen.
	/// </summary>
	float m_pixelHeight = 1000;
	public static Camera current { get { return currentCamera; } set { currentCamera = value; } }
	/// <summary>
	/// This stub ignores the camera's transform and projection: screen x and y become world x and
	/// z, and the ray always points straight down from height 1000. Unity builds the ray from the
	/// camera's position, orientation and projection.
	/// </summary>
	public Ray ScreenPointToRay(Vector3 position) { return new Ray(AssetMath.V(position.x, 1000, position.y), AssetMath.V(0, -1, 0)); }
	public float pixelHeight { get { return m_pixelHeight; } set { m_pixelHeight = value; } }
}

public class Collider : Component {
	bool m_enabled = true, m_isTrigger;
	public Bounds bounds { get { Vector3 min, max; worldBox(out min, out max); return AssetMath.ToBounds(min, max); } }
	public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
	public bool isTrigger { get { return m_isTrigger; } set { m_isTrigger = value; } }
	internal virtual void worldBox(out Vector3 min, out Vector3 max) { min = max = transform.position; }
	// nearest hit of a world ray (unit direction) within maxDistance
	internal virtual bool raycast(Vector3 o, Vector3 d, float maxDistance, out float distance) {
		Vector3 min, max; worldBox(out min, out max);
		return AssetMath.RayBox(o, d, min, max, out distance) && distance <= maxDistance;
	}
}

public class BoxCollider : Collider {
	Vector3 m_center, m_size = AssetMath.V(1, 1, 1);
	public Vector3 center { get { return m_center; } set { m_center = value; } }
	public Vector3 size { get { return m_size; } set { m_size = value; } }
	void localBox(out Vector3 min, out Vector3 max) { Vector3 h = AssetMath.Mul(m_size, 0.5f); min = AssetMath.Sub(m_center, h); max = AssetMath.Add(m_center, h); }
	internal override void worldBox(out Vector3 min, out Vector3 max) { Vector3 a, b; localBox(out a, out b); AssetMath.WorldBox(transform, a, b, out min, out max); }
	internal override bool raycast(Vector3 o, Vector3 d, float maxDistance, out float distance) {
		Vector3 lo = transform.InverseTransformPoint(o), ld = AssetMath.Sub(transform.InverseTransformPoint(AssetMath.Add(o, d)), lo);
		Vector3 a, b; localBox(out a, out b);
		return AssetMath.RayBox(lo, ld, a, b, out distance) && distance <= maxDistance;
	}
}

public class MeshCollider : Collider {
	Mesh m_sharedMesh;
	public Mesh sharedMesh { get { return m_sharedMesh; } set { m_sharedMesh = value; } }
	internal override void worldBox(out Vector3 min, out Vector3 max) {
		if (m_sharedMesh is null) { base.worldBox(out min, out max); return; }
		Vector3 a, b; m_sharedMesh.localBox(out a, out b);
		AssetMath.WorldBox(transform, a, b, out min, out max);
	}
	/// <summary>
	/// This stub tests every triangle from both sides, while Unity's mesh collider raycasts do not
	/// hit back faces by default.
	/// </summary>
	internal override bool raycast(Vector3 o, Vector3 d, float maxDistance, out float distance) {
		distance = float.PositiveInfinity;
		if (m_sharedMesh is null) return false;
		// in the mesh's own space the ray keeps its parameter, so t stays the world distance
		Vector3 lo = transform.InverseTransformPoint(o), ld = AssetMath.Sub(transform.InverseTransformPoint(AssetMath.Add(o, d)), lo);
		Vector3[] v = m_sharedMesh.sharedVertices; int[] tri = m_sharedMesh.sharedTriangles;
		for (int i = 0; i + 2 < tri.Length; i += 3) {
			float t;
			if (AssetMath.RayTriangle(lo, ld, v[tri[i]], v[tri[i + 1]], v[tri[i + 2]], out t) && t < distance) distance = t;
		}
		return distance <= maxDistance;
	}
}

public class PhysicMaterial : Object {
}

public class FixedJoint : Component {
}

public enum RigidbodyInterpolation { Interpolate }

public class Rigidbody : Component {
	RigidbodyInterpolation m_interpolation;
	bool m_isKinematic, m_useGravity = true;
	float m_angularDrag = 0.05f, m_drag, m_mass = 1;
	public RigidbodyInterpolation interpolation { get { return m_interpolation; } set { m_interpolation = value; } }
	public bool isKinematic { get { return m_isKinematic; } set { m_isKinematic = value; } }
	public bool useGravity { get { return m_useGravity; } set { m_useGravity = value; } }
	public float angularDrag { get { return m_angularDrag; } set { m_angularDrag = value; } }
	public float drag { get { return m_drag; } set { m_drag = value; } }
	public float mass { get { return m_mass; } set { m_mass = value; } }
	// the box around this body's colliders moved along direction; first box of another collider it touches
	public bool SweepTest(Vector3 direction, out RaycastHit hitInfo, float maxDistance) {
		hitInfo = default(RaycastHit);
		var own = new List<Collider>(gameObject.GetComponentsInChildren<Collider>());
		if (own.Count == 0) return false;
		Vector3 min, max, omin, omax; own[0].worldBox(out min, out max);
		foreach (Collider c in own) { c.worldBox(out omin, out omax); min = AssetMath.Min(min, omin); max = AssetMath.Max(max, omax); }
		Vector3 center = AssetMath.Mul(AssetMath.Add(min, max), 0.5f), half = AssetMath.Mul(AssetMath.Sub(max, min), 0.5f), d = AssetMath.Norm(direction);
		float best = float.PositiveInfinity;
		foreach (Collider c in Physics.liveColliders()) {
			if (own.Contains(c) || c.isTrigger) continue;
			c.worldBox(out omin, out omax);
			float t;
			if (AssetMath.RayBox(center, d, AssetMath.Sub(omin, half), AssetMath.Add(omax, half), out t) && t <= maxDistance && t < best) {
				best = t;
				hitInfo = new RaycastHit(AssetMath.Add(center, AssetMath.Mul(d, t)), t, c);
			}
		}
		return best <= maxDistance;
	}
}

public struct RaycastHit {
	Vector3 m_point;
	internal float distance;
	internal Collider collider;
	internal RaycastHit(Vector3 point, float distance, Collider collider) { m_point = point; this.distance = distance; this.collider = collider; }
	public Vector3 point { get { return m_point; } set { m_point = value; } }
}

public struct Plane {
}

public static class Physics {
	internal static List<Collider> liveColliders() {
		var list = new List<Collider>();
		foreach (Collider c in Object.FindObjectsOfType<Collider>() ?? new Collider[0])
			if (c.enabled && c.gameObject.activeInHierarchy) list.Add(c);
		return list;
	}
	public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) {
		hitInfo = default(RaycastHit);
		Vector3 o = ray.origin, d = AssetMath.Norm(ray.direction);
		float best = float.PositiveInfinity;
		foreach (Collider c in liveColliders()) {
			float t;
			if (c.raycast(o, d, maxDistance, out t) && t < best) { best = t; hitInfo = new RaycastHit(AssetMath.Add(o, AssetMath.Mul(d, t)), t, c); }
		}
		return best <= maxDistance;
	}
}

public static class Gizmos {
	public static Color color { get; set; }
	/// <summary>
	/// The Gizmos methods in this stub have empty bodies, so nothing is drawn, whereas Unity draws
	/// these shapes in the Scene view.
	/// </summary>
	public static void DrawRay(Vector3 from, Vector3 direction) { }
	public static void DrawWireCube(Vector3 center, Vector3 size) { }
	public static void DrawWireSphere(Vector3 center, float radius) { }
}

public static class Graphics {
	/// <summary>
	/// This stub has an empty body and renders nothing, whereas Unity queues the mesh to be drawn
	/// that frame.
	/// </summary>
	public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer, Camera camera, int submeshIndex, MaterialPropertyBlock properties) { }
}
}
