// Stand-in for Unity: the math value types of UnityEngine (vectors, quaternion, matrix, bounds, rect, colours, Mathf, Random, LayerMask, Ray)
using System;
using System.Globalization;

namespace UnityEngine
{
public struct Vector2 {
	public float x;
	public float y;
	public Vector2(float x, float y) { this.x = x; this.y = y; }
	public static Vector2 zero { get { return new Vector2(0, 0); } }
	public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
	public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
	public static bool operator ==(Vector2 a, Vector2 b) { float dx = a.x - b.x, dy = a.y - b.y; return dx * dx + dy * dy < 9.99999944E-11f; }
	public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }
	public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
	public static float Distance(Vector2 a, Vector2 b) { float dx = a.x - b.x, dy = a.y - b.y; return MathF.Sqrt(dx * dx + dy * dy); }
	public override bool Equals(object o) { return o is Vector2 v && v.x.Equals(x) && v.y.Equals(y); }
	public override int GetHashCode() { return HashCode.Combine(x, y); }
	public override string ToString() { return "(" + Mathf.F1(x) + ", " + Mathf.F1(y) + ")"; }
}

public struct Vector3 {
	public float x;
	public float y;
	public float z;
	public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
	public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
	public static Vector3 one { get { return new Vector3(1, 1, 1); } }
	public static Vector3 up { get { return new Vector3(0, 1, 0); } }
	public static Vector3 forward { get { return new Vector3(0, 0, 1); } }
	public static Vector3 back { get { return new Vector3(0, 0, -1); } }
	internal static Vector3 right { get { return new Vector3(1, 0, 0); } }
	public float sqrMagnitude { get { return x * x + y * y + z * z; } }
	public float magnitude { get { return MathF.Sqrt(x * x + y * y + z * z); } }
	public Vector3 normalized { get { float m = magnitude; return m > 1E-05f ? this / m : zero; } }
	public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
	public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
	public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
	public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
	public static Vector3 operator *(float d, Vector3 a) { return new Vector3(a.x * d, a.y * d, a.z * d); }
	public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
	public static bool operator ==(Vector3 lhs, Vector3 rhs) { return (lhs - rhs).sqrMagnitude < 9.99999944E-11f; }
	public static bool operator !=(Vector3 lhs, Vector3 rhs) { return !(lhs == rhs); }
	public static Vector3 Cross(Vector3 lhs, Vector3 rhs) { return new Vector3(lhs.y * rhs.z - lhs.z * rhs.y, lhs.z * rhs.x - lhs.x * rhs.z, lhs.x * rhs.y - lhs.y * rhs.x); }
	public static float Distance(Vector3 a, Vector3 b) { return (a - b).magnitude; }
	public static float Angle(Vector3 from, Vector3 to) { return MathF.Acos(Mathf.Clamp(Dot(from.normalized, to.normalized), -1f, 1f)) * Mathf.Rad2Deg; }
	internal static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
	internal static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
	internal static Vector3 Min(Vector3 a, Vector3 b) { return new Vector3(MathF.Min(a.x, b.x), MathF.Min(a.y, b.y), MathF.Min(a.z, b.z)); }
	internal static Vector3 Max(Vector3 a, Vector3 b) { return new Vector3(MathF.Max(a.x, b.x), MathF.Max(a.y, b.y), MathF.Max(a.z, b.z)); }
	internal static Vector3 Lerp(Vector3 a, Vector3 b, float t) { t = Mathf.Clamp01(t); return a + (b - a) * t; }
	public override bool Equals(object o) { return o is Vector3 v && v.x.Equals(x) && v.y.Equals(y) && v.z.Equals(z); }
	public override int GetHashCode() { return HashCode.Combine(x, y, z); }
	public override string ToString() { return "(" + Mathf.F1(x) + ", " + Mathf.F1(y) + ", " + Mathf.F1(z) + ")"; }
}

public struct Vector4 {
	public float x;
	public float y;
	public float z;
	public float w;
	public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
	public static Vector4 zero { get { return new Vector4(0, 0, 0, 0); } }
	public override string ToString() { return "(" + Mathf.F1(x) + ", " + Mathf.F1(y) + ", " + Mathf.F1(z) + ", " + Mathf.F1(w) + ")"; }
}

