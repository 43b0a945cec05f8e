// Stand-in for Unity: the UnityEditor API (editor GUI, windows, inspectors, menus, selection, drag and drop, scene view,
// dialogs). Controls record through Imgui; the host (Editor/EditorHost.cs) runs windows and answers dialogs and panels.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;

namespace UnityEditor
{
/// <summary>
/// The stub stores the inspected type but reads no second argument, so there is no
/// editorForChildClasses flag as Unity's CustomEditor has.
/// </summary>
public class CustomEditor : Attribute {
	internal Type inspectedType;
	public CustomEditor(Type inspectedType) { this.inspectedType = inspectedType; }
}

public static class DragAndDrop {
	static Dictionary<string, object> data = new Dictionary<string, object>();
	static Object[] refs = new Object[0];
	internal static string dragging;
	public static DragAndDropVisualMode visualMode { get; set; }
	public static Object[] objectReferences { get { return refs; } set { refs = value ?? new Object[0]; } }
	public static object GetGenericData(string type) { object o; return data.TryGetValue(type, out o) ? o : null; }
	public static void PrepareStartDrag() { data.Clear(); refs = new Object[0]; }
	public static void SetGenericData(string type, object data) { DragAndDrop.data[type] = data; }
	public static void StartDrag(string title) { dragging = title ?? ""; }
	internal static void End() { data.Clear(); refs = new Object[0]; dragging = null; visualMode = default(DragAndDropVisualMode); }
}

public enum DragAndDropVisualMode { Copy, Link, Move }

public class Editor : ScriptableObject {
	public static Editor CreateEditor(Object targetObject, Type editorType) { return EditorHost.MakeEditor(targetObject, editorType); }
	public Object target { get; set; }
	public bool DrawDefaultInspector() {
		Imgui.BeginChangeCheck();
		SerializedObject so = new SerializedObject(target);
		foreach (SerializedProperty p in so.TopLevel()) EditorGUILayout.PropertyField(p, true);
		return Imgui.EndChangeCheck();
	}
	public virtual void OnInspectorGUI() { DrawDefaultInspector(); }
	/// <summary>
	/// Does nothing in this stub, while Unity's Editor.Repaint redraws the inspector.
	/// </summary>
	public void Repaint() { }
}

public static partial class EditorApplication {
	public static CallbackFunction update { get; set; }
	public static bool isCompiling { get; set; }
	/// <summary>
	/// Reports only Application.isPlaying, so a pending switch into or out of play mode reads false
	/// here, unlike Unity.
	/// </summary>
	public static bool isPlayingOrWillChangePlaymode { get { return Application.isPlaying; } }
	public static string currentScene { get; set; } = "";
}

public static class EditorGUI {
	static float[] R(Rect r) { return Imgui.R(r); }
	public static Enum EnumPopup(Rect position, Enum selected) { return Imgui.EnumPopup("", selected, R(position)); }
	public static Object ObjectField(Rect position, Object obj, Type objType, bool allowSceneObjects) { return Imgui.ObjectField("", obj, objType, R(position)); }
	public static bool EndChangeCheck() { return Imgui.EndChangeCheck(); }
	public static bool Toggle(Rect position, bool value, GUIStyle style) { return Imgui.Toggle("Toggle", value, "", R(position)); }
	public static float FloatField(Rect position, float value, GUIStyle style) { return Imgui.Field("FloatField", "", value, null, R(position), Imgui.ParseF); }
	public static float Slider(Rect position, float value, float leftValue, float rightValue) { return Imgui.Field("Slider", "", value, null, R(position), s => Mathf.Clamp(Imgui.ParseF(s), leftValue, rightValue)); }
	public static int IntField(Rect position, int value, GUIStyle style) { return Imgui.Field("IntField", "", value, null, R(position), Imgui.ParseI); }
	public static int IntSlider(Rect position, int value, int leftValue, int rightValue) { return Imgui.Field("IntSlider", "", value, null, R(position), s => Math.Min(Math.Max(Imgui.ParseI(s), leftValue), rightValue)); }
	public static int Popup(Rect position, string label, int selectedIndex, string[] displayedOptions) { return Imgui.Popup(label, selectedIndex, displayedOptions, R(position)); }
	public static int indentLevel { get; set; }
	public static string TextField(Rect position, string label, string text) { return Imgui.Field("TextField", label, text, text ?? "", R(position), s => s); }
	public static string TextField(Rect position, string text, GUIStyle style) { return Imgui.Field("TextField", "", text, text ?? "", R(position), s => s); }
	public static void BeginChangeCheck() { Imgui.BeginChangeCheck(); }
	/// <summary>
	/// Records a label carrying the texture's name instead of drawing the texture as Unity does.
	/// </summary>
	public static void DrawPreviewTexture(Rect position, Texture image) { Imgui.Label("Texture", image is Object ? ((Object)image).name : "", R(position)); }
	public static void DrawPreviewTexture(Rect position, Texture image, Material mat, ScaleMode scaleMode) { DrawPreviewTexture(position, image); }
	public static void LabelField(Rect position, string label) { Imgui.Label("Label", label, R(position)); }
	public static void LabelField(Rect position, string label, GUIStyle style) { Imgui.Label("Label", label, R(position)); }
}

public static class EditorGUILayout {
	static float[] P(GUILayoutOption[] o, string label, float h = 18) { return Imgui.Place(o, null, Imgui.NatW(label) + 100, h); }
	public static Color ColorField(Color value, params GUILayoutOption[] options) { return ColorField("", value, options); }
	public static Color ColorField(string label, Color value, params GUILayoutOption[] options) {
		return Imgui.Field("ColorField", label, value, string.Join(",", new[] { value.r, value.g, value.b, value.a }.Select(f => f.ToString("0.###", Imgui.Inv))), P(options, label), Imgui.ParseColor);
	}
	public static Enum EnumPopup(Enum selected, params GUILayoutOption[] options) { return Imgui.EnumPopup("", selected, P(options, "")); }
	public static Enum EnumPopup(string label, Enum selected, params GUILayoutOption[] options) { return Imgui.EnumPopup(label, selected, P(options, label)); }
	public static Object ObjectField(Object obj, Type objType, bool allowSceneObjects, params GUILayoutOption[] options) { return Imgui.ObjectField("", obj, objType, P(options, "")); }
	public static Object ObjectField(string label, Object obj, Type objType, bool allowSceneObjects, params GUILayoutOption[] options) { return Imgui.ObjectField(label, obj, objType, P(options, label)); }
	public static Rect BeginHorizontal(params GUILayoutOption[] options) { return Imgui.BeginGroup(true, null, options); }
	public static Rect BeginVertical(GUIStyle style, params GUILayoutOption[] options) { return Imgui.BeginGroup(false, style, options); }
	public static Rect BeginVertical(params GUILayoutOption[] options) { return Imgui.BeginGroup(false, null, options); }
	/// <summary>
	/// The stub opens a plain vertical group and returns scrollPosition unchanged, so nothing
	/// scrolls, unlike Unity, which returns the new scroll offset.
	/// </summary>
	public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, params GUILayoutOption[] options) { return BeginScrollView(scrollPosition, options); }
	public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { Imgui.BeginGroup(false, null, options); return scrollPosition; }
	public static bool BeginFadeGroup(float value) { return value > 0; }
	public static bool Foldout(bool foldout, string content) { return Imgui.Toggle("Foldout", foldout, content, Imgui.Place(null, null, Imgui.NatW(content) + 16, 18)); }
	public static bool PropertyField(SerializedProperty property, GUIContent label, bool includeChildren, params GUILayoutOption[] options) { return property.Draw(label, includeChildren, options); }
	public static bool PropertyField(SerializedProperty property, GUIContent label, params GUILayoutOption[] options) { return property.Draw(label, false, options); }
	public static bool PropertyField(SerializedProperty property, bool includeChildren, params GUILayoutOption[] options) { return property.Draw(null, includeChildren, options); }
	public static bool PropertyField(SerializedProperty property, params GUILayoutOption[] options) { return property.Draw(null, false, options); }
	public static bool Toggle(bool value, params GUILayoutOption[] options) { return Imgui.Toggle("Toggle", value, "", P(options, "")); }
	public static bool Toggle(string label, bool value, params GUILayoutOption[] options) { return Imgui.Toggle("Toggle", value, label, P(options, label)); }
	public static float FloatField(float value, params GUILayoutOption[] options) { return Imgui.Field("FloatField", "", value, null, P(options, ""), Imgui.ParseF); }
	public static float Slider(string label, float value, float leftValue, float rightValue, params GUILayoutOption[] options) { return Imgui.Field("Slider", label, value, null, P(options, label), s => Mathf.Clamp(Imgui.ParseF(s), leftValue, rightValue)); }
	public static int IntField(string label, int value, params GUILayoutOption[] options) { return Imgui.Field("IntField", label, value, null, P(options, label), Imgui.ParseI); }
	public static int IntSlider(string label, int value, int leftValue, int rightValue, params GUILayoutOption[] options) { return Imgui.Field("IntSlider", label, value, null, P(options, label), s => Math.Min(Math.Max(Imgui.ParseI(s), leftValue), rightValue)); }
	public static int Popup(string label, int selectedIndex, string[] displayedOptions, params GUILayoutOption[] options) { return Imgui.Popup(label, selectedIndex, displayedOptions, P(options, label)); }
	public static string TextArea(string text, GUIStyle style, params GUILayoutOption[] options) { return Imgui.Field("TextArea", "", text, text ?? "", Imgui.Place(options, style, 200, 48), s => s.Replace("\\n", "\n")); }
	public static string TextArea(string text, params GUILayoutOption[] options) { return TextArea(text, null, options); }
	public static string TextField(string label, string text, params GUILayoutOption[] options) { return Imgui.Field("TextField", label, text, text ?? "", P(options, label), s => s); }
	public static string TextField(string text, params GUILayoutOption[] options) { return TextField("", text, options); }
	public static string TextField(string text, GUIStyle style, params GUILayoutOption[] options) { return TextField("", text, options); }
	public static void EndFadeGroup() { }
	public static void EndHorizontal() { Imgui.EndGroup(); }
	public static void EndScrollView() { Imgui.EndGroup(); }
	public static void EndVertical() { Imgui.EndGroup(); }
	public static void HelpBox(string message, MessageType type) { Imgui.Rec("HelpBox", message, type.ToString(), Imgui.Place(null, null, Imgui.NatW(message), 38)); }
	public static void LabelField(string label, GUIStyle style, params GUILayoutOption[] options) { Imgui.Label("Label", label, Imgui.Place(options, style, Imgui.NatW(label), 18)); }
	public static void LabelField(string label, params GUILayoutOption[] options) { LabelField(label, null, options); }
	public static void MinMaxSlider(ref float minValue, ref float maxValue, float minLimit, float maxLimit, params GUILayoutOption[] options) {
		float[] v = Imgui.Field("MinMaxSlider", "", new[] { minValue, maxValue }, minValue.ToString(Imgui.Inv) + "," + maxValue.ToString(Imgui.Inv), P(options, ""), s => s.Split(',').Select(Imgui.ParseF).ToArray());
		minValue = Mathf.Clamp(v[0], minLimit, maxLimit); maxValue = Mathf.Clamp(v[1], minLimit, maxLimit);
	}
	public static void PrefixLabel(GUIContent label, GUIStyle followingStyle, GUIStyle labelStyle) { PrefixLabel(Imgui.Txt(label)); }
	public static void PrefixLabel(string label) { Imgui.Label("Label", label, Imgui.Place(null, null, Imgui.NatW(label), 18)); }
	public static void SelectableLabel(string text, params GUILayoutOption[] options) { Imgui.Label("Label", text, Imgui.Place(options, null, Imgui.NatW(text), 18)); }
	public static void Separator() { Imgui.Space(6); }
	public static void Space() { Imgui.Space(6); }
}

