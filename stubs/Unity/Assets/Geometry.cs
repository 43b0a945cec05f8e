// Stand-in for Unity: Mesh and CombineInstance, with the small vector math the asset part computes with
using System;
using System.Collections.Generic;

namespace UnityEngine
{
internal static class AssetMath {
	internal static Vector3 V(float x, float y, float z) { Vector3 v; v.x = x; v.y = y; v.z = z; return v; }
	internal static Vector3 Add(Vector3 a, Vector3 b) { return V(a.x + b.x, a.y + b.y, a.z + b.z); }
	internal static Vector3 Sub(Vector3 a, Vector3 b) { return V(a.x - b.x, a.y - b.y, a.z - b.z); }
	internal static Vector3 Mul(Vector3 a, float f) { return V(a.x * f, a.y * f, a.z * f); }
	internal static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
	internal static Vector3 Cross(Vector3 a, Vector3 b) { return V(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x); }
	internal static float Len(Vector3 a) { return (float)Math.Sqrt(Dot(a, a)); }
	internal static Vector3 Norm(Vector3 a) { float l = Len(a); return l > 1e-12f ? Mul(a, 1f / l) : V(0, 0, 0); }
	internal static Vector3 Min(Vector3 a, Vector3 b) { return V(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z)); }
	internal static Vector3 Max(Vector3 a, Vector3 b) { return V(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z)); }
	internal static float Get(Vector3 v, int i) { return i == 0 ? v.x : i == 1 ? v.y : v.z; }

	internal static Bounds ToBounds(Vector3 min, Vector3 max) { return new Bounds(Mul(Add(min, max), 0.5f), Sub(max, min)); }

	// world box of the local box [min, max] under a transform (all 8 corners)
	internal static void WorldBox(Transform t, Vector3 min, Vector3 max, out Vector3 wmin, out Vector3 wmax) {
		wmin = V(float.MaxValue, float.MaxValue, float.MaxValue); wmax = Mul(wmin, -1);
		for (int i = 0; i < 8; i++) {
			Vector3 p = t.TransformPoint(V((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z));
			wmin = Min(wmin, p); wmax = Max(wmax, p);
		}
	}

	// distance along the ray to a triangle (both sides), or false
	internal static bool RayTriangle(Vector3 o, Vector3 d, Vector3 a, Vector3 b, Vector3 c, out float t) {
		t = 0;
		Vector3 e1 = Sub(b, a), e2 = Sub(c, a), p = Cross(d, e2);
		float det = Dot(e1, p);
		if (Math.Abs(det) < 1e-12f) return false;
		float inv = 1f / det;
		Vector3 s = Sub(o, a);
		float u = Dot(s, p) * inv;
		if (u < 0 || u > 1) return false;
		Vector3 q = Cross(s, e1);
		float v = Dot(d, q) * inv;
		if (v < 0 || u + v > 1) return false;
		t = Dot(e2, q) * inv;
		return t >= 0;
	}

	// distance along the ray to where it enters the box [min, max] (no hit when it starts inside)
	internal static bool RayBox(Vector3 o, Vector3 d, Vector3 min, Vector3 max, out float t) {
		float near = float.NegativeInfinity, far = float.PositiveInfinity;
		t = 0;
		for (int i = 0; i < 3; i++) {
			float oi = Get(o, i), di = Get(d, i), lo = Get(min, i), hi = Get(max, i);
			if (Math.Abs(di) < 1e-12f) { if (oi < lo || oi > hi) return false; continue; }
			float t1 = (lo - oi) / di, t2 = (hi - oi) / di;
			if (t1 > t2) { float x = t1; t1 = t2; t2 = x; }
			near = Math.Max(near, t1); far = Math.Min(far, t2);
			if (near > far) return false;
		}
		t = near;
		return near >= 0;
	}

	internal static Vector3 MultiplyPoint(Matrix4x4 m, Vector3 v) { return m.MultiplyPoint3x4(v); }
	internal static Vector3 MultiplyVector(Matrix4x4 m, Vector3 v) { return m.MultiplyVector(v); }
}

public struct CombineInstance {
	Matrix4x4 m_transform; Mesh m_mesh; int m_subMeshIndex;
	public Matrix4x4 transform { get { return m_transform; } set { m_transform = value; } }
	public Mesh mesh { get { return m_mesh; } set { m_mesh = value; } }
	public int subMeshIndex { get { return m_subMeshIndex; } set { m_subMeshIndex = value; } }
}

public class Mesh : Object {
	Vector3[] m_vertices = new Vector3[0], m_normals = new Vector3[0];
	Vector2[] m_uv = new Vector2[0], m_uv2 = new Vector2[0];
	Vector4[] m_tangents = new Vector4[0];
	Color32[] m_colors32 = new Color32[0];
	int[] m_triangles = new int[0];
	int[][] m_subMeshes;   // the triangles of each submesh when there are several; m_triangles holds them all
	Bounds m_bounds;