public struct Quaternion {
	public float x;
	public float y;
	public float z;
	public float w;
	public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
	public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }
	public static Quaternion operator *(Quaternion l, Quaternion r) {
		return new Quaternion(l.w * r.x + l.x * r.w + l.y * r.z - l.z * r.y, l.w * r.y + l.y * r.w + l.z * r.x - l.x * r.z,
			l.w * r.z + l.z * r.w + l.x * r.y - l.y * r.x, l.w * r.w - l.x * r.x - l.y * r.y - l.z * r.z);
	}
	public static Vector3 operator *(Quaternion rotation, Vector3 point) {
		float x = rotation.x, y = rotation.y, z = rotation.z, w = rotation.w;
		float xx = x * x, yy = y * y, zz = z * z, xy = x * y, xz = x * z, yz = y * z, wx = w * x, wy = w * y, wz = w * z;
		return new Vector3((1 - 2 * (yy + zz)) * point.x + 2 * (xy - wz) * point.y + 2 * (xz + wy) * point.z,
			2 * (xy + wz) * point.x + (1 - 2 * (xx + zz)) * point.y + 2 * (yz - wx) * point.z,
			2 * (xz - wy) * point.x + 2 * (yz + wx) * point.y + (1 - 2 * (xx + yy)) * point.z);
	}
	public static bool operator ==(Quaternion lhs, Quaternion rhs) { return Dot(lhs, rhs) > 0.999999f; }
	public static bool operator !=(Quaternion lhs, Quaternion rhs) { return !(lhs == rhs); }
	public static Quaternion Euler(Vector3 euler) { return Euler(euler.x, euler.y, euler.z); }
	public static Quaternion Euler(float x, float y, float z) {
		float hx = x * Mathf.Deg2Rad * 0.5f, hy = y * Mathf.Deg2Rad * 0.5f, hz = z * Mathf.Deg2Rad * 0.5f;
		// Unity applies z, then x, then y
		return new Quaternion(0, MathF.Sin(hy), 0, MathF.Cos(hy)) * new Quaternion(MathF.Sin(hx), 0, 0, MathF.Cos(hx)) * new Quaternion(0, 0, MathF.Sin(hz), MathF.Cos(hz));
	}
	public Vector3 eulerAngles {
		get {
			float[] m = Normalized().Matrix();
			float sx = -m[5], cx = MathF.Sqrt(m[3] * m[3] + m[4] * m[4]), ex = MathF.Atan2(sx, cx), ey, ez;
			if (cx > 1e-4f) { ey = MathF.Atan2(m[2], m[8]); ez = MathF.Atan2(m[3], m[4]); }
			else { ey = MathF.Atan2(-m[6], m[0]); ez = 0; }
			return new Vector3(Wrap(ex * Mathf.Rad2Deg), Wrap(ey * Mathf.Rad2Deg), Wrap(ez * Mathf.Rad2Deg));
		}
		set { this = Euler(value); }
	}
	public static Quaternion LookRotation(Vector3 forward) {
		Vector3 f = forward.normalized;
		// A zero forward vector silently gives identity here. Unity also logs that the look
		// rotation viewing vector is zero.
		if (f.sqrMagnitude == 0) return identity;
		Vector3 r = Vector3.Cross(Vector3.up, f);
		r = r.sqrMagnitude < 1e-10f ? Vector3.right : r.normalized;
		Vector3 u = Vector3.Cross(f, r);
		return FromMatrix(r.x, u.x, f.x, r.y, u.y, f.y, r.z, u.z, f.z);
	}
	static float Wrap(float a) { a %= 360f; if (a < 0) a += 360f; return a >= 360f ? 0 : a; }
	internal static float Dot(Quaternion a, Quaternion b) { return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w; }
	internal static Quaternion Inverse(Quaternion q) { float n = Dot(q, q); return n > 0 ? new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n) : q; }
	internal Quaternion Normalized() { float n = MathF.Sqrt(Dot(this, this)); return n > 0 ? new Quaternion(x / n, y / n, z / n, w / n) : identity; }
	internal static Quaternion AngleAxis(float angle, Vector3 axis) {
		Vector3 a = axis.normalized; float h = angle * Mathf.Deg2Rad * 0.5f, s = MathF.Sin(h);
		return new Quaternion(a.x * s, a.y * s, a.z * s, MathF.Cos(h));
	}
	internal static Quaternion FromToRotation(Vector3 from, Vector3 to) {
		Vector3 a = from.normalized, b = to.normalized;
		float d = Vector3.Dot(a, b);
		if (d < -0.999999f) {
			Vector3 axis = Vector3.Cross(Vector3.right, a);
			if (axis.sqrMagnitude < 1e-6f) axis = Vector3.Cross(Vector3.up, a);
			return AngleAxis(180f, axis);
		}
		Vector3 c = Vector3.Cross(a, b);
		return new Quaternion(c.x, c.y, c.z, 1 + d).Normalized();
	}
	// row-major 3x3 rotation matrix
	internal float[] Matrix() {
		float xx = x * x, yy = y * y, zz = z * z, xy = x * y, xz = x * z, yz = y * z, wx = w * x, wy = w * y, wz = w * z;
		return new float[] { 1 - 2 * (yy + zz), 2 * (xy - wz), 2 * (xz + wy), 2 * (xy + wz), 1 - 2 * (xx + zz), 2 * (yz - wx), 2 * (xz - wy), 2 * (yz + wx), 1 - 2 * (xx + yy) };
	}
	internal static Quaternion FromMatrix(float m00, float m01, float m02, float m10, float m11, float m12, float m20, float m21, float m22) {
		float t = m00 + m11 + m22, s;
		if (t > 0) { s = MathF.Sqrt(t + 1) * 2; return new Quaternion((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, 0.25f * s).Normalized(); }
		if (m00 > m11 && m00 > m22) { s = MathF.Sqrt(1 + m00 - m11 - m22) * 2; return new Quaternion(0.25f * s, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s).Normalized(); }
		if (m11 > m22) { s = MathF.Sqrt(1 + m11 - m00 - m22) * 2; return new Quaternion((m01 + m10) / s, 0.25f * s, (m12 + m21) / s, (m02 - m20) / s).Normalized(); }
		s = MathF.Sqrt(1 + m22 - m00 - m11) * 2; return new Quaternion((m02 + m20) / s, (m12 + m21) / s, 0.25f * s, (m10 - m01) / s).Normalized();
	}
	public override string ToString() { return "(" + Mathf.F1(x) + ", " + Mathf.F1(y) + ", " + Mathf.F1(z) + ", " + Mathf.F1(w) + ")"; }
}

