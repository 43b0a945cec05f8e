// Stand-in for Unity: SerializedObject/SerializedProperty over the target's serialized fields (public or [SerializeField],
// not [HideInInspector]/[NonSerialized]); values are read and written on the target directly.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
public class SerializedObject {
	internal object target;
	// foldout states live with the object (Unity keeps them in its serialized data), not with one SerializedObject
	static readonly System.Runtime.CompilerServices.ConditionalWeakTable<object, Dictionary<string, bool>> states = new System.Runtime.CompilerServices.ConditionalWeakTable<object, Dictionary<string, bool>>();
	internal Dictionary<string, bool> expanded { get { return states.GetValue(target ?? this, k => new Dictionary<string, bool>()); } }
	internal bool modified;
	public SerializedObject(Object obj) { target = obj; }
	public SerializedProperty FindProperty(string propertyPath) {
		SerializedProperty p = new SerializedProperty { serializedObject = this, nodes = SerializedProperty.Parse(propertyPath) };
		return p.Exists() ? p : null;
	}
	/// <summary>
	/// Unity buffers edits and writes them to the object here, reporting whether anything changed;
	/// in this stub every setter has already written to the target, so this only reports the
	/// modified flag and clears it.
	/// </summary>
	public bool ApplyModifiedProperties() { bool m = modified; modified = false; return m; }
	/// <summary>
	/// Empty in this stub: values are read live from the target, so there is no cached copy to
	/// refresh, while Unity's Update reloads its serialized copy from the object.
	/// </summary>
	public void Update() { }
	internal IEnumerable<SerializedProperty> TopLevel() {
		if (target == null) yield break;
		foreach (FieldInfo f in SerializedProperty.Fields(target.GetType()))
			yield return new SerializedProperty { serializedObject = this, nodes = new List<object> { f.Name } };
	}
}

public class SerializedProperty {
	internal List<object> nodes = new List<object>();   // field name (string), element index (int) or "Array.size"
	public SerializedObject serializedObject { get; set; }
	public SerializedProperty FindPropertyRelative(string relativePropertyPath) {
		SerializedProperty p = With(Parse(relativePropertyPath).ToArray());
		return p.Exists() ? p : null;
	}
	public SerializedProperty GetArrayElementAtIndex(int index) { return With(index); }
	public bool NextVisible(bool enterChildren) {
		List<object> kids = enterChildren && nodes.Count < 8 && Expandable(Value) ? Children(nodes) : new List<object>();
		if (kids.Count > 0) { nodes = new List<object>(nodes) { kids[0] }; return true; }
		List<object> p = new List<object>(nodes);
		while (p.Count > 0) {
			object last = p[p.Count - 1];
			p.RemoveAt(p.Count - 1);
			List<object> sib = Children(p);
			int i = sib.FindIndex(x => Equals(x, last));
			if (i >= 0 && i + 1 < sib.Count) { p.Add(sib[i + 1]); nodes = p; return true; }
		}
		return false;
	}
	public bool isExpanded {
		get { bool e; return serializedObject.expanded.TryGetValue(Path, out e) && e; }
		set { serializedObject.expanded[Path] = value; }
	}
	public int arraySize {
		get { IList l = Value as IList; return l == null ? 0 : l.Count; }
		set { Set(nodes, Resize(Value as IList, Value == null ? null : Value.GetType(), value)); }
	}
	public int depth { get { return nodes.Count - 1; } }
	public string name { get { object n = nodes[nodes.Count - 1]; return n is int ? "data[" + n + "]" : n.Equals("Array.size") ? "size" : (string)n; } }
	public string stringValue { get { return Value as string; } set { Set(nodes, value); } }
	public void DeleteArrayElementAtIndex(int index) {
		IList l = Value as IList;
		if (l == null || index < 0 || index >= l.Count) return;
		List<object> items = l.Cast<object>().ToList();
		items.RemoveAt(index);
		Set(nodes, Rebuild(l.GetType(), items));
	}
	public void InsertArrayElementAtIndex(int index) {
		IList l = Value as IList;
		if (l == null) return;
		List<object> items = l.Cast<object>().ToList();
		Type et = ElementType(l.GetType());
		items.Insert(Math.Min(index, items.Count), index < items.Count ? items[index] : items.Count > 0 ? items[items.Count - 1] : Default(et));
		Set(nodes, Rebuild(l.GetType(), items));
	}