	static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }
	public Bounds bounds { get { return m_bounds; } set { m_bounds = value; } }
	public Color32[] colors32 { get { return Copy(m_colors32); } set { m_colors32 = Copy(value); } }
	public Mesh() { }
	public Vector2[] uv { get { return Copy(m_uv); } set { m_uv = Copy(value); } }
	public Vector2[] uv1 { get { return Copy(m_uv2); } set { m_uv2 = Copy(value); } }
	public Vector2[] uv2 { get { return Copy(m_uv2); } set { m_uv2 = Copy(value); } }
	public Vector3[] normals { get { return Copy(m_normals); } set { m_normals = Copy(value); } }
	public Vector3[] vertices { get { return Copy(m_vertices); } set { m_vertices = Copy(value); } }
	public Vector4[] tangents { get { return Copy(m_tangents); } set { m_tangents = Copy(value); } }
	/// <summary>
	/// In this stub vertexCount can be set and resizes the vertex array, whereas Unity's
	/// Mesh.vertexCount is read-only.
	/// </summary>
	public int vertexCount { get { return m_vertices.Length; } set { Array.Resize(ref m_vertices, value); } }
	public int[] triangles { get { return Copy(m_triangles); } set { m_triangles = Copy(value); m_subMeshes = null; RecalculateBounds(); } }
	public int subMeshCount { get { return m_subMeshes == null ? 1 : m_subMeshes.Length; } }
	internal int[][] subMeshes { set { m_subMeshes = value; var all = new List<int>(); foreach (int[] t in value) all.AddRange(t); m_triangles = all.ToArray(); RecalculateBounds(); } }
	internal Vector3[] sharedVertices { get { return m_vertices; } }
	internal int[] sharedTriangles { get { return m_triangles; } }

	public void Clear() {
		m_vertices = new Vector3[0]; m_normals = new Vector3[0]; m_uv = new Vector2[0]; m_uv2 = new Vector2[0];
		m_tangents = new Vector4[0]; m_colors32 = new Color32[0]; m_triangles = new int[0]; m_subMeshes = null;
		RecalculateBounds();
	}
	public void CombineMeshes(CombineInstance[] combine) { CombineMeshes(combine, true, true); }
	/// <summary>
	/// This stub ignores mergeSubMeshes, so the result is always one merged triangle list, whereas
	/// Unity gives each instance its own submesh when mergeSubMeshes is false.
	/// </summary>
	public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices) {
		var v = new List<Vector3>(); var n = new List<Vector3>(); var uv = new List<Vector2>(); var uv2 = new List<Vector2>();
		var tg = new List<Vector4>(); var col = new List<Color32>(); var tri = new List<int>();
		bool hasN = false, hasUv = false, hasUv2 = false, hasTg = false, hasCol = false;
		foreach (CombineInstance ci in combine) {
			if (ci.mesh is null) continue;
			Mesh m = ci.mesh; int start = v.Count, count = m.m_vertices.Length;
			foreach (Vector3 p in m.m_vertices) v.Add(useMatrices ? AssetMath.MultiplyPoint(ci.transform, p) : p);
			for (int i = 0; i < count; i++) {
				Vector3 nn = i < m.m_normals.Length ? m.m_normals[i] : default(Vector3);
				n.Add(useMatrices ? AssetMath.Norm(AssetMath.MultiplyVector(ci.transform, nn)) : nn);
				uv.Add(i < m.m_uv.Length ? m.m_uv[i] : default(Vector2));
				uv2.Add(i < m.m_uv2.Length ? m.m_uv2[i] : default(Vector2));
				Vector4 t = i < m.m_tangents.Length ? m.m_tangents[i] : default(Vector4);
				if (useMatrices) { Vector3 d = AssetMath.Norm(AssetMath.MultiplyVector(ci.transform, AssetMath.V(t.x, t.y, t.z))); t.x = d.x; t.y = d.y; t.z = d.z; }
				tg.Add(t);
				col.Add(i < m.m_colors32.Length ? m.m_colors32[i] : default(Color32));
			}
			hasN |= m.m_normals.Length > 0; hasUv |= m.m_uv.Length > 0; hasUv2 |= m.m_uv2.Length > 0;
			hasTg |= m.m_tangents.Length > 0; hasCol |= m.m_colors32.Length > 0;
			foreach (int i in m.m_subMeshes == null ? m.m_triangles : m.m_subMeshes[ci.subMeshIndex]) tri.Add(start + i);
		}
		m_vertices = v.ToArray(); m_normals = hasN ? n.ToArray() : new Vector3[0];
		m_uv = hasUv ? uv.ToArray() : new Vector2[0]; m_uv2 = hasUv2 ? uv2.ToArray() : new Vector2[0];
		m_tangents = hasTg ? tg.ToArray() : new Vector4[0]; m_colors32 = hasCol ? col.ToArray() : new Color32[0];
		m_triangles = tri.ToArray();
		RecalculateBounds();
	}
	/// <summary>
	/// This stub has an empty body and leaves the mesh unchanged, whereas Unity reorders vertices
	/// and triangles to render faster.
	/// </summary>
	public void Optimize() { }
	public void RecalculateBounds() { Vector3 min, max; localBox(out min, out max); m_bounds = AssetMath.ToBounds(min, max); }
	internal void localBox(out Vector3 min, out Vector3 max) {
		min = max = AssetMath.V(0, 0, 0);
		for (int i = 0; i < m_vertices.Length; i++) {
			min = i == 0 ? m_vertices[i] : AssetMath.Min(min, m_vertices[i]);
			max = i == 0 ? m_vertices[i] : AssetMath.Max(max, m_vertices[i]);
		}
	}
	public void RecalculateNormals() {
		var n = new Vector3[m_vertices.Length];
		for (int i = 0; i + 2 < m_triangles.Length; i += 3) {
			int a = m_triangles[i], b = m_triangles[i + 1], c = m_triangles[i + 2];
			Vector3 f = AssetMath.Cross(AssetMath.Sub(m_vertices[b], m_vertices[a]), AssetMath.Sub(m_vertices[c], m_vertices[a]));
			n[a] = AssetMath.Add(n[a], f); n[b] = AssetMath.Add(n[b], f); n[c] = AssetMath.Add(n[c], f);
		}
		for (int i = 0; i < n.Length; i++) n[i] = AssetMath.Norm(n[i]);
		m_normals = n;
	}
}
}