public struct Matrix4x4 {
	internal float m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23, m30, m31, m32, m33;
	internal static Matrix4x4 identity { get { return new Matrix4x4 { m00 = 1, m11 = 1, m22 = 1, m33 = 1 }; } }
	public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s) {
		float[] r = q.Normalized().Matrix();
		return new Matrix4x4 {
			m00 = r[0] * s.x, m01 = r[1] * s.y, m02 = r[2] * s.z, m03 = pos.x,
			m10 = r[3] * s.x, m11 = r[4] * s.y, m12 = r[5] * s.z, m13 = pos.y,
			m20 = r[6] * s.x, m21 = r[7] * s.y, m22 = r[8] * s.z, m23 = pos.z, m33 = 1 };
	}
	internal Vector3 MultiplyPoint3x4(Vector3 p) {
		return new Vector3(m00 * p.x + m01 * p.y + m02 * p.z + m03, m10 * p.x + m11 * p.y + m12 * p.z + m13, m20 * p.x + m21 * p.y + m22 * p.z + m23);
	}
	internal Vector3 MultiplyVector(Vector3 v) {
		return new Vector3(m00 * v.x + m01 * v.y + m02 * v.z, m10 * v.x + m11 * v.y + m12 * v.z, m20 * v.x + m21 * v.y + m22 * v.z);
	}
	// affine product a * b (the bottom rows are taken as 0 0 0 1)
	internal static Matrix4x4 Multiply(Matrix4x4 a, Matrix4x4 b) {
		return new Matrix4x4 {
			m00 = a.m00 * b.m00 + a.m01 * b.m10 + a.m02 * b.m20, m01 = a.m00 * b.m01 + a.m01 * b.m11 + a.m02 * b.m21, m02 = a.m00 * b.m02 + a.m01 * b.m12 + a.m02 * b.m22, m03 = a.m00 * b.m03 + a.m01 * b.m13 + a.m02 * b.m23 + a.m03,
			m10 = a.m10 * b.m00 + a.m11 * b.m10 + a.m12 * b.m20, m11 = a.m10 * b.m01 + a.m11 * b.m11 + a.m12 * b.m21, m12 = a.m10 * b.m02 + a.m11 * b.m12 + a.m12 * b.m22, m13 = a.m10 * b.m03 + a.m11 * b.m13 + a.m12 * b.m23 + a.m13,
			m20 = a.m20 * b.m00 + a.m21 * b.m10 + a.m22 * b.m20, m21 = a.m20 * b.m01 + a.m21 * b.m11 + a.m22 * b.m21, m22 = a.m20 * b.m02 + a.m21 * b.m12 + a.m22 * b.m22, m23 = a.m20 * b.m03 + a.m21 * b.m13 + a.m22 * b.m23 + a.m23,
			m33 = 1 };
	}
	// inverse of an affine matrix
	internal Matrix4x4 Inverse() {
		float c00 = m11 * m22 - m12 * m21, c01 = m02 * m21 - m01 * m22, c02 = m01 * m12 - m02 * m11;
		float c10 = m12 * m20 - m10 * m22, c11 = m00 * m22 - m02 * m20, c12 = m02 * m10 - m00 * m12;
		float c20 = m10 * m21 - m11 * m20, c21 = m01 * m20 - m00 * m21, c22 = m00 * m11 - m01 * m10;
		float det = m00 * c00 + m01 * c10 + m02 * c20;
		if (det == 0) return new Matrix4x4();
		float k = 1 / det;
		var r = new Matrix4x4 { m00 = c00 * k, m01 = c01 * k, m02 = c02 * k, m10 = c10 * k, m11 = c11 * k, m12 = c12 * k, m20 = c20 * k, m21 = c21 * k, m22 = c22 * k, m33 = 1 };
		Vector3 t = r.MultiplyVector(new Vector3(m03, m13, m23));
		r.m03 = -t.x; r.m13 = -t.y; r.m23 = -t.z;
		return r;
	}
}

