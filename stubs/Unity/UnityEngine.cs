// Stand-in for Unity: generated skeleton of UnityEngine
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;

namespace UnityEngine
{
public class AnimationCurve {
}

public static class Application {
	public static RuntimePlatform platform { get; set; }
	public static bool HasProLicense() { return default(bool); }
	public static bool isEditor { get; set; }
	public static bool isPlaying { get; set; }
	public static string dataPath { get; set; }
	public static string streamingAssetsPath { get; set; }
	public static void OpenURL(string url) { }
}

public class AsyncOperation {
}

public class Behaviour : Component {
	public bool enabled { get; set; }
}

public struct Bounds {
	public Bounds(Vector3 center, Vector3 size) { }
	public Vector3 center { get { return default(Vector3); } set { } }
	public Vector3 extents { get { return default(Vector3); } set { } }
	public Vector3 size { get { return default(Vector3); } set { } }
	public void Encapsulate(Bounds bounds) { }
}

public struct Color {
	public static Color black { get; set; }
	public static Color blue { get; set; }
	public static Color cyan { get; set; }
	public static Color gray { get; set; }
	public static Color green { get; set; }
	public static Color grey { get; set; }
	public static Color magenta { get; set; }
	public static Color red { get; set; }
	public static Color white { get; set; }
	public static Color yellow { get; set; }
	public Color(float r, float g, float b) { }
	public Color(float r, float g, float b, float a) { }
	public static implicit operator Color(Color32 c) { return default(Color); }
	public static bool operator !=(Color lhs, Color rhs) { return default(bool); }
	public static bool operator ==(Color lhs, Color rhs) { return default(bool); }
	public float a;
	public float b;
	public float g;
	public float r;
}

public struct Color32 {
	public Color32(byte r, byte g, byte b, byte a) { }
	public static implicit operator Color32(Color c) { return default(Color32); }
	public byte a;
	public byte b;
	public byte g;
	public byte r;
}

public class Component : Object {
	public GameObject gameObject { get; set; }
	public Renderer renderer { get; set; }
	public T GetComponent<T>() { return default(T); }
	public T[] GetComponentsInChildren<T>() { return default(T[]); }
	public T[] GetComponentsInChildren<T>(bool includeInactive) { return default(T[]); }
	public Transform transform { get; set; }
}

public class Coroutine {
}

public static class Debug {
	public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
	public static void DrawRay(Vector3 start, Vector3 dir) { }
	public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
	public static void Log(object message) { }
	public static void LogError(object message) { }
	public static void LogWarning(object message) { }
}

public class ExecuteInEditMode : Attribute {
}

public class GameObject : Object {
	public Collider collider { get; set; }
	public Component AddComponent(Type componentType) { return default(Component); }
	public Component AddComponent(string className) { return default(Component); }
	public GameObject gameObject { get; set; }
	public GameObject(string name) { }
	public Renderer renderer { get; set; }
	public Rigidbody rigidbody { get; set; }
	public T AddComponent<T>() { return default(T); }
	public T GetComponent<T>() { return default(T); }
	public T GetComponentInChildren<T>() { return default(T); }
	public T[] GetComponentsInChildren<T>() { return default(T[]); }
	public T[] GetComponentsInChildren<T>(bool includeInactive) { return default(T[]); }
	public Transform transform { get; set; }
	public bool activeInHierarchy { get; set; }
	public bool activeSelf { get; set; }
	public bool isStatic { get; set; }
	public int layer { get; set; }
	public string tag { get; set; }
	public void SetActive(bool value) { }
}

public enum HideFlags { HideInHierarchy, HideInInspector, NotEditable }

public class HideInInspector : Attribute {
}

public interface ISerializationCallbackReceiver {
	void OnAfterDeserialize();
	void OnBeforeSerialize();
}

public struct LayerMask {
	public static implicit operator int(LayerMask mask) { return default(int); }
	public static int NameToLayer(string layerName) { return default(int); }
	public int value { get { return default(int); } set { } }
}

public static class Mathf {
	public static bool Approximately(float a, float b) { return default(bool); }
	public static float Abs(float f) { return default(float); }
	public static float Clamp(float value, float min, float max) { return default(float); }
	public static float Clamp01(float value) { return default(float); }
	public static float Floor(float f) { return default(float); }
	public static float Infinity { get; set; }
	public static float InverseLerp(float a, float b, float value) { return default(float); }
	public static float Lerp(float a, float b, float t) { return default(float); }
	public static float Max(float a, float b) { return default(float); }
	public static float Min(params float[] values) { return default(float); }
	public static float Round(float f) { return default(float); }
	public static int CeilToInt(float f) { return default(int); }
	public static int Max(int a, int b) { return default(int); }
	public static int RoundToInt(float f) { return default(int); }
}

public struct Matrix4x4 {
	public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s) { return default(Matrix4x4); }
}

public class MonoBehaviour : Behaviour {
	public Coroutine StartCoroutine(IEnumerator routine) { return default(Coroutine); }
}

public class Object {
	public HideFlags hideFlags { get; set; }
	public static Object FindObjectOfType(Type type) { return default(Object); }
	public static Object Instantiate(Object original) { return default(Object); }
	public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return default(Object); }
	public static implicit operator bool(Object exists) { return default(bool); }
	public static T FindObjectOfType<T>() { return default(T); }
	public static T[] FindObjectsOfType<T>() { return default(T[]); }
	public static bool operator !=(Object x, Object y) { return default(bool); }
	public static bool operator ==(Object x, Object y) { return default(bool); }
	public string name { get; set; }
	public static void Destroy(Object obj) { }
	public static void DestroyImmediate(Object obj) { }
}

