// Stand-in for Unity: the engine loop (EngineHost: scene, play mode, frames, messages, coroutines, destroy queue), Instantiate's cloning, Application, Debug, Time
#pragma warning disable SYSLIB0050
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
internal static class EngineHost {
	internal static readonly List<GameObject> roots = new List<GameObject>();
	internal static readonly List<Object> destroyQueue = new List<Object>();
	internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
	internal static int frameCount;
	static int playFrames;
	static string dataPath;

	internal static string DataPath {
		get { return dataPath ?? (dataPath = FindDataPath()); }
		set { dataPath = value == null ? null : value.Replace('\\', '/').TrimEnd('/'); }
	}
	static string FindDataPath() {
		foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
			for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
				if (File.Exists(Path.Combine(d.FullName, "MissionEditor.sln"))) return Path.Combine(d.FullName, "Assets").Replace('\\', '/');
		return Path.Combine(Directory.GetCurrentDirectory(), "Assets").Replace('\\', '/');
	}

	// ---- scene ----
	internal static void NewScene() {
		foreach (GameObject go in SceneRoots()) DestroyNow(go);
		Object.all.RemoveAll(o => o.destroyed);
		var cam = new GameObject("Main Camera");
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(0, 1, -10);
		cam.AddComponent<Camera>();
		var light = new GameObject("Directional Light");
		light.transform.rotation = Quaternion.Euler(50, -30, 0);
		light.AddComponent<Light>();
	}
	internal static List<GameObject> SceneRoots() { return roots.Where(g => !g.destroyed && !g.isAsset).ToList(); }
	// every scene object, depth first in hierarchy order
	internal static List<GameObject> SceneObjects() {
		var list = new List<GameObject>();
		foreach (GameObject r in SceneRoots()) AddTree(r, list);
		return list;
	}
	static void AddTree(GameObject go, List<GameObject> list) { list.Add(go); foreach (Transform c in go.m_Transform.children) AddTree(c.gameObject, list); }
	internal static GameObject Find(string path) {
		if (string.IsNullOrEmpty(path)) return null;
		string[] parts = path.Trim('/').Split(new[] { '/' }, 2);
		foreach (GameObject r in SceneRoots()) {
			if (r.name != parts[0]) continue;
			if (parts.Length == 1) return r;
			Transform t = r.m_Transform.FindChild(parts[1]);
			if (t is not null) return t.gameObject;
		}
		return null;
	}
	internal static string PathOf(GameObject go) { return go.m_Transform.path; }
	internal static List<Object> AllObjects() { Object.all.RemoveAll(o => o.destroyed); return Object.all.ToList(); }
	internal static void MarkAsset(GameObject root) {
		SetAsset(root, true);
		if (root.m_Transform.m_Parent is null) roots.Remove(root);
	}
	internal static void SetAsset(GameObject go, bool asset) {
		go.isAsset = asset;
		foreach (Component c in go.components) c.isAsset = asset;
		foreach (Transform ch in go.m_Transform.children) SetAsset(ch.gameObject, asset);
	}