public static class EditorGUIUtility {
	static Texture2D white;
	public static Texture2D whiteTexture { get { return white ?? (white = new Texture2D(1, 1)); } set { white = value; } }
	public static bool isProSkin { get; set; }
	public static float labelWidth { get; set; } = 150;
	public static float singleLineHeight { get; set; } = 16;
	/// <summary>
	/// Does nothing in this stub.
	/// </summary>
	public static void LookLikeControls() { }
}

public static class EditorStyles {
	public static GUIStyle boldLabel { get; set; } = new GUIStyle { name = "BoldLabel", fontStyle = FontStyle.Bold };
	public static GUIStyle foldout { get; set; } = new GUIStyle { name = "Foldout" };
	public static GUIStyle label { get; set; } = new GUIStyle { name = "ControlLabel" };
	public static GUIStyle miniButton { get; set; } = new GUIStyle { name = "miniButton" };
	public static GUIStyle miniButtonLeft { get; set; } = new GUIStyle { name = "miniButtonLeft" };
	public static GUIStyle miniButtonRight { get; set; } = new GUIStyle { name = "miniButtonRight" };
	public static GUIStyle toolbarDropDown { get; set; } = new GUIStyle { name = "toolbarDropDown" };
	public static GUIStyle whiteLabel { get; set; } = new GUIStyle { name = "WhiteLabel" };
	public static GUIStyle whiteLargeLabel { get; set; } = new GUIStyle { name = "WhiteLargeLabel" };
	public static GUIStyle wordWrappedLabel { get; set; } = new GUIStyle { name = "WordWrappedLabel", wordWrap = true };
}

