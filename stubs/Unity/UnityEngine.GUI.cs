// Stand-in for Unity: IMGUI part of UnityEngine
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;

namespace UnityEngine
{
public class Event {
	public static Event current { get; set; }
	public EventType rawType { get; set; }
	public EventType type { get; set; }
	public KeyCode keyCode { get; set; }
	public Vector2 delta { get; set; }
	public Vector2 mousePosition { get; set; }
	public bool alt { get; set; }
	public bool control { get; set; }
	public bool shift { get; set; }
	public int button { get; set; }
	public string commandName { get; set; }
	public void Use() { }
}

public enum EventType { ContextClick, DragExited, DragPerform, DragUpdated, Ignore, KeyDown, Layout, MouseDown, MouseDrag, MouseMove, MouseUp, Repaint, ScrollWheel, ValidateCommand, layout, mouseDown, repaint }

public enum FocusType { Passive }

public enum FontStyle { Bold }

public static partial class GUI {
	public static Color color { get; set; }
	public static Color contentColor { get; set; }
	public static GUISkin skin { get; set; }
	public static bool Button(Rect position, GUIContent content, GUIStyle style) { return default(bool); }
	public static bool Button(Rect position, string text, GUIStyle style) { return default(bool); }
	public static bool Toggle(Rect position, bool value, GUIContent content, GUIStyle style) { return default(bool); }
	public static bool changed { get; set; }
	public static bool enabled { get; set; }
	public static string tooltip { get; set; }
	public static void BeginGroup(Rect position) { }
	public static void Box(Rect position, GUIContent content) { }
	public static void Box(Rect position, GUIContent content, GUIStyle style) { }
	public static void Box(Rect position, Texture image, GUIStyle style) { }
	public static void Box(Rect position, string text) { }
	public static void Box(Rect position, string text, GUIStyle style) { }
	public static void EndGroup() { }
	public static void FocusControl(string name) { }
	public static void Label(Rect position, string text, GUIStyle style) { }
	public static void SetNextControlName(string name) { }
}

public class GUIContent {
	public static GUIContent none { get; set; }
	public GUIContent(Texture image) { }
	public GUIContent(Texture image, string tooltip) { }
	public GUIContent(string text) { }
	public GUIContent(string text, string tooltip) { }
}

public static class GUILayout {
	public static GUILayoutOption ExpandHeight(bool expand) { return default(GUILayoutOption); }
	public static GUILayoutOption ExpandWidth(bool expand) { return default(GUILayoutOption); }
	public static GUILayoutOption Height(float height) { return default(GUILayoutOption); }
	public static GUILayoutOption MaxWidth(float maxWidth) { return default(GUILayoutOption); }
	public static GUILayoutOption MinWidth(float minWidth) { return default(GUILayoutOption); }
	public static GUILayoutOption Width(float width) { return default(GUILayoutOption); }
	public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options) { return default(Rect); }
	public static bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { return default(bool); }
	public static bool Button(GUIContent content, params GUILayoutOption[] options) { return default(bool); }
	public static bool Button(Texture image, GUIStyle style, params GUILayoutOption[] options) { return default(bool); }
	public static bool Button(Texture image, params GUILayoutOption[] options) { return default(bool); }
	public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return default(bool); }
	public static bool Button(string text, params GUILayoutOption[] options) { return default(bool); }
	public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options) { return default(bool); }
	public static int Toolbar(int selected, GUIContent[] contents, params GUILayoutOption[] options) { return default(int); }
	public static int Toolbar(int selected, string[] texts, params GUILayoutOption[] options) { return default(int); }
	public static void BeginArea(Rect screenRect) { }
	public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { }
	public static void BeginHorizontal(params GUILayoutOption[] options) { }
	public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { }
	public static void BeginVertical(params GUILayoutOption[] options) { }
	public static void Box(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { }
	public static void Box(string text, GUIStyle style, params GUILayoutOption[] options) { }
	public static void EndArea() { }
	public static void EndHorizontal() { }
	public static void EndVertical() { }
	public static void FlexibleSpace() { }
	public static void Label(GUIContent content, params GUILayoutOption[] options) { }
	public static void Label(string text, params GUILayoutOption[] options) { }
	public static void Space(float pixels) { }
}

public class GUILayoutOption {
}

public static class GUILayoutUtility {
	public static Rect GetLastRect() { return default(Rect); }
	public static Rect GetRect(GUIContent content, GUIStyle style) { return default(Rect); }
	public static Rect GetRect(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { return default(Rect); }
}

public class GUISkin : ScriptableObject {
	public GUIStyle FindStyle(string styleName) { return default(GUIStyle); }
	public GUIStyle GetStyle(string styleName) { return default(GUIStyle); }
	public GUIStyle box { get; set; }
	public GUIStyle button { get; set; }
	public GUIStyle label { get; set; }
	public GUIStyle textArea { get; set; }
	public GUIStyle toggle { get; set; }
	public GUIStyle[] customStyles { get; set; }
}

public class GUIStyle {
	public FontStyle fontStyle { get; set; }
	public GUIStyle() { }
	public GUIStyle(GUIStyle other) { }
	public static implicit operator GUIStyle(string str) { return default(GUIStyle); }
	public GUIStyleState active { get; set; }
	public GUIStyleState normal { get; set; }
	public RectOffset border { get; set; }
	public RectOffset margin { get; set; }
	public RectOffset overflow { get; set; }
	public RectOffset padding { get; set; }
	public TextAnchor alignment { get; set; }
	public Vector2 CalcSize(GUIContent content) { return default(Vector2); }
	public bool richText { get; set; }
	public bool stretchHeight { get; set; }
	public bool stretchWidth { get; set; }
	public bool wordWrap { get; set; }
	public float CalcHeight(GUIContent content, float width) { return default(float); }
	public float fixedHeight { get; set; }
	public float fixedWidth { get; set; }
	public int fontSize { get; set; }
	public string name { get; set; }
	public void Draw(Rect position, bool isHover, bool isActive, bool on, bool hasKeyboardFocus) { }
}

public class GUIStyleState {
	public Color textColor { get; set; }
	public Texture2D background { get; set; }
}

public static class GUIUtility {
	public static Vector2 GUIToScreenPoint(Vector2 guiPoint) { return default(Vector2); }
	public static int GetControlID(FocusType focus) { return default(int); }
	public static int keyboardControl { get; set; }
}

public static class Input {
	public static bool GetMouseButtonDown(int button) { return default(bool); }
}

public enum KeyCode { G, LeftAlt, LeftControl, LeftShift, RightAlt, RightControl, RightShift }

public class RectOffset {
	public RectOffset(int left, int right, int top, int bottom) { }
	public int top { get; set; }
}

public struct Resolution {
	public int height { get { return default(int); } set { } }
}

public enum ScaleMode { ScaleToFit }

public static class Screen {
	public static Resolution currentResolution { get; set; }
	public static int height { get; set; }
	public static int width { get; set; }
}

public enum TextAnchor { MiddleCenter, MiddleLeft }

public static partial class GUI { public delegate void WindowFunction(int id); }
}
