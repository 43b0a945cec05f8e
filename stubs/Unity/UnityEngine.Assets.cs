// Stand-in for Unity: components and assets of UnityEngine
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;

namespace UnityEngine
{
public class AudioClip : Object {
	public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream) { return default(AudioClip); }
	public bool GetData(float[] data, int offsetSamples) { return default(bool); }
	public bool SetData(float[] data, int offsetSamples) { return default(bool); }
	public float length { get; set; }
	public int channels { get; set; }
	public int frequency { get; set; }
	public int samples { get; set; }
}

public class BoxCollider : Collider {
	public Vector3 center { get; set; }
	public Vector3 size { get; set; }
}

public class Camera : Behaviour {
	public static Camera current { get; set; }
	public Ray ScreenPointToRay(Vector3 position) { return default(Ray); }
	public float pixelHeight { get; set; }
}

public class Collider : Component {
	public Bounds bounds { get; set; }
	public bool enabled { get; set; }
	public bool isTrigger { get; set; }
}

public struct CombineInstance {
	public Matrix4x4 transform { get { return default(Matrix4x4); } set { } }
	public Mesh mesh { get { return default(Mesh); } set { } }
}

public enum DeviceType { None }

public enum FilterMode { None }

public class FixedJoint : Component {
}

public static class Gizmos {
	public static Color color { get; set; }
	public static void DrawRay(Vector3 from, Vector3 direction) { }
	public static void DrawWireCube(Vector3 center, Vector3 size) { }
	public static void DrawWireSphere(Vector3 center, float radius) { }
}

public static class Graphics {
	public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer, Camera camera, int submeshIndex, MaterialPropertyBlock properties) { }
}

public struct LOD {
	public LOD(float screenRelativeTransitionHeight, Renderer[] renderers) { }
}

public class LODGroup : Component {
	public void RecalculateBounds() { }
	public void SetLODS(LOD[] lods) { }
}

public class Light : Behaviour {
}

public class LineRenderer : Renderer {
	public bool useWorldSpace { get; set; }
	public void SetColors(Color start, Color end) { }
	public void SetPosition(int index, Vector3 position) { }
	public void SetVertexCount(int count) { }
	public void SetWidth(float start, float end) { }
}

public class Material : Object {
	public Color color { get; set; }
	public Material(Shader shader) { }
	public Material(string contents) { }
	public Texture GetTexture(string propertyName) { return default(Texture); }
}

public class MaterialPropertyBlock {
	public MaterialPropertyBlock() { }
	public void AddColor(string name, Color value) { }
}

public class Mesh : Object {
	public Bounds bounds { get; set; }
	public Color32[] colors32 { get; set; }
	public Mesh() { }
	public Vector2[] uv { get; set; }
	public Vector2[] uv1 { get; set; }
	public Vector2[] uv2 { get; set; }
	public Vector3[] normals { get; set; }
	public Vector3[] vertices { get; set; }
	public Vector4[] tangents { get; set; }
	public int vertexCount { get; set; }
	public int[] triangles { get; set; }
	public void Clear() { }
	public void CombineMeshes(CombineInstance[] combine) { }
	public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices) { }
	public void Optimize() { }
	public void RecalculateBounds() { }
	public void RecalculateNormals() { }
}

public class MeshCollider : Collider {
	public Mesh sharedMesh { get; set; }
}

public class MeshFilter : Component {
	public Mesh sharedMesh { get; set; }
}

public class MeshRenderer : Renderer {
}

public enum NPOTSupport { None }

public class PhysicMaterial : Object {
}

public static class Physics {
	public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { hitInfo = default; return default(bool); }
}

public struct Plane {
}

public class Projector : Behaviour {
	public float orthoGraphicSize { get; set; }
}

public struct RaycastHit {
	public Vector3 point { get { return default(Vector3); } set { } }
}

public class Renderer : Component {
	public Bounds bounds { get; set; }
	public Material material { get; set; }
	public Material sharedMaterial { get; set; }
	public bool castShadows { get; set; }
	public bool enabled { get; set; }
	public bool receiveShadows { get; set; }
}

public static class Resources {
	public static AsyncOperation UnloadUnusedAssets() { return default(AsyncOperation); }
	public static Object Load(string path) { return default(Object); }
	public static Object Load(string path, Type systemTypeInstance) { return default(Object); }
	public static Object LoadAssetAtPath(string assetPath, Type type) { return default(Object); }
	public static Object[] FindObjectsOfTypeAll(Type type) { return default(Object[]); }
	public static T[] FindObjectsOfTypeAll<T>() { return default(T[]); }
}

public class Rigidbody : Component {
	public RigidbodyInterpolation interpolation { get; set; }
	public bool SweepTest(Vector3 direction, out RaycastHit hitInfo, float maxDistance) { hitInfo = default; return default(bool); }
	public bool isKinematic { get; set; }
	public bool useGravity { get; set; }
	public float angularDrag { get; set; }
	public float drag { get; set; }
	public float mass { get; set; }
}

public enum RigidbodyInterpolation { Interpolate }

public class Shader : Object {
	public static Shader Find(string name) { return default(Shader); }
}

public static class SystemInfo {
	public static DeviceType deviceType { get; set; }
	public static NPOTSupport npotSupport { get; set; }
	public static bool supports3DTextures { get; set; }
	public static bool supportsComputeShaders { get; set; }
	public static bool supportsImageEffects { get; set; }
	public static bool supportsInstancing { get; set; }
	public static bool supportsRenderTextures { get; set; }
	public static bool supportsRenderToCubemap { get; set; }
	public static bool supportsShadows { get; set; }
	public static int graphicsDeviceID { get; set; }
	public static int graphicsDeviceVendorID { get; set; }
	public static int graphicsMemorySize { get; set; }
	public static int graphicsPixelFillrate { get; set; }
	public static int graphicsShaderLevel { get; set; }
	public static int maxTextureSize { get; set; }
	public static int processorCount { get; set; }
	public static int supportedRenderTargetCount { get; set; }
	public static int supportsSparseTextures { get; set; }
	public static int supportsStencil { get; set; }
	public static int systemMemorySize { get; set; }
	public static string deviceModel { get; set; }
	public static string deviceName { get; set; }
	public static string graphicsDeviceName { get; set; }
	public static string graphicsDeviceVendor { get; set; }
	public static string graphicsDeviceVersion { get; set; }
	public static string operatingSystem { get; set; }
	public static string processorType { get; set; }
}

public class TextAsset : Object {
	public byte[] bytes { get; set; }
}

public class Texture : Object {
	public FilterMode filterMode { get; set; }
	public TextureWrapMode wrapMode { get; set; }
	public int anisoLevel { get; set; }
	public int height { get; set; }
	public int width { get; set; }
}

public class Texture2D : Texture {
	public Color GetPixelBilinear(float u, float v) { return default(Color); }
	public Color[] GetPixels(int miplevel) { return default(Color[]); }
	public Texture2D(int width, int height) { }
	public Texture2D(int width, int height, TextureFormat format, bool mipmap) { }
	public TextureFormat format { get; set; }
	public bool LoadImage(byte[] data) { return default(bool); }
	public byte[] EncodeToPNG() { return default(byte[]); }
	public int mipmapCount { get; set; }
	public void Apply() { }
	public void SetPixel(int x, int y, Color color) { }
	public void SetPixels(Color[] colors, int miplevel) { }
}

public enum TextureFormat { ARGB32 }

public enum TextureWrapMode { None }
}