public static class EditorUtility {
	public static bool DisplayDialog(string title, string message, string ok) { return EditorHost.Dialog(title, message, ok, null); }
	public static bool DisplayDialog(string title, string message, string ok, string cancel) { return EditorHost.Dialog(title, message, ok, cancel); }
	public static string OpenFilePanel(string title, string directory, string extension) { return EditorHost.Panel("OpenFilePanel", title); }
	public static string SaveFilePanel(string title, string directory, string defaultName, string extension) { return EditorHost.Panel("SaveFilePanel", title); }
	public static string SaveFolderPanel(string title, string folder, string defaultName) { return EditorHost.Panel("SaveFolderPanel", title); }
	/// <summary>
	/// The progress bar calls are empty here, while Unity shows and clears a progress window.
	/// </summary>
	public static void ClearProgressBar() { }
	public static void DisplayProgressBar(string title, string info, float progress) { }
	/// <summary>
	/// Does nothing in this stub, while Unity marks the object as changed so that it gets saved.
	/// </summary>
	public static void SetDirty(Object target) { }
	public static void SetSelectedWireframeHidden(Renderer renderer, bool enabled) { }
}

public class EditorWindow : ScriptableObject {
	internal static List<EditorWindow> open = new List<EditorWindow>();
	internal static EditorWindow focused;
	internal GuiWindow gui = new GuiWindow();
	string _title;
	public static EditorWindow GetWindow(Type t) { return GetWindow(t, false); }
	/// <summary>
	/// The utility argument is ignored, so a utility window opens like any other window here,
	/// unlike Unity, which shows it as a floating utility window.
	/// </summary>
	public static EditorWindow GetWindow(Type t, bool utility) {
		EditorWindow w = open.FirstOrDefault(x => x.GetType() == t);
		if (ReferenceEquals(w, null)) w = (EditorWindow)EngineLink.Create(t, null);
		w.Show();
		w.Focus();
		return w;
	}
	public static EditorWindow mouseOverWindow { get; set; }
	public Rect position { get; set; } = new Rect(100, 100, 400, 600);
	public static T GetWindow<T>(bool utility) { return (T)(object)GetWindow(typeof(T), utility); }
	public static T GetWindow<T>(params Type[] desiredDockNextTo) { return (T)(object)GetWindow(typeof(T), false); }
	public Vector2 maxSize { get; set; }
	public Vector2 minSize { get; set; }
	public bool wantsMouseMove { get; set; }
	public string title { get { return string.IsNullOrEmpty(_title) ? GetType().Name : _title; } set { _title = value; } }
	public void BeginWindows() { }
	public void Close() {
		open.Remove(this);
		if (ReferenceEquals(focused, this)) focused = open.LastOrDefault();
		EngineLink.DestroyWindow(this);
	}
	public void EndWindows() { }
	public void Focus() { focused = this; }
	public static void FocusWindowIfItsOpen(Type t) { EditorWindow w = open.FirstOrDefault(x => x.GetType() == t); if (!ReferenceEquals(w, null)) w.Focus(); }
	public void RemoveNotification() { }
	public void Repaint() { }
	public void Show() { if (!open.Contains(this)) { open.Add(this); focused = this; } }
	/// <summary>
	/// Writes the notification text to standard output instead of showing it over the window as
	/// Unity does.
	/// </summary>
	public void ShowNotification(GUIContent notification) { Console.Out.WriteLine("Notification: " + Imgui.Txt(notification)); }
	public void ShowPopup() { Show(); }
	public void ShowUtility() { Show(); }
}

