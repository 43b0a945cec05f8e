// Stand-in for Unity: generated skeleton of UnityEditor
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;

namespace UnityEditor
{
public class CustomEditor : Attribute {
	public CustomEditor(Type inspectedType) { }
}

public static class DragAndDrop {
	public static DragAndDropVisualMode visualMode { get; set; }
	public static Object[] objectReferences { get; set; }
	public static object GetGenericData(string type) { return default(object); }
	public static void PrepareStartDrag() { }
	public static void SetGenericData(string type, object data) { }
	public static void StartDrag(string title) { }
}

public enum DragAndDropVisualMode { Copy, Link, Move }

public class Editor : ScriptableObject {
	public static Editor CreateEditor(Object targetObject, Type editorType) { return default(Editor); }
	public Object target { get; set; }
	public bool DrawDefaultInspector() { return default(bool); }
	public virtual void OnInspectorGUI() { }
	public void Repaint() { }
}

public static partial class EditorApplication {
	public static CallbackFunction update { get; set; }
	public static bool isCompiling { get; set; }
	public static bool isPlayingOrWillChangePlaymode { get; set; }
	public static string currentScene { get; set; }
}

public static class EditorGUI {
	public static Enum EnumPopup(Rect position, Enum selected) { return default(Enum); }
	public static Object ObjectField(Rect position, Object obj, Type objType, bool allowSceneObjects) { return default(Object); }
	public static bool EndChangeCheck() { return default(bool); }
	public static bool Toggle(Rect position, bool value, GUIStyle style) { return default(bool); }
	public static float FloatField(Rect position, float value, GUIStyle style) { return default(float); }
	public static float Slider(Rect position, float value, float leftValue, float rightValue) { return default(float); }
	public static int IntField(Rect position, int value, GUIStyle style) { return default(int); }
	public static int IntSlider(Rect position, int value, int leftValue, int rightValue) { return default(int); }
	public static int Popup(Rect position, string label, int selectedIndex, string[] displayedOptions) { return default(int); }
	public static int indentLevel { get; set; }
	public static string TextField(Rect position, string label, string text) { return default(string); }
	public static string TextField(Rect position, string text, GUIStyle style) { return default(string); }
	public static void BeginChangeCheck() { }
	public static void DrawPreviewTexture(Rect position, Texture image) { }
	public static void DrawPreviewTexture(Rect position, Texture image, Material mat, ScaleMode scaleMode) { }
	public static void LabelField(Rect position, string label) { }
	public static void LabelField(Rect position, string label, GUIStyle style) { }
}

public static class EditorGUILayout {
	public static Color ColorField(Color value, params GUILayoutOption[] options) { return default(Color); }
	public static Color ColorField(string label, Color value, params GUILayoutOption[] options) { return default(Color); }
	public static Enum EnumPopup(Enum selected, params GUILayoutOption[] options) { return default(Enum); }
	public static Enum EnumPopup(string label, Enum selected, params GUILayoutOption[] options) { return default(Enum); }
	public static Object ObjectField(Object obj, Type objType, bool allowSceneObjects, params GUILayoutOption[] options) { return default(Object); }
	public static Object ObjectField(string label, Object obj, Type objType, bool allowSceneObjects, params GUILayoutOption[] options) { return default(Object); }
	public static Rect BeginHorizontal(params GUILayoutOption[] options) { return default(Rect); }
	public static Rect BeginVertical(GUIStyle style, params GUILayoutOption[] options) { return default(Rect); }
	public static Rect BeginVertical(params GUILayoutOption[] options) { return default(Rect); }
	public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, params GUILayoutOption[] options) { return default(Vector2); }
	public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return default(Vector2); }
	public static bool BeginFadeGroup(float value) { return default(bool); }
	public static bool Foldout(bool foldout, string content) { return default(bool); }
	public static bool PropertyField(SerializedProperty property, GUIContent label, bool includeChildren, params GUILayoutOption[] options) { return default(bool); }
	public static bool PropertyField(SerializedProperty property, GUIContent label, params GUILayoutOption[] options) { return default(bool); }
	public static bool PropertyField(SerializedProperty property, bool includeChildren, params GUILayoutOption[] options) { return default(bool); }
	public static bool PropertyField(SerializedProperty property, params GUILayoutOption[] options) { return default(bool); }
	public static bool Toggle(bool value, params GUILayoutOption[] options) { return default(bool); }
	public static bool Toggle(string label, bool value, params GUILayoutOption[] options) { return default(bool); }
	public static float FloatField(float value, params GUILayoutOption[] options) { return default(float); }
	public static float Slider(string label, float value, float leftValue, float rightValue, params GUILayoutOption[] options) { return default(float); }
	public static int IntField(string label, int value, params GUILayoutOption[] options) { return default(int); }
	public static int IntSlider(string label, int value, int leftValue, int rightValue, params GUILayoutOption[] options) { return default(int); }
	public static int Popup(string label, int selectedIndex, string[] displayedOptions, params GUILayoutOption[] options) { return default(int); }
	public static string TextArea(string text, GUIStyle style, params GUILayoutOption[] options) { return default(string); }
	public static string TextArea(string text, params GUILayoutOption[] options) { return default(string); }
	public static string TextField(string label, string text, params GUILayoutOption[] options) { return default(string); }
	public static string TextField(string text, params GUILayoutOption[] options) { return default(string); }
	public static void EndFadeGroup() { }
	public static void EndHorizontal() { }
	public static void EndScrollView() { }
	public static void EndVertical() { }
	public static void HelpBox(string message, MessageType type) { }
	public static void LabelField(string label, GUIStyle style, params GUILayoutOption[] options) { }
	public static void LabelField(string label, params GUILayoutOption[] options) { }
	public static void MinMaxSlider(ref float minValue, ref float maxValue, float minLimit, float maxLimit, params GUILayoutOption[] options) { }
	public static void PrefixLabel(GUIContent label, GUIStyle followingStyle, GUIStyle labelStyle) { }
	public static void PrefixLabel(string label) { }
	public static void SelectableLabel(string text, params GUILayoutOption[] options) { }
	public static void Separator() { }
	public static void Space() { }
}

