using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif

public class WbDebugDraw
{
	private static Material material = new Material(
		"Shader \"Custom/DebugDraw\" {\r\n"+
        "        Properties {\r\n" + 
        "            _Color (\"Main Color\", Color) = (1,1,1,1)\r\n" + 
        "        }\r\n" + 
        "        SubShader {\r\n" +
		"\r\n" +
		"ZTest Always\r\n" +
		"\r\n" +
        "            Pass {\r\n" + 
        "                Color [_Color]\r\n" + 
        "            }\r\n" + 
        "        }\r\n" + 
        "    }");
	private static MeshCreator creator = new MeshCreator();
	private static Mesh solidSphere = creator.CreateSphere(3);
	private static Mesh solidCube = creator.CreateCube(0);

	public static void Sphere(Vector3 position, float radius, Color color)
	{
		// create your matrix obviously
		var mtx = Matrix4x4.TRS( position, Quaternion.identity, 0.5f * radius * Vector3.one );
		
		// Create MaterialPropertyBlock to modify color for just this object
		var mpb = new MaterialPropertyBlock();

		mpb.AddColor("_Color", color);

		// Draw the mesh with the given matrix, material, and property block
		Graphics.DrawMesh(solidSphere, mtx, material, 0, null, 0, mpb);
	}
	
	public static void Cube(Vector3 position, Quaternion rotation, float size, Color color)
	{
		var mtx = Matrix4x4.TRS( position, rotation, size * Vector3.one );
		var mpb = new MaterialPropertyBlock();
		mpb.AddColor("_Color", color);

		Graphics.DrawMesh(solidCube, mtx, material, 0, null, 0, mpb);
	}

	public static void Angle(Vector3 position, Vector3 vector1, Vector3 vector2, Color? color = null, float radius = 0)
	{	
#if UNITY_EDITOR
		Color previousColor = Handles.color;
		if (color != null)
			Handles.color = color.Value;
#endif

		Vector3 perp = -Vector3.Cross(vector1, vector2);
		float angle = Vector3.Angle(vector1, vector2);
		
		if (radius == 0)
			radius = vector1.magnitude;
		
		Arrow(position, vector1, Color.red);
		Arrow(position, vector2, Color.green);
#if UNITY_EDITOR
		Handles.DrawSolidArc(position, perp, vector2, angle, radius);
#endif

		Text(angle.ToString("F2"), position + vector1 * 0.5f + vector2.normalized * 0.5f);
#if UNITY_EDITOR
		Handles.color = previousColor;
#endif
	}

	public static void Text(string text, Vector3 position)
	{
		Text(text, position, 11, null);
	}
	
	public static void Text(string text, Vector3 position, Color? color)
	{
		Text(text, position, 11, color);
	}
	
	public static void Text(string text, Vector3 position, int fontSize)
	{
		Text(text, position, fontSize, null);
	}
	
	public static void Text(string text, Vector3 position, int fontSize, Color? color)
	{
		GUIStyle style = new GUIStyle();
		style.normal.textColor = color != null ? color.Value : Color.white;
		style.fontSize  = fontSize;

#if UNITY_EDITOR
		Handles.Label(position, text, style);
#endif
	}
	
	public static void Arrow(Vector3 pos, Vector3 direction, bool gizmo = false, float arrowHeadLength = 0.25f, float arrowHeadAngle = 20f)
	{
		if (gizmo)
			Gizmos.DrawRay (pos, direction);
		else
			Debug.DrawRay(pos, direction);
		DrawArrowEnd(gizmo, pos, direction, Gizmos.color, arrowHeadLength, arrowHeadAngle);
	}

	public static void Arrow(Vector3 pos, Vector3 direction, Color color, bool gizmo = false, float arrowHeadLength = 0.25f, float arrowHeadAngle = 20f) {
		if (gizmo)
			Gizmos.DrawRay (pos, direction);
		else
			Debug.DrawRay(pos, direction, color);
		DrawArrowEnd (gizmo, pos, direction, color, arrowHeadLength, arrowHeadAngle);
	}

	private static void DrawArrowEnd(bool gizmos, Vector3 pos, Vector3 direction, Color color, float arrowHeadLength = 0.25f, float arrowHeadAngle = 20f)
	{
		Vector3 up = Quaternion.LookRotation(direction) * Quaternion.Euler(arrowHeadAngle,0,0) * Vector3.back;
		Vector3 down = Quaternion.LookRotation(direction) * Quaternion.Euler(-arrowHeadAngle,0,0) * Vector3.back;
		Vector3 right = Quaternion.LookRotation(direction) * Quaternion.Euler(0,arrowHeadAngle,0) * Vector3.back;
		Vector3 left = Quaternion.LookRotation(direction) * Quaternion.Euler(0,-arrowHeadAngle,0) * Vector3.back;
		if (gizmos) {
			Gizmos.color = color;
			Gizmos.DrawRay(pos + direction, up * arrowHeadLength);
			Gizmos.DrawRay(pos + direction, down * arrowHeadLength);
			Gizmos.DrawRay(pos + direction, right * arrowHeadLength);
			Gizmos.DrawRay(pos + direction, left * arrowHeadLength);
		} else {
			Debug.DrawRay(pos + direction, up * arrowHeadLength, color);
			Debug.DrawRay(pos + direction, down * arrowHeadLength, color);
			Debug.DrawRay(pos + direction, right * arrowHeadLength, color);
			Debug.DrawRay(pos + direction, left * arrowHeadLength, color);
		}
	}

	public static Vector3[] MakeQuad(Vector3 start, Vector3 end, float width)
	{
		width /= 2;
		//create the quad which is width wide, and goes from start to end
		Vector3[] quad = new Vector3[4];
		Vector3 cross = Vector3.Cross(start, end);
		Vector3 onNormal = Vector3.Cross(cross, end - start).normalized;
		
		quad[0] = start + onNormal * width;
		quad[1] = start + onNormal * -width;
		quad[2] = end + onNormal * width;
		quad[3] = end + onNormal * -width;
		
		return quad;
	}
	
	public static void AddLine(Mesh m, Vector3[] quad, bool replaceLast)
	{
		int vl = m.vertices.Length;
		Vector3[] vs = m.vertices;
		
		if (!replaceLast || vl == 0)
			vs = resizeVertices(vs, 4);
		else
			vl -= 4;
		
		vs[vl] = quad[0];
		vs[vl+1] = quad[1];
		vs[vl+2] = quad[2];
		vs[vl+3] = quad[3];
		
		int tl = m.triangles.Length;
		int[] ts = m.triangles;
		
		if (!replaceLast || tl == 0)
			ts = resizeTraingles(ts, 6);
		else
			tl -= 6;
		
		ts[tl] = vl;
		ts[tl + 1] = vl + 1;
		ts[tl + 2] = vl + 2;
		ts[tl + 3] = vl + 1;
		ts[tl + 4] = vl + 3;
		ts[tl + 5] = vl + 2;
		
		m.vertices = vs;
		m.triangles = ts;
		m.RecalculateBounds();
	}

	public static Vector3[] resizeVertices(Vector3[] ovs, int ns)
	{
		Vector3[] nvs = new Vector3[ovs.Length + ns];
		for (int i=0; i<ovs.Length; i++) nvs[i] = ovs[i];

		return nvs;
	}
	
	public static int[] resizeTraingles(int[] ovs, int ns)
	{
		int[] nvs = new int[ovs.Length + ns];
		for (int i=0; i<ovs.Length; i++) nvs[i] = ovs[i];

		return nvs;
	}
}