public partial class GenericMenu {
	internal class Item { public string path; public bool on, disabled, separator; public Action run; }
	internal static GenericMenu shown;
	internal List<Item> items = new List<Item>();
	public GenericMenu() { }
	public void AddDisabledItem(GUIContent content) { items.Add(new Item { path = Imgui.Txt(content), disabled = true }); }
	public void AddItem(GUIContent content, bool on, MenuFunction func) { items.Add(new Item { path = Imgui.Txt(content), on = on, run = () => func() }); }
	public void AddItem(GUIContent content, bool on, MenuFunction2 func, object userData) { items.Add(new Item { path = Imgui.Txt(content), on = on, run = () => func(userData) }); }
	public void AddSeparator(string path) { items.Add(new Item { path = path, separator = true }); }
	/// <summary>
	/// DropDown and ShowAsContext only store the menu in shown for the host to act on, while Unity
	/// pops the menu up.
	/// </summary>
	public void DropDown(Rect position) { shown = this; }
	public void ShowAsContext() { shown = this; }
}

public static class HandleUtility {
	public static void AddDefaultControl(int controlID) { }
	public static void Repaint() { }
}

public static class Handles {
	public static Color color { get; set; }
	// the host's scene drag (from the last scene point to the new one) moves the handle nearest its start, found in the Layout pass before it
	internal static bool dragging;
	internal static Vector3 dragFrom, dragTo;
	static int calls, hot = -1;
	static float nearest;
	internal static void BeginEvent() { calls = 0; if (Event.current.type == EventType.Layout) { hot = -1; nearest = 0.5f; } }
	static T moved<T>(T value, float distance, T dragged) {
		int id = calls++;
		if (dragging && Event.current.type == EventType.Layout && distance < nearest) { nearest = distance; hot = id; }
		return dragging && Event.current.type == EventType.MouseDrag && id == hot ? dragged : value;
	}
	static float flat(Vector3 a, Vector3 b) { a.y = b.y; return Vector3.Distance(a, b); }
	/// <summary>
	/// Unlike Unity's handles, which follow the mouse in all three axes, a stub handle moves only
	/// through the host's scene drag. The rotation handle turns only about the vertical axis,
	/// facing the drag end point. The position handle keeps its height. The radius handle becomes
	/// the flat distance to the drag end.
	/// </summary>
	public static Quaternion RotationHandle(Quaternion rotation, Vector3 position) { return moved(rotation, flat(position, dragFrom), Quaternion.LookRotation(new Vector3(dragTo.x - position.x, 0f, dragTo.z - position.z))); }
	public static Vector3 PositionHandle(Vector3 position, Quaternion rotation) { return moved(position, flat(position, dragFrom), new Vector3(dragTo.x, position.y, dragTo.z)); }
	public static float RadiusHandle(Quaternion rotation, Vector3 position, float radius) { return moved(radius, Mathf.Abs(flat(position, dragFrom) - radius), flat(position, dragTo)); }
	/// <summary>
	/// The caps and drawing calls below draw nothing in this stub, while Unity draws them in the
	/// scene view.
	/// </summary>
	public static void ArrowCap(int controlID, Vector3 position, Quaternion rotation, float size) { }
	public static void CircleCap(int controlID, Vector3 position, Quaternion rotation, float size) { }
	public static void DrawBezier(Vector3 startPosition, Vector3 endPosition, Vector3 startTangent, Vector3 endTangent, Color color, Texture2D texture, float width) { }
	public static void DrawPolyLine(params Vector3[] points) { }
	public static void DrawSolidArc(Vector3 center, Vector3 normal, Vector3 from, float angle, float radius) { }
	public static void DrawSolidDisc(Vector3 center, Vector3 normal, float radius) { }
	public static void Label(Vector3 position, string text) { }
	public static void Label(Vector3 position, string text, GUIStyle style) { }
}