	// ---- play mode and frames ----
	internal static bool MayRun(Behaviour b) {
		return !b.isAsset && (Application.isPlaying || b.GetType().IsDefined(typeof(ExecuteInEditMode), false));
	}
	internal static void RefreshTree(GameObject go) {
		foreach (Component c in go.components.ToArray()) if (c is Behaviour b) b.Refresh();
		foreach (Transform ch in go.m_Transform.children.ToArray()) RefreshTree(ch.gameObject);
	}
	static List<Behaviour> Behaviours() { return SceneObjects().SelectMany(g => g.components.OfType<Behaviour>()).ToList(); }
	internal static void EnterPlayMode() {
		Application.isPlaying = true;
		playFrames = 0;
		Time.time = 0;
		foreach (Behaviour b in Behaviours()) b.Refresh();
	}
	internal static void ExitPlayMode() {
		Application.isPlaying = false;
		foreach (Behaviour b in Behaviours()) {
			b.Refresh();
			if (!MayRun(b)) { b.awoken = b.started = false; StopCoroutines(b); }
		}
	}
	internal static void Frame() {
		frameCount++;
		// live behaviours: all active enabled ones in play mode, the [ExecuteInEditMode] ones in edit mode
		List<Behaviour> list = Behaviours().Where(b => b.live).ToList();
		foreach (Behaviour b in list) if (b.live && !b.started) { b.started = true; CallMessage(b, "Start"); }
		// FixedUpdate runs exactly once per frame here, and Time.time moves on by a fixed 1/30 s
		// per frame. Unity runs FixedUpdate zero or more times per frame on its fixed timestep,
		// and it advances time by the real frame duration.
		if (Application.isPlaying) foreach (Behaviour b in list) if (b.live && b.started) CallMessage(b, "FixedUpdate");
		foreach (Behaviour b in list) if (b.live && b.started) CallMessage(b, "Update");
		foreach (Behaviour b in list) if (b.live && b.started) CallMessage(b, "LateUpdate");
		// Every waiting coroutine resumes here, after LateUpdate. In Unity, coroutines waiting on
		// yield null or WaitForSeconds resume between Update and LateUpdate.
		PumpCoroutines();
		while (destroyQueue.Count > 0) {
			Object[] q = destroyQueue.ToArray();
			destroyQueue.Clear();
			foreach (Object o in q) DestroyNow(o);
		}
		if (Application.isPlaying) Time.time = ++playFrames / 30f;
	}