public static class EditorGUIUtility {
	public static Texture2D whiteTexture { get; set; }
	public static bool isProSkin { get; set; }
	public static float labelWidth { get; set; }
	public static float singleLineHeight { get; set; }
	public static void LookLikeControls() { }
}

public static class EditorStyles {
	public static GUIStyle boldLabel { get; set; }
	public static GUIStyle foldout { get; set; }
	public static GUIStyle label { get; set; }
	public static GUIStyle miniButton { get; set; }
	public static GUIStyle miniButtonLeft { get; set; }
	public static GUIStyle miniButtonRight { get; set; }
	public static GUIStyle toolbarDropDown { get; set; }
	public static GUIStyle whiteLabel { get; set; }
	public static GUIStyle whiteLargeLabel { get; set; }
	public static GUIStyle wordWrappedLabel { get; set; }
}

public static class EditorUtility {
	public static bool DisplayDialog(string title, string message, string ok) { return default(bool); }
	public static bool DisplayDialog(string title, string message, string ok, string cancel) { return default(bool); }
	public static string OpenFilePanel(string title, string directory, string extension) { return default(string); }
	public static string SaveFilePanel(string title, string directory, string defaultName, string extension) { return default(string); }
	public static string SaveFolderPanel(string title, string folder, string defaultName) { return default(string); }
	public static void ClearProgressBar() { }
	public static void DisplayProgressBar(string title, string info, float progress) { }
	public static void SetDirty(Object target) { }
	public static void SetSelectedWireframeHidden(Renderer renderer, bool enabled) { }
}