public class MenuItem : Attribute {
	internal string path;
	internal bool validate;
	/// <summary>
	/// The priority argument is ignored here, while Unity uses it to order menu items.
	/// </summary>
	public MenuItem(string itemName, bool isValidateFunction, int priority) { path = itemName; validate = isValidateFunction; }
}

public enum MessageType { Error, Info, Warning }

public partial class SceneView : EditorWindow {
	public Camera camera { get; set; }
	public static OnSceneFunc onSceneGUIDelegate { get; set; }
	public static SceneView currentDrawingSceneView { get; set; }
	public static SceneView lastActiveSceneView { get; set; }
	/// <summary>
	/// Returns true without moving any camera, unlike Unity, which frames the selection.
	/// </summary>
	public bool FrameSelected() { return true; }
	public bool m_SceneLighting { get; set; }
	public static void RepaintAll() { }
}

public static class Selection {
	static Object[] objs = new Object[0];
	public static GameObject activeGameObject { get { return activeObject as GameObject; } set { activeObject = value; } }
	public static GameObject[] gameObjects { get { return objs.OfType<GameObject>().ToArray(); } set { objs = value ?? new Object[0]; } }
	public static Object activeObject { get { return objs.Length > 0 ? objs[0] : null; } set { objs = ReferenceEquals(value, null) ? new Object[0] : new[] { value }; } }
	public static Object[] objects { get { return (Object[])objs.Clone(); } set { objs = value ?? new Object[0]; } }
}

public enum Tool { None = -1, Move = 1, Rotate = 2, Scale = 3 }

public static class Tools {
	public static Tool current { get; set; } = Tool.Move;
	static bool s_Hidden; // Unity's private flag that hides the transform tools; editors set it by reflection
}

public static class Undo {
	public static void RecordObject(Object objectToUndo, string name) { }
	public static void RegisterCreatedObjectUndo(Object objectToUndo, string name) { }
	/// <summary>
	/// Only reparents the transform. RecordObject and RegisterCreatedObjectUndo above record
	/// nothing, so nothing can be undone here, unlike Unity.
	/// </summary>
	public static void SetTransformParent(Transform transform, Transform newParent, string name) { transform.parent = newParent; }
}

}
namespace UnityEditor
{
public static partial class EditorApplication { public delegate void CallbackFunction(); }
public partial class GenericMenu { public delegate void MenuFunction(); public delegate void MenuFunction2(object userData); }
public partial class SceneView { public delegate void OnSceneFunc(SceneView sceneView); }
}
