// Stand-in for Unity: UnityEngine.Object, GameObject, Component, Transform, Behaviour, MonoBehaviour, ScriptableObject and coroutine yields
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
[Flags]
public enum HideFlags { HideInHierarchy = 1, HideInInspector = 2, NotEditable = 8 }

public class Object {
	static int lastId;
	internal static readonly List<Object> all = new List<Object>();
	internal int instanceId;
	internal bool destroyed, dying, isAsset;
	string m_Name = "";

	public Object() { Register(); }
	void Register() { instanceId = ++lastId; all.Add(this); }
	internal Object CloneRaw() {
		var o = (Object)MemberwiseClone();
		o.destroyed = o.dying = o.isAsset = false;
		o.Register();
		return o;
	}

	public string name {
		get { var c = this as Component; return c is not null && c.gameObject is not null ? c.gameObject.name : m_Name; }
		set { var c = this as Component; if (c is not null && c.gameObject is not null) c.gameObject.name = value; else m_Name = value; }
	}
	public HideFlags hideFlags { get; set; }

	internal static bool IsNull(Object o) { return o is null || o.destroyed; }
	public static implicit operator bool(Object exists) { return !IsNull(exists); }
	public static bool operator ==(Object x, Object y) {
		if (x is null) return y is null || y.destroyed;
		if (y is null) return x.destroyed;
		return ReferenceEquals(x, y);
	}
	public static bool operator !=(Object x, Object y) { return !(x == y); }
	public override string ToString() { return IsNull(this) ? "null" : name + " (" + GetType().FullName + ")"; }

	public static Object Instantiate(Object original) { return Cloner.Instantiate(original, false, default, default); }
	public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Instantiate(original, true, position, rotation); }
	public static void Destroy(Object obj) { if (!IsNull(obj) && !EngineHost.destroyQueue.Contains(obj)) EngineHost.destroyQueue.Add(obj); }
	public static void DestroyImmediate(Object obj) { EngineHost.DestroyNow(obj); }

	public static Object FindObjectOfType(Type type) { return FindAll(type).FirstOrDefault(); }
	public static T FindObjectOfType<T>() { return (T)(object)FindObjectOfType(typeof(T)); }
	public static T[] FindObjectsOfType<T>() { return FindAll(typeof(T)).Cast<T>().ToArray(); }
	// active scene objects and their components, then loaded non-asset objects of other kinds (ScriptableObjects, ...)
	internal static List<Object> FindAll(Type type) {
		var res = new List<Object>();
		foreach (GameObject go in EngineHost.SceneObjects()) {
			if (!go.activeInHierarchy) continue;
			if (type.IsInstanceOfType(go)) res.Add(go);
			foreach (Component c in go.components) if (type.IsInstanceOfType(c)) res.Add(c);
		}
		foreach (Object o in all.ToArray())
			if (!o.destroyed && !o.isAsset && !(o is GameObject) && !(o is Component) && type.IsInstanceOfType(o)) res.Add(o);
		return res;
	}
}

public class GameObject : Object {
	internal readonly List<Component> components = new List<Component>();
	internal Transform m_Transform;
	internal bool m_Active = true;

	public GameObject(string name) {
		this.name = name;
		m_Transform = new Transform();
		Attach(m_Transform);
		EngineHost.roots.Add(this);
	}
	internal void Attach(Component c) { c.gameObject = this; c.isAsset = isAsset; components.Add(c); }

	public GameObject gameObject { get { return this; } }
	public Transform transform { get { return m_Transform; } }
	/// <summary>
	/// Any int is stored here; Unity only accepts layers 0 to 31 and logs an error for others.
	/// </summary>
	public int layer { get; set; }
	/// <summary>
	/// Any string is accepted here; Unity throws when the tag is not defined in the project's tag
	/// list.
	/// </summary>
	public string tag { get; set; } = "Untagged";
	public bool isStatic { get; set; }
	public bool activeSelf { get { return m_Active; } set { SetActive(value); } }
	public bool activeInHierarchy {
		get { for (Transform t = m_Transform; t is not null; t = t.m_Parent) if (!t.gameObject.m_Active) return false; return true; }
		// Assigning does nothing in this stub; in Unity this property is read-only.
		set { }
	}
	public void SetActive(bool value) {
		if (m_Active == value) return;
		m_Active = value;
		EngineHost.RefreshTree(this);
	}