public struct Quaternion {
	public static Quaternion Euler(Vector3 euler) { return default(Quaternion); }
	public static Quaternion Euler(float x, float y, float z) { return default(Quaternion); }
	public static Quaternion LookRotation(Vector3 forward) { return default(Quaternion); }
	public static Quaternion identity { get; set; }
	public static Quaternion operator *(Quaternion lhs, Quaternion rhs) { return default(Quaternion); }
	public Quaternion(float x, float y, float z, float w) { }
	public Vector3 eulerAngles { get { return default(Vector3); } set { } }
	public static Vector3 operator *(Quaternion rotation, Vector3 point) { return default(Vector3); }
	public static bool operator !=(Quaternion lhs, Quaternion rhs) { return default(bool); }
	public static bool operator ==(Quaternion lhs, Quaternion rhs) { return default(bool); }
	public float w;
	public float x;
	public float y;
	public float z;
}

public static class Random {
	public static int Range(int min, int max) { return default(int); }
}

public struct Ray {
}

public struct Rect {
	public Rect(Rect source) { }
	public Rect(float x, float y, float width, float height) { }
	public bool Contains(Vector2 point) { return default(bool); }
	public float height { get { return default(float); } set { } }
	public float width { get { return default(float); } set { } }
	public float x;
	public float xMax { get { return default(float); } set { } }
	public float xMin { get { return default(float); } set { } }
	public float y;
	public float yMax { get { return default(float); } set { } }
	public float yMin { get { return default(float); } set { } }
}

public class RequireComponent : Attribute {
	public RequireComponent(Type requiredComponent) { }
}

public enum RuntimePlatform { OSXEditor, WindowsEditor }

public class ScriptableObject : Object {
	public static ScriptableObject CreateInstance(Type type) { return default(ScriptableObject); }
	public static T CreateInstance<T>() { return default(T); }
}

public class SelectionBaseAttribute : Attribute {
}

public class SerializeField : Attribute {
}

public enum SystemLanguage { German }

public static class Time {
	public static float realtimeSinceStartup { get; set; }
	public static float time { get; set; }
}

public class Transform : Component {
	public IEnumerator GetEnumerator() { return default(IEnumerator); }
	public Matrix4x4 localToWorldMatrix { get; set; }
	public Quaternion localRotation { get; set; }
	public Quaternion rotation { get; set; }
	public Transform FindChild(string name) { return default(Transform); }
	public Transform GetChild(int index) { return default(Transform); }
	public Transform parent { get; set; }
	public Vector3 InverseTransformDirection(Vector3 direction) { return default(Vector3); }
	public Vector3 InverseTransformPoint(Vector3 position) { return default(Vector3); }
	public Vector3 TransformPoint(Vector3 position) { return default(Vector3); }
	public Vector3 TransformPoint(float x, float y, float z) { return default(Vector3); }
	public Vector3 eulerAngles { get; set; }
	public Vector3 localEulerAngles { get; set; }
	public Vector3 localPosition { get; set; }
	public Vector3 localScale { get; set; }
	public Vector3 lossyScale { get; set; }
	public Vector3 position { get; set; }
	public Vector3 up { get; set; }
	public int childCount { get; set; }
}

public struct Vector2 {
	public static Vector2 operator +(Vector2 a, Vector2 b) { return default(Vector2); }
	public static Vector2 operator -(Vector2 a, Vector2 b) { return default(Vector2); }
	public static Vector2 zero { get; set; }
	public Vector2(float x, float y) { }
	public static implicit operator Vector3(Vector2 v) { return default(Vector3); }
	public static bool operator !=(Vector2 a, Vector2 b) { return default(bool); }
	public static bool operator ==(Vector2 a, Vector2 b) { return default(bool); }
	public static float Distance(Vector2 a, Vector2 b) { return default(float); }
	public float x;
	public float y;
}

public struct Vector3 {
	public static Vector3 Cross(Vector3 lhs, Vector3 rhs) { return default(Vector3); }
	public static Vector3 back { get; set; }
	public static Vector3 forward { get; set; }
	public Vector3 normalized { get { return default(Vector3); } set { } }
	public static Vector3 one { get; set; }
	public static Vector3 operator *(Vector3 a, float d) { return default(Vector3); }
	public static Vector3 operator *(float d, Vector3 a) { return default(Vector3); }
	public static Vector3 operator +(Vector3 a, Vector3 b) { return default(Vector3); }
	public static Vector3 operator -(Vector3 a) { return default(Vector3); }
	public static Vector3 operator -(Vector3 a, Vector3 b) { return default(Vector3); }
	public static Vector3 operator /(Vector3 a, float d) { return default(Vector3); }
	public static Vector3 up { get; set; }
	public static Vector3 zero { get; set; }
	public Vector3(float x, float y, float z) { }
	public static bool operator !=(Vector3 lhs, Vector3 rhs) { return default(bool); }
	public static bool operator ==(Vector3 lhs, Vector3 rhs) { return default(bool); }
	public static float Angle(Vector3 from, Vector3 to) { return default(float); }
	public static float Distance(Vector3 a, Vector3 b) { return default(float); }
	public float magnitude { get { return default(float); } set { } }
	public float sqrMagnitude { get { return default(float); } set { } }
	public float x;
	public float y;
	public float z;
}

public struct Vector4 {
	public static Vector4 zero { get; set; }
	public Vector4(float x, float y, float z, float w) { }
	public float w;
	public float x;
	public float y;
	public float z;
}

public class WaitForEndOfFrame : YieldInstruction {
	public WaitForEndOfFrame() { }
}

public class WaitForSeconds : YieldInstruction {
	public WaitForSeconds(float seconds) { }
}

public class YieldInstruction { }
}