public class EditorWindow : ScriptableObject {
	public static EditorWindow GetWindow(Type t) { return default(EditorWindow); }
	public static EditorWindow GetWindow(Type t, bool utility) { return default(EditorWindow); }
	public static EditorWindow mouseOverWindow { get; set; }
	public Rect position { get; set; }
	public static T GetWindow<T>(bool utility) { return default(T); }
	public static T GetWindow<T>(params Type[] desiredDockNextTo) { return default(T); }
	public Vector2 maxSize { get; set; }
	public Vector2 minSize { get; set; }
	public bool wantsMouseMove { get; set; }
	public string title { get; set; }
	public void BeginWindows() { }
	public void Close() { }
	public void EndWindows() { }
	public void Focus() { }
	public static void FocusWindowIfItsOpen(Type t) { }
	public void RemoveNotification() { }
	public void Repaint() { }
	public void Show() { }
	public void ShowNotification(GUIContent notification) { }
	public void ShowPopup() { }
	public void ShowUtility() { }
}

public partial class GenericMenu {
	public GenericMenu() { }
	public void AddDisabledItem(GUIContent content) { }
	public void AddItem(GUIContent content, bool on, MenuFunction func) { }
	public void AddItem(GUIContent content, bool on, MenuFunction2 func, object userData) { }
	public void AddSeparator(string path) { }
	public void DropDown(Rect position) { }
	public void ShowAsContext() { }
}

public static class HandleUtility {
	public static void AddDefaultControl(int controlID) { }
	public static void Repaint() { }
}

public static class Handles {
	public static Color color { get; set; }
	public static Quaternion RotationHandle(Quaternion rotation, Vector3 position) { return default(Quaternion); }
	public static Vector3 PositionHandle(Vector3 position, Quaternion rotation) { return default(Vector3); }
	public static float RadiusHandle(Quaternion rotation, Vector3 position, float radius) { return default(float); }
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
	public MenuItem(string itemName, bool isValidateFunction, int priority) { }
}

public enum MessageType { Error, Info, Warning }

public partial class SceneView : EditorWindow {
	public Camera camera { get; set; }
	public static OnSceneFunc onSceneGUIDelegate { get; set; }
	public static SceneView currentDrawingSceneView { get; set; }
	public static SceneView lastActiveSceneView { get; set; }
	public bool FrameSelected() { return default(bool); }
	public bool m_SceneLighting { get; set; }
	public static void RepaintAll() { }
}

public static class Selection {
	public static GameObject activeGameObject { get; set; }
	public static GameObject[] gameObjects { get; set; }
	public static Object activeObject { get; set; }
	public static Object[] objects { get; set; }
}

public class SerializedObject {
	public SerializedObject(Object obj) { }
	public SerializedProperty FindProperty(string propertyPath) { return default(SerializedProperty); }
	public bool ApplyModifiedProperties() { return default(bool); }
	public void Update() { }
}

public class SerializedProperty {
	public SerializedObject serializedObject { get; set; }
	public SerializedProperty FindPropertyRelative(string relativePropertyPath) { return default(SerializedProperty); }
	public SerializedProperty GetArrayElementAtIndex(int index) { return default(SerializedProperty); }
	public bool NextVisible(bool enterChildren) { return default(bool); }
	public bool isExpanded { get; set; }
	public int arraySize { get; set; }
	public int depth { get; set; }
	public string name { get; set; }
	public string stringValue { get; set; }
	public void DeleteArrayElementAtIndex(int index) { }
	public void InsertArrayElementAtIndex(int index) { }
}

public enum Tool { Move, None, Rotate, Scale }

public static class Tools {
	public static Tool current { get; set; }
}

public static class Undo {
	public static void RecordObject(Object objectToUndo, string name) { }
	public static void RegisterCreatedObjectUndo(Object objectToUndo, string name) { }
	public static void SetTransformParent(Transform transform, Transform newParent, string name) { }
}

}
namespace UnityEditor
{
public static partial class EditorApplication { public delegate void CallbackFunction(); }
public partial class GenericMenu { public delegate void MenuFunction(); public delegate void MenuFunction2(object userData); }
public partial class SceneView { public delegate void OnSceneFunc(SceneView sceneView); }
}
