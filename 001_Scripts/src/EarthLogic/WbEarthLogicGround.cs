using UnityEngine;

/// <summary>
/// One ground mesh of a WbEarthLogicParent: holds the working copies of the mesh's vertices, colours and normals
/// that the earth vertices change, and writes them back to the mesh and its collider.
/// </summary>
public class WbEarthLogicGround : MonoBehaviour {

	public WbEarthLogicParent parent;
	public int indexOnParent;
	public Mesh mesh;
	[HideInInspector]
	public Vector4[] tangents;
	[HideInInspector]
	public Vector3[] newVertices;
	public bool updateNormalsOnLateUpdate = false;

	[HideInInspector]
	[SerializeField]
	private Color32[] colors;
	[HideInInspector]
	[SerializeField]
	private Vector3[] normals;
	private int meshUpdatesSinceColliderUpdate = 0;

	public void LateUpdate() {
		if (updateNormalsOnLateUpdate) {
			updateNormalsOnLateUpdate = false;
			updateNormals();
		}
	}

	/// <summary>
	/// The collider rebuild is counted rather than done on every call. It runs when forced, or once
	/// the number of mesh updates since the last rebuild reaches the interval.
	/// </summary>
	public void updateMesh(Vector3[] vertices, bool updateColors, bool updateColliderNow, int updateColliderIntervall = -1, bool skipColliderUpdate = false) {
		mesh.vertices = vertices;
		if (updateColors) {
			mesh.colors32 = Colors;
		}
		mesh.RecalculateBounds();

		meshUpdatesSinceColliderUpdate++;
		// A negative interval falls back to the parent's colliderUpdate. An interval of 0 rebuilds
		// the collider on every update.
		int intervall = updateColliderIntervall >= 0 ? updateColliderIntervall : parent.colliderUpdate;
		MeshCollider meshCollider = GetComponent<MeshCollider>();
		if (meshCollider != null && !skipColliderUpdate && (updateColliderNow || meshUpdatesSinceColliderUpdate >= intervall)) {
			// Clearing sharedMesh before assigning the same mesh again makes the collider rebuild
			// from the changed vertices.
			meshCollider.sharedMesh = null;
			meshCollider.sharedMesh = mesh;
			meshUpdatesSinceColliderUpdate = 0;
		}
	}

	/// <summary>
	/// Only writes the working arrays. The mesh sees them when the parent updates this ground: at
	/// once if updateColliderIntervall &gt;= 0, otherwise queued for the parent's next LateUpdate.
	/// </summary>
	public void setVertex(int index, Vector3 localPosition, Color32 color, int updateColliderIntervall, bool updateGround, bool skipUpdateCollider) {
		newVertices[index] = localPosition;
		Colors[index] = color;
		if (updateGround) {
			parent.addChangedGround(this, updateColliderIntervall, skipUpdateCollider);
		}
	}

	public Vector3 toLocalPoint(Vector3 worldPoint) {
		return transform.InverseTransformPoint(worldPoint);
	}

	public Vector3 toWorldPoint(Vector3 localPoint) {
		return transform.TransformPoint(localPoint);
	}

	public Vector3 getNormal(int index) {
		return Normals[index];
	}

	public void updateColors() {
		mesh.colors32 = Colors;
	}

	public void updateNormals() {
		// Keeps the cached normals in step with the recalculated mesh, so getNormal returns
		// current values.
		mesh.RecalculateNormals();
		normals = mesh.normals;
	}

	public Mesh Mesh {
		get {
			return mesh;
		}
	}

	public Renderer Renderer {
		get {
			return renderer;
		}
	}

	/// <summary>
	/// The cache is reloaded from the mesh only when missing or of the wrong length. Otherwise
	/// edits in it persist until updateColors or updateMesh writes them to the mesh.
	/// </summary>
	public Color32[] Colors {
		get {
			if (colors == null || colors.Length != mesh.vertexCount) {
				colors = mesh.colors32;
			}
			return colors;
		}
	}

	public Vector3[] Normals {
		get {
			if (normals == null || normals.Length != mesh.vertexCount) {
				normals = mesh.normals;
			}
			return normals;
		}
	}
}