	// ---- messages ----
	static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
	internal static bool CallMessage(object target, string name, params object[] args) {
		if (target == null) return false;
		if (args == null) args = new object[0];
		var key = (target.GetType(), name, args.Length);
		if (!methods.TryGetValue(key, out MethodInfo m)) methods[key] = m = FindMethod(key.Item1, name, args.Length);
		if (m == null) return false;
		try {
			object r = m.Invoke(target, args);
			if (r is IEnumerator e && target is MonoBehaviour mb) StartCoroutine(mb, e);
		} catch (TargetInvocationException e) { LogException(e.InnerException ?? e); }
		return true;
	}
	static MethodInfo FindMethod(Type t, string name, int argCount) {
		for (; t != null && t != typeof(object); t = t.BaseType)
			foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == argCount) return m;
		return null;
	}
	internal static void SendMessageToBehaviours(GameObject go, string name, params object[] args) {
		foreach (Component c in go.components.ToArray()) if (c is MonoBehaviour && !c.destroyed) CallMessage(c, name, args);
	}
	internal static void LogException(Exception e) { Console.Out.WriteLine("[Error] " + e.GetType().Name + ": " + e.Message + Environment.NewLine + e.StackTrace); }

	static readonly Dictionary<string, Type> typesByName = new Dictionary<string, Type>();
	internal static Type FindComponentType(string className) {
		if (typesByName.TryGetValue(className, out Type found)) return found;
		Type plain = null;
		foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies()) {
			Type[] types;
			try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
			foreach (Type t in types) {
				if (!typeof(Component).IsAssignableFrom(t)) continue;
				if (t.FullName == className) { found = t; break; }
				if (plain == null && t.Name == className) plain = t;
			}
			if (found != null) break;
		}
		found = found ?? plain;
		if (found != null) typesByName[className] = found;
		return found;
	}

	// ---- destroying ----
	internal static void DestroyNow(Object o) {
		if (o is null || o.destroyed || o.dying) return;
		switch (o) {
			case GameObject go:
				DestroyTree(go);
				if (go.m_Transform.m_Parent is null) roots.Remove(go); else go.m_Transform.m_Parent.children.Remove(go.m_Transform);
				break;
			case Transform t:
				Debug.LogError("Can't destroy Transform component of '" + t.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
				break;
			case Component c:
				DestroyComponent(c);
				if (c.gameObject is not null) c.gameObject.components.Remove(c);
				break;
			case ScriptableObject so:
				so.dying = true;
				CallMessage(so, "OnDisable");
				CallMessage(so, "OnDestroy");
				so.destroyed = true;
				break;
			default:
				o.destroyed = true;
				break;
		}
	}
	static void DestroyTree(GameObject go) {
		go.dying = true;
		foreach (Component c in go.components.ToArray()) if (!(c is Transform)) DestroyComponent(c);
		foreach (Transform ch in go.m_Transform.children.ToArray()) DestroyTree(ch.gameObject);
		go.m_Transform.destroyed = true;
		go.destroyed = true;
	}
	static void DestroyComponent(Component c) {
		if (c.destroyed || c.dying) return;
		c.dying = true;
		if (c is Behaviour b) {
			if (b.live) { b.live = false; CallMessage(b, "OnDisable"); }
			StopCoroutines(b);
			if (b.awoken) CallMessage(b, "OnDestroy");
		}
		c.destroyed = true;
	}

	// ---- coroutines ----
	internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine) {
		if (routine == null) return null;
		var co = new Coroutine { owner = owner };
		co.stack.Push(routine);
		coroutines.Add(co);
		Step(co);
		return co;
	}
	internal static void StopCoroutines(Behaviour owner) { foreach (Coroutine c in coroutines) if (ReferenceEquals(c.owner, owner)) c.done = true; }
	static float Now() { return Application.isPlaying ? Time.time : Time.realtimeSinceStartup; }
	static void PumpCoroutines() {
		foreach (Coroutine co in coroutines.ToArray()) {
			if (co.done) continue;
			if (Object.IsNull(co.owner)) { co.done = true; continue; }
			bool ready;
			switch (co.wait) {
				case WaitForSeconds _: ready = Now() >= co.waitUntil - 1e-5f; break;
				case WaitForEndOfFrame _: ready = true; break;
				case Coroutine c: ready = c.done; break;
				default: ready = frameCount > co.waitFrame; break;
			}
			if (ready) Step(co);
		}
		coroutines.RemoveAll(c => c.done);
	}
	static void Step(Coroutine co) {
		while (!co.done) {
			if (co.stack.Count == 0) { co.done = true; return; }
			IEnumerator top = co.stack.Peek();
			bool more;
			try { more = top.MoveNext(); } catch (Exception e) { LogException(e); co.done = true; return; }
			if (!more) { co.stack.Pop(); continue; }
			object y = top.Current;
			if (y is IEnumerator inner) { co.stack.Push(inner); continue; }
			co.wait = y;
			co.waitFrame = frameCount;
			if (y is WaitForSeconds ws) co.waitUntil = Now() + ws.seconds;
			return;
		}
	}
}