	// ---- internals ----
	internal string Path { get { return string.Join(".", nodes.Select(n => n is int ? "Array.data[" + n + "]" : n.ToString())); } }
	internal object Value { get { return Get(nodes); } }
	SerializedProperty With(params object[] more) { return new SerializedProperty { serializedObject = serializedObject, nodes = nodes.Concat(more).ToList() }; }

	internal static List<object> Parse(string path) {
		List<object> r = new List<object>();
		string p = path.Replace("Array.size", "\u0001");
		foreach (string part in p.Split('.')) {
			if (part == "\u0001") r.Add("Array.size");
			else if (part == "Array") continue;
			else if (part.StartsWith("data[")) r.Add(int.Parse(part.Substring(5, part.Length - 6)));
			else r.Add(part);
		}
		return r;
	}

	internal static IEnumerable<FieldInfo> Fields(Type t) {
		return t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).Where(f =>
			(f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsDefined(typeof(HideInInspector), true)
			&& f.DeclaringType != typeof(Object) && !typeof(Delegate).IsAssignableFrom(f.FieldType));
	}

	static bool Expandable(object v) {
		if (v == null || v is string || v is Object || v is Enum || v.GetType().IsPrimitive) return false;
		return v is IList || v.GetType().Namespace != "UnityEngine";
	}

	List<object> Children(List<object> path) {
		if (path.Count == 0) return Fields(serializedObject.target.GetType()).Select(f => (object)f.Name).ToList();
		object v = Get(path);
		if (!Expandable(v)) return new List<object>();
		if (v is IList) return new object[] { "Array.size" }.Concat(Enumerable.Range(0, ((IList)v).Count).Cast<object>()).ToList();
		return Fields(v.GetType()).Select(f => (object)f.Name).ToList();
	}

	internal bool Exists() {
		object o = serializedObject.target;
		foreach (object n in nodes) {
			if (o == null) return false;
			if (n is int) { IList l = o as IList; if (l == null || (int)n >= l.Count) return false; o = l[(int)n]; }
			else if (n.Equals("Array.size")) { if (!(o is IList)) return false; o = ((IList)o).Count; }
			else { FieldInfo f = Field(o, (string)n); if (f == null) return false; o = f.GetValue(o); }
		}
		return true;
	}