	public Renderer renderer { get { return GetComponent<Renderer>(); } }
	public Collider collider { get { return GetComponent<Collider>(); } }
	public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

	public T GetComponent<T>() { foreach (Component c in components) if (c is T t) return t; return default(T); }
	internal Component GetComponent(Type type) { foreach (Component c in components) if (type.IsInstanceOfType(c)) return c; return null; }
	public T GetComponentInChildren<T>() { var l = new List<T>(); Collect(l, false, true); return l.Count > 0 ? l[0] : default(T); }
	public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
	public T[] GetComponentsInChildren<T>(bool includeInactive) { var l = new List<T>(); Collect(l, includeInactive, false); return l.ToArray(); }
	void Collect<T>(List<T> list, bool includeInactive, bool firstOnly) {
		if (!includeInactive && !activeInHierarchy) return;
		foreach (Component c in components) if (c is T t) { list.Add(t); if (firstOnly) return; }
		foreach (Transform ch in m_Transform.children) { ch.gameObject.Collect(list, includeInactive, firstOnly); if (firstOnly && list.Count > 0) return; }
	}

	public T AddComponent<T>() { return (T)(object)AddComponent(typeof(T)); }
	public Component AddComponent(string className) {
		Type t = EngineHost.FindComponentType(className);
		if (t == null) { Debug.LogError("AddComponent asking for invalid component name '" + className + "'"); return null; }
		return AddComponent(t);
	}
	public Component AddComponent(Type componentType) {
		if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract) {
			Debug.LogError("AddComponent asking for invalid component type " + componentType);
			return null;
		}
		if (componentType == typeof(Transform)) return m_Transform;
		foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			if (rc.type != null && !rc.type.IsAbstract && GetComponent(rc.type) == null) AddComponent(rc.type);
		var c = (Component)Activator.CreateInstance(componentType, true);
		Attach(c);
		if (c is Behaviour b) b.Refresh();
		return c;
	}
}

public class Component : Object {
	public GameObject gameObject { get; set; }
	public Transform transform { get { return gameObject?.m_Transform; } }
	public Renderer renderer { get { return gameObject?.renderer; } }
	public T GetComponent<T>() { return gameObject is null ? default(T) : gameObject.GetComponent<T>(); }
	public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(false); }
	public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
}

public class Behaviour : Component {
	internal bool m_Enabled = true, awoken, live, started;
	public bool enabled { get { return m_Enabled; } set { if (m_Enabled == value) return; m_Enabled = value; Refresh(); } }
	// brings Awake / OnEnable / OnDisable in line with the object's state (active, enabled, edit or play mode)
	internal void Refresh() {
		GameObject go = gameObject;
		if (destroyed || dying || go is null) return;
		if (!go.activeInHierarchy) EngineHost.StopCoroutines(this);
		if (!awoken && go.activeInHierarchy && EngineHost.MayRun(this)) { awoken = true; EngineHost.CallMessage(this, "Awake"); }
		bool should = awoken && m_Enabled && !destroyed && !dying && go.activeInHierarchy && EngineHost.MayRun(this);
		if (should && !live) { live = true; EngineHost.CallMessage(this, "OnEnable"); }
		else if (!should && live) { live = false; EngineHost.CallMessage(this, "OnDisable"); }
	}
}

public class MonoBehaviour : Behaviour {
	public Coroutine StartCoroutine(IEnumerator routine) { return EngineHost.StartCoroutine(this, routine); }
}

public class ScriptableObject : Object {
	public static ScriptableObject CreateInstance(Type type) { return Create(type, null); }
	public static T CreateInstance<T>() { return (T)(object)CreateInstance(typeof(T)); }
	// init runs before Awake / OnEnable
	internal static ScriptableObject Create(Type t, Action<ScriptableObject> init) {
		var so = (ScriptableObject)Activator.CreateInstance(t, true);
		if (init != null) init(so);
		EngineHost.CallMessage(so, "Awake");
		EngineHost.CallMessage(so, "OnEnable");
		return so;
	}
}

public class Transform : Component {
	internal Vector3 m_LocalPosition;
	internal Quaternion m_LocalRotation = Quaternion.identity;
	internal Vector3 m_LocalScale = Vector3.one;
	internal Transform m_Parent;
	internal readonly List<Transform> children = new List<Transform>();