// Instantiate: deep clone of a GameObject tree (components field by field, references inside the tree remapped)
internal static class Cloner {
	internal static Object Instantiate(Object original, bool setPose, Vector3 pos, Quaternion rot) {
		if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
		GameObject src = original as GameObject ?? (original as Component)?.gameObject;
		if (src is null) return CloneOther(original);
		var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
		GameObject root = CloneTree(src, null, map);
		root.name = src.name + "(Clone)";
		root.m_Transform.m_LocalPosition = setPose ? pos : src.m_Transform.position;
		root.m_Transform.m_LocalRotation = setPose ? rot : src.m_Transform.rotation;
		foreach (KeyValuePair<Object, Object> p in map)
			if (p.Key is ISerializationCallbackReceiver r) Guard(r.OnBeforeSerialize);
		foreach (KeyValuePair<Object, Object> p in map)
			if (p.Key is Component && !(p.Key is Transform)) CopyFields(p.Key, p.Value, map);
		foreach (KeyValuePair<Object, Object> p in map)
			if (p.Value is ISerializationCallbackReceiver r) Guard(r.OnAfterDeserialize);
		EngineHost.RefreshTree(root);
		return original is GameObject ? root : map[original];
	}
	static void Guard(Action a) { try { a(); } catch (Exception e) { EngineHost.LogException(e); } }
	static GameObject CloneTree(GameObject src, GameObject parent, Dictionary<Object, Object> map) {
		var go = new GameObject(src.name) { layer = src.layer, tag = src.tag, isStatic = src.isStatic, hideFlags = src.hideFlags };
		go.m_Active = src.m_Active;
		Transform t = go.m_Transform, st = src.m_Transform;
		t.hideFlags = st.hideFlags;
		t.m_LocalPosition = st.m_LocalPosition;
		t.m_LocalRotation = st.m_LocalRotation;
		t.m_LocalScale = st.m_LocalScale;
		if (parent is not null) t.SetParentRaw(parent.m_Transform);
		map[src] = go;
		map[st] = t;
		foreach (Component sc in src.components) {
			if (sc is Transform) continue;
			var c = (Component)Activator.CreateInstance(sc.GetType(), true);
			c.hideFlags = sc.hideFlags;
			go.Attach(c);
			map[sc] = c;
		}
		foreach (Transform ch in st.children) CloneTree(ch.gameObject, go, map);
		return go;
	}
	static readonly Type[] stops = { typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject), typeof(Object), typeof(object) };
	// stand-in types: every field; project types: the fields Unity serializes (public or [SerializeField], of a serializable type)
	static void CopyFields(object src, object dst, Dictionary<Object, Object> map) {
		if (src is Behaviour sb) ((Behaviour)dst).m_Enabled = sb.m_Enabled;
		CopyFields(src, dst, src.GetType(), map, 0);
	}
	static void CopyFields(object src, object dst, Type type, Dictionary<Object, Object> map, int depth) {
		for (Type t = type; t != null && !stops.Contains(t); t = t.BaseType) {
			bool engine = t.Assembly == typeof(Object).Assembly;
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (engine || Serialized(f)) f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
		}
	}
	static bool Serialized(FieldInfo f) {
		return (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsNotSerialized && !f.IsInitOnly && SerializableType(f.FieldType);
	}
	static bool SerializableType(Type t) {
		if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
		if (t.IsArray) return t.GetArrayRank() == 1 && Element(t.GetElementType());
		if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Element(t.GetGenericArguments()[0]);
		if (t.Assembly == typeof(Object).Assembly) return !t.IsInterface;
		return !t.IsAbstract && !t.IsInterface && !t.IsGenericType && !typeof(Delegate).IsAssignableFrom(t)
			&& (t.Attributes & TypeAttributes.Serializable) != 0 && t.Assembly != typeof(object).Assembly && !(t.Namespace ?? "").StartsWith("System");
	}
	static bool Element(Type e) { return !e.IsArray && !(e.IsGenericType && e.GetGenericTypeDefinition() == typeof(List<>)) && SerializableType(e); }
	static object CopyValue(object v, Dictionary<Object, Object> map, int depth) {
		if (v == null) return null;
		if (v is Object o) return map != null && map.TryGetValue(o, out Object m) ? m : o;
		Type t = v.GetType();
		if (t.IsValueType || v is string) return v;
		if (v is Array a) {
			Array r = Array.CreateInstance(t.GetElementType(), a.Length);
			for (int i = 0; i < a.Length; i++) r.SetValue(CopyValue(a.GetValue(i), map, depth), i);
			return r;
		}
		if (t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(List<>) || t.GetGenericTypeDefinition() == typeof(Dictionary<,>))) {
			if (v is IList l) { var r = (IList)Activator.CreateInstance(t); foreach (object e in l) r.Add(CopyValue(e, map, depth)); return r; }
			var d = (IDictionary)Activator.CreateInstance(t);
			foreach (DictionaryEntry e in (IDictionary)v) d[e.Key] = CopyValue(e.Value, map, depth);
			return d;
		}
		if (t.Assembly == typeof(Object).Assembly || !SerializableType(t)) return v;
		if (depth >= 7) return null;
		object copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
			? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
		CopyFields(v, copy, t, map, depth + 1);
		return copy;
	}
	// meshes, materials, textures, ScriptableObjects: a copy whose arrays and lists are its own
	static Object CloneOther(Object original) {
		Object copy = original.CloneRaw();
		for (Type t = copy.GetType(); t != null && !stops.Contains(t); t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
				object v = f.GetValue(copy);
				if (v is Array || v is IList || v is IDictionary) f.SetValue(copy, CopyValue(v, null, 0));
			}
		copy.name = original.name + "(Clone)";
		if (copy is ScriptableObject) { EngineHost.CallMessage(copy, "Awake"); EngineHost.CallMessage(copy, "OnEnable"); }
		return copy;
	}
}