public struct Bounds {
	Vector3 m_Center;
	Vector3 m_Extents;
	public Bounds(Vector3 center, Vector3 size) { m_Center = center; m_Extents = size * 0.5f; }
	public Vector3 center { get { return m_Center; } set { m_Center = value; } }
	public Vector3 extents { get { return m_Extents; } set { m_Extents = value; } }
	public Vector3 size { get { return m_Extents * 2f; } set { m_Extents = value * 0.5f; } }
	internal Vector3 min { get { return m_Center - m_Extents; } }
	internal Vector3 max { get { return m_Center + m_Extents; } }
	internal void SetMinMax(Vector3 min, Vector3 max) { m_Extents = (max - min) * 0.5f; m_Center = min + m_Extents; }
	internal void Encapsulate(Vector3 point) { SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point)); }
	public void Encapsulate(Bounds bounds) { Encapsulate(bounds.min); Encapsulate(bounds.max); }
	internal bool Contains(Vector3 p) { Vector3 a = min, b = max; return p.x >= a.x && p.y >= a.y && p.z >= a.z && p.x <= b.x && p.y <= b.y && p.z <= b.z; }
	public override string ToString() { return "Center: " + m_Center + ", Extents: " + m_Extents; }
}

public struct Rect {
	public float x;
	public float y;
	float m_Width;
	float m_Height;
	public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; m_Width = width; m_Height = height; }
	public Rect(Rect source) { x = source.x; y = source.y; m_Width = source.m_Width; m_Height = source.m_Height; }
	public float width { get { return m_Width; } set { m_Width = value; } }
	public float height { get { return m_Height; } set { m_Height = value; } }
	public float xMin { get { return x; } set { float oldMax = xMax; x = value; m_Width = oldMax - x; } }
	public float yMin { get { return y; } set { float oldMax = yMax; y = value; m_Height = oldMax - y; } }
	public float xMax { get { return x + m_Width; } set { m_Width = value - x; } }
	public float yMax { get { return y + m_Height; } set { m_Height = value - y; } }
	public bool Contains(Vector2 point) { return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax; }
	public override string ToString() { return "(x:" + Mathf.F1(x) + ", y:" + Mathf.F1(y) + ", width:" + Mathf.F1(m_Width) + ", height:" + Mathf.F1(m_Height) + ")"; }
}