	public Transform parent { get { return m_Parent; } set { SetParent(value, true); } }
	internal void SetParent(Transform p, bool keepWorldPose) {
		if (ReferenceEquals(p, m_Parent)) return;
		for (Transform t = p; t is not null; t = t.m_Parent) if (ReferenceEquals(t, this)) { Debug.LogError("Can't parent " + name + " under its own child"); return; }
		Vector3 wp = position, ws = lossyScale;
		Quaternion wr = rotation;
		SetParentRaw(p);
		if (p is not null && p.gameObject.isAsset) EngineHost.SetAsset(gameObject, true);
		if (keepWorldPose) {
			position = wp;
			rotation = wr;
			m_LocalScale = p is null ? ws : Div(ws, p.lossyScale);
		}
		EngineHost.RefreshTree(gameObject);
	}
	internal void SetParentRaw(Transform p) {
		if (m_Parent is null) EngineHost.roots.Remove(gameObject); else m_Parent.children.Remove(this);
		m_Parent = p;
		if (p is null) EngineHost.roots.Add(gameObject); else p.children.Add(this);
	}
	static Vector3 Div(Vector3 a, Vector3 b) { return new Vector3(b.x != 0 ? a.x / b.x : 0, b.y != 0 ? a.y / b.y : 0, b.z != 0 ? a.z / b.z : 0); }
	internal Transform root { get { Transform t = this; while (t.m_Parent is not null) t = t.m_Parent; return t; } }
	internal string path { get { return m_Parent is null ? name : m_Parent.path + "/" + name; } }

	public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
	public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
	public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
	public Vector3 localEulerAngles { get { return m_LocalRotation.eulerAngles; } set { m_LocalRotation = Quaternion.Euler(value); } }
	public Vector3 position {
		get { return m_Parent is null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
		set { m_LocalPosition = m_Parent is null ? value : m_Parent.InverseTransformPoint(value); }
	}
	public Quaternion rotation {
		get { return m_Parent is null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
		set { m_LocalRotation = m_Parent is null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
	}
	public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
	public Vector3 lossyScale { get { return m_Parent is null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); } }
	public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }
	public Matrix4x4 localToWorldMatrix {
		get {
			Matrix4x4 local = Matrix4x4.TRS(m_LocalPosition, m_LocalRotation, m_LocalScale);
			return m_Parent is null ? local : Matrix4x4.Multiply(m_Parent.localToWorldMatrix, local);
		}
		// Assigning does nothing in this stub; in Unity this property is read-only.
		set { }
	}
	internal Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.Inverse(); } }
	public Vector3 TransformPoint(Vector3 position) { return localToWorldMatrix.MultiplyPoint3x4(position); }
	public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }
	public Vector3 InverseTransformPoint(Vector3 position) { return worldToLocalMatrix.MultiplyPoint3x4(position); }
	public Vector3 InverseTransformDirection(Vector3 direction) { return Quaternion.Inverse(rotation) * direction; }
	internal Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }

	public int childCount { get { return children.Count; } }
	/// <summary>
	/// An index out of range throws the list's ArgumentOutOfRangeException here, where Unity throws
	/// a UnityException.
	/// </summary>
	public Transform GetChild(int index) { return children[index]; }
	public Transform FindChild(string name) {
		Transform t = this;
		foreach (string part in name.Split('/')) {
			Transform next = null;
			foreach (Transform c in t.children) if (c.name == part) { next = c; break; }
			if (next is null) return null;
			t = next;
		}
		return t;
	}
	public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
}

public class Coroutine {
	internal MonoBehaviour owner;
	internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
	internal object wait;
	internal int waitFrame;
	internal float waitUntil;
	internal bool done;
}

public class YieldInstruction { }

public class WaitForSeconds : YieldInstruction {
	internal float seconds;
	public WaitForSeconds(float seconds) { this.seconds = seconds; }
}

public class WaitForEndOfFrame : YieldInstruction {
	public WaitForEndOfFrame() { }
}

public interface ISerializationCallbackReceiver {
	void OnAfterDeserialize();
	void OnBeforeSerialize();
}

public class ExecuteInEditMode : Attribute { }
public class HideInInspector : Attribute { }
public class SelectionBaseAttribute : Attribute { }
public class SerializeField : Attribute { }
/// <summary>
/// Only the one-type constructor exists in this stub; Unity's RequireComponent also takes two or
/// three types.
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public class RequireComponent : Attribute {
	internal Type type;
	public RequireComponent(Type requiredComponent) { type = requiredComponent; }
}
}