public static class Application {
	/// <summary>
	/// This can be set and starts as WindowsEditor. In Unity it is read-only and reports the
	/// platform the code actually runs on.
	/// </summary>
	public static RuntimePlatform platform { get; set; } = RuntimePlatform.WindowsEditor;
	/// <summary>
	/// This can be set and starts as true. In Unity it is read-only.
	/// </summary>
	public static bool isEditor { get; set; } = true;
	/// <summary>
	/// This has a setter, which EngineHost uses to switch play mode. Unity's is read-only.
	/// </summary>
	public static bool isPlaying { get; set; }
	public static string dataPath { get { return EngineHost.DataPath; } set { EngineHost.DataPath = value; } }
	public static string streamingAssetsPath { get { return EngineHost.DataPath + "/StreamingAssets"; } }
	/// <summary>
	/// Always returns false here, whatever license is in use.
	/// </summary>
	public static bool HasProLicense() { return false; }
	/// <summary>
	/// Only prints the URL to standard output. Unity opens it in the system browser.
	/// </summary>
	public static void OpenURL(string url) { Console.Out.WriteLine("OpenURL " + url); }
}

public static class Debug {
	/// <summary>
	/// Writes to standard output with a level prefix. Unity sends messages to its Console window
	/// and log file instead.
	/// </summary>
	public static void Log(object message) { Console.Out.WriteLine("[Log] " + (message ?? "Null")); }
	public static void LogWarning(object message) { Console.Out.WriteLine("[Warning] " + (message ?? "Null")); }
	public static void LogError(object message) { Console.Out.WriteLine("[Error] " + (message ?? "Null")); }
	/// <summary>
	/// Draws nothing in this stub, and neither do the DrawRay overloads. Unity draws these lines in
	/// the Scene view.
	/// </summary>
	public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
	public static void DrawRay(Vector3 start, Vector3 dir) { }
	public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
}

public static class Time {
	static readonly Stopwatch clock = Stopwatch.StartNew();
	/// <summary>
	/// Counts from when this class's stopwatch starts, not from application start as in Unity.
	/// </summary>
	public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }
	/// <summary>
	/// This is settable and only changes when EngineHost sets it in play mode. Unity's is read-only
	/// and follows real frame times.
	/// </summary>
	public static float time { get; set; }
}

/// <summary>
/// Only two platforms are defined here. Unity's enum has many more.
/// </summary>
public enum RuntimePlatform { OSXEditor, WindowsEditor }

/// <summary>
/// Only German is defined here. Unity's enum lists many languages.
/// </summary>
public enum SystemLanguage { German }

/// <summary>
/// This is empty here: it has no keys and no Evaluate.
/// </summary>
public class AnimationCurve { }

/// <summary>
/// This is empty here: it has no progress, isDone or completed event.
/// </summary>
public class AsyncOperation { }
}