	static FieldInfo Field(object o, string n) {
		for (Type t = o.GetType(); t != null; t = t.BaseType) {
			FieldInfo f = t.GetField(n, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
			if (f != null) return f;
		}
		return null;
	}

	static object Child(object o, object n) {
		if (o == null) return null;
		if (n is int) { IList l = (IList)o; return (int)n < l.Count ? l[(int)n] : null; }
		if (n.Equals("Array.size")) return ((IList)o).Count;
		FieldInfo f = Field(o, (string)n);
		return f == null ? null : f.GetValue(o);
	}

	object Get(List<object> path) {
		object o = serializedObject.target;
		foreach (object n in path) o = Child(o, n);
		return o;
	}

	internal void Set(List<object> path, object value) {
		serializedObject.modified = true;
		SetIn(serializedObject.target, path, 0, value);
	}

	static object SetIn(object o, List<object> path, int i, object value) {
		object n = path[i];
		if (n.Equals("Array.size")) return Resize((IList)o, o.GetType(), Convert.ToInt32(value));
		object v = i == path.Count - 1 ? value : SetIn(Child(o, n), path, i + 1, value);
		if (n is int) ((IList)o)[(int)n] = v;
		else {
			FieldInfo f = Field(o, (string)n);
			f.SetValue(o, v != null && !f.FieldType.IsInstanceOfType(v) && v is IConvertible ? Convert.ChangeType(v, f.FieldType) : v);
		}
		return o;
	}

	static Type ElementType(Type t) { return t.IsArray ? t.GetElementType() : t.IsGenericType ? t.GetGenericArguments()[0] : typeof(object); }
	static object Default(Type t) { return t.IsValueType ? Activator.CreateInstance(t) : null; }

	static IList Rebuild(Type t, List<object> items) {
		Type et = ElementType(t);
		IList r;
		if (t.IsArray) { r = Array.CreateInstance(et, items.Count); for (int i = 0; i < items.Count; i++) r[i] = items[i]; }
		else { r = (IList)Activator.CreateInstance(t); foreach (object x in items) r.Add(x); }
		return r;
	}

	static IList Resize(IList l, Type t, int size) {
		if (t == null) return l;
		List<object> items = l == null ? new List<object>() : l.Cast<object>().ToList();
		Type et = ElementType(t);
		while (items.Count > size) items.RemoveAt(items.Count - 1);
		while (items.Count < size) items.Add(items.Count > 0 ? items[items.Count - 1] : Default(et));
		return Rebuild(t, items);
	}

	static string Nice(string n) {
		if (n.StartsWith("m_")) n = n.Substring(2);
		if (n.Length == 0) return n;
		System.Text.StringBuilder b = new System.Text.StringBuilder().Append(char.ToUpperInvariant(n[0]));
		for (int i = 1; i < n.Length; i++) { if (char.IsUpper(n[i]) && !char.IsUpper(n[i - 1])) b.Append(' '); b.Append(n[i]); }
		return b.ToString();
	}

	Type FieldType() {
		object n = nodes[nodes.Count - 1];
		if (n.Equals("Array.size")) return typeof(int);
		object parent = Get(nodes.Take(nodes.Count - 1).ToList());
		if (parent == null) return typeof(object);
		if (n is int) return ElementType(parent.GetType());
		FieldInfo f = Field(parent, (string)n);
		return f == null ? typeof(object) : f.FieldType;
	}

	internal bool Draw(GUIContent label, bool includeChildren, GUILayoutOption[] o) {
		string text = label != null ? Imgui.Txt(label) : Nice(name);
		object v = Value;
		Type t = FieldType();
		float[] r = Imgui.Place(o, null, Imgui.NatW(text) + 100, 18);
		object nv = v;
		if (t == typeof(string)) nv = Imgui.Field("TextField", text, (string)v, (string)v ?? "", r, s => s);
		else if (t == typeof(bool)) nv = Imgui.Toggle("Toggle", (bool)v, text, r);
		else if (t == typeof(int)) nv = Imgui.Field("IntField", text, (int)v, null, r, Imgui.ParseI);
		else if (t == typeof(float)) nv = Imgui.Field("FloatField", text, (float)v, null, r, Imgui.ParseF);
		else if (t.IsEnum) nv = Imgui.EnumPopup(text, (Enum)v, r);
		else if (typeof(Object).IsAssignableFrom(t)) nv = Imgui.ObjectField(text, (Object)v, t, r);
		else if (t == typeof(Color)) nv = Imgui.Field("ColorField", text, (Color)v, null, r, Imgui.ParseColor);
		else if (t == typeof(Vector3)) nv = Imgui.Field("Vector3Field", text, (Vector3)v, null, r, x => { float[] f = x.Split(',').Select(Imgui.ParseF).ToArray(); return new Vector3(f[0], f[1], f[2]); });
		else if (Expandable(v)) {
			bool e = Imgui.Toggle("Foldout", isExpanded, text, r);
			isExpanded = e;
			if (e && includeChildren && nodes.Count < 8) {
				EditorGUI.indentLevel++;
				SerializedProperty c = With();
				int d = depth;
				bool enter = true;
				while (c.NextVisible(enter) && c.depth > d) enter = c.Draw(null, false, null);
				EditorGUI.indentLevel--;
			}
			return e;
		}
		else Imgui.Rec("Field", text, Imgui.Fmt(v), r);
		if (!Equals(nv, v)) Set(nodes, nv);
		return false;
	}
}
}