public struct Color {
	public float r;
	public float g;
	public float b;
	public float a;
	public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
	public Color(float r, float g, float b) : this(r, g, b, 1f) { }
	public static Color black { get { return new Color(0, 0, 0); } }
	public static Color blue { get { return new Color(0, 0, 1); } }
	public static Color cyan { get { return new Color(0, 1, 1); } }
	public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f); } }
	public static Color grey { get { return new Color(0.5f, 0.5f, 0.5f); } }
	public static Color green { get { return new Color(0, 1, 0); } }
	public static Color magenta { get { return new Color(1, 0, 1); } }
	public static Color red { get { return new Color(1, 0, 0); } }
	public static Color white { get { return new Color(1, 1, 1); } }
	public static Color yellow { get { return new Color(1, 0.921568632f, 0.0156862754f); } }
	public static implicit operator Color(Color32 c) { return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f); }
	public static bool operator ==(Color lhs, Color rhs) {
		float dr = lhs.r - rhs.r, dg = lhs.g - rhs.g, db = lhs.b - rhs.b, da = lhs.a - rhs.a;
		return dr * dr + dg * dg + db * db + da * da < 9.99999944E-11f;
	}
	public static bool operator !=(Color lhs, Color rhs) { return !(lhs == rhs); }
	public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a); }
}

public struct Color32 {
	public byte r;
	public byte g;
	public byte b;
	public byte a;
	public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
	public static implicit operator Color32(Color c) { return new Color32(B(c.r), B(c.g), B(c.b), B(c.a)); }
	static byte B(float f) { return (byte)MathF.Round(Mathf.Clamp01(f) * 255f); }
	public override string ToString() { return "RGBA(" + r + ", " + g + ", " + b + ", " + a + ")"; }
}

public static class Mathf {
	internal const float PI = MathF.PI;
	internal const float Deg2Rad = MathF.PI / 180f;
	internal const float Rad2Deg = 180f / MathF.PI;
	public static float Infinity { get { return float.PositiveInfinity; } }
	public static bool Approximately(float a, float b) { return MathF.Abs(b - a) < MathF.Max(1E-06f * MathF.Max(MathF.Abs(a), MathF.Abs(b)), float.Epsilon * 8f); }
	public static float Abs(float f) { return MathF.Abs(f); }
	public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
	public static float Clamp01(float value) { return Clamp(value, 0f, 1f); }
	public static float Floor(float f) { return MathF.Floor(f); }
	public static float Round(float f) { return MathF.Round(f); }
	public static int RoundToInt(float f) { return (int)MathF.Round(f); }
	public static int CeilToInt(float f) { return (int)MathF.Ceiling(f); }
	public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
	public static float InverseLerp(float a, float b, float value) { return a != b ? Clamp01((value - a) / (b - a)) : 0f; }
	public static float Max(float a, float b) { return a > b ? a : b; }
	public static int Max(int a, int b) { return a > b ? a : b; }
	public static float Min(params float[] values) {
		if (values.Length == 0) return 0f;
		float m = values[0];
		for (int i = 1; i < values.Length; i++) if (values[i] < m) m = values[i];
		return m;
	}
	internal static string F1(float f) { string s = f.ToString("F1", CultureInfo.InvariantCulture); return s == "-0.0" ? "0.0" : s; }
}

public static class Random {
	/// <summary>
	/// The fixed seed 1 makes Range return the same sequence on every run. Unity seeds its
	/// generator differently at each start.
	/// </summary>
	internal static System.Random rng = new System.Random(1);
	/// <summary>
	/// Only the integer overload exists. When min is not less than max, min comes back.
	/// </summary>
	public static int Range(int min, int max) { return min < max ? rng.Next(min, max) : min; }
}

public struct LayerMask {
	int m_Mask;
	public int value { get { return m_Mask; } set { m_Mask = value; } }
	public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
	/// <summary>
	/// The built-in names map to fixed indices. Null or empty gives -1.
	/// </summary>
	public static int NameToLayer(string layerName) {
		switch (layerName) {
			case null: case "": return -1;
			case "Default": return 0;
			case "TransparentFX": return 1;
			case "Ignore Raycast": return 2;
			case "Water": return 4;
			case "UI": return 5;
		}
		// Any other name gets a layer from 8 to 31, taken from a hash of its characters. Unity
		// returns -1 for a layer name that is not defined, so a misspelt name still gives a valid
		// layer here. Two different names can also share one layer.
		uint h = 2166136261;
		foreach (char c in layerName) h = (h ^ c) * 16777619;
		return 8 + (int)(h % 24);
	}
}

public struct Ray {
	internal Vector3 origin;
	internal Vector3 direction;
	internal Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
	internal Vector3 GetPoint(float distance) { return origin + direction * distance; }
	public override string ToString() { return "Origin: " + origin + ", Dir: " + direction; }
}
}
