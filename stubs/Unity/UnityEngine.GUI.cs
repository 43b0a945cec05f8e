// Stand-in for Unity: IMGUI part of UnityEngine (GUI, GUILayout, styles, Event, Input, Screen). Controls record
// themselves through Imgui (Editor/Imgui.cs) and take the host's scripted input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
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
	/// <summary>
	/// Unity's Use marks the event as EventType.Used; this stub sets it to Ignore, which has no
	/// Used member.
	/// </summary>
	public void Use() { type = EventType.Ignore; }
}

public enum EventType { ContextClick, DragExited, DragPerform, DragUpdated, Ignore, KeyDown, Layout, MouseDown, MouseDrag, MouseMove, MouseUp, Repaint, ScrollWheel, ValidateCommand, layout = Layout, mouseDown = MouseDown, repaint = Repaint }

public enum FocusType { Passive }

public enum FontStyle { Bold }

public static partial class GUI {
	static GUISkin _skin;
	static bool _enabled = true;
	public static Color color { get; set; }
	public static Color contentColor { get; set; }
	public static GUISkin skin { get { return _skin ?? (_skin = new GUISkin()); } set { _skin = value; } }
	/// <summary>
	/// The style argument is ignored here and in the other GUI controls; Unity draws with the given
	/// style.
	/// </summary>
	public static bool Button(Rect position, GUIContent content, GUIStyle style) { return Imgui.Button("Button", Imgui.Tipped(content), Imgui.R(position)); }
	public static bool Button(Rect position, string text, GUIStyle style) { return Imgui.Button("Button", text, Imgui.R(position)); }
	public static bool Toggle(Rect position, bool value, GUIContent content, GUIStyle style) { return Imgui.Toggle("Toggle", value, Imgui.Tipped(content), Imgui.R(position)); }
	public static bool changed { get; set; }
	public static bool enabled { get { return _enabled; } set { _enabled = value; } }
	public static string tooltip { get; set; }
	public static void BeginGroup(Rect position) { Imgui.BeginClip(position); }
	public static void Box(Rect position, GUIContent content) { Imgui.Label("Box", Imgui.Tipped(content), Imgui.R(position)); }
	public static void Box(Rect position, GUIContent content, GUIStyle style) { Imgui.Label("Box", Imgui.Tipped(content), Imgui.R(position)); }
	public static void Box(Rect position, Texture image, GUIStyle style) { Imgui.Label("Box", "", Imgui.R(position)); }
	public static void Box(Rect position, string text) { Imgui.Label("Box", text, Imgui.R(position)); }
	public static void Box(Rect position, string text, GUIStyle style) { Imgui.Label("Box", text, Imgui.R(position)); }
	public static void EndGroup() { Imgui.EndClip(); }
	/// <summary>
	/// Unity moves keyboard focus to the control with this name; the stub ignores the name and only
	/// clears keyboardControl.
	/// </summary>
	public static void FocusControl(string name) { GUIUtility.keyboardControl = 0; }
	public static void Label(Rect position, string text, GUIStyle style) { Imgui.Label("Label", text, Imgui.R(position)); }
	/// <summary>
	/// Does nothing in this stub, so FocusControl has no name to match; Unity gives the next
	/// control this name.
	/// </summary>
	public static void SetNextControlName(string name) { }
}

public class GUIContent {
	internal string text, tooltip;
	internal Texture image;
	public static GUIContent none { get { return new GUIContent(""); } }
	public GUIContent(Texture image) { this.image = image; }
	public GUIContent(Texture image, string tooltip) { this.image = image; this.tooltip = tooltip; }
	public GUIContent(string text) { this.text = text; }
	public GUIContent(string text, string tooltip) { this.text = text; this.tooltip = tooltip; }
}

public static class GUILayout {
	static GUILayoutOption O(GUILayoutOption.K k, float v) { return new GUILayoutOption { kind = k, value = v }; }
	public static GUILayoutOption ExpandHeight(bool expand) { return O(GUILayoutOption.K.ExpandHeight, expand ? 1 : 0); }
	public static GUILayoutOption ExpandWidth(bool expand) { return O(GUILayoutOption.K.ExpandWidth, expand ? 1 : 0); }
	public static GUILayoutOption Height(float height) { return O(GUILayoutOption.K.Height, height); }
	public static GUILayoutOption MaxWidth(float maxWidth) { return O(GUILayoutOption.K.MaxWidth, maxWidth); }
	public static GUILayoutOption MinWidth(float minWidth) { return O(GUILayoutOption.K.MinWidth, minWidth); }
	public static GUILayoutOption Width(float width) { return O(GUILayoutOption.K.Width, width); }
	public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options) {
		Imgui.Label("Window", text, Imgui.R(screenRect));
		Imgui.BeginArea(screenRect);
		// The window function runs at once and the rectangle comes back unchanged, so the window
		// cannot be dragged or resized here as it can in Unity.
		try { func(id); } finally { Imgui.EndArea(); }
		return screenRect;
	}
	static bool B(string text, GUIStyle style, GUILayoutOption[] o) { return Imgui.Button("Button", text, Imgui.Place(o, style, Imgui.NatW(text), 20)); }
	public static bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { return B(Imgui.Tipped(content), style, options); }
	public static bool Button(GUIContent content, params GUILayoutOption[] options) { return B(Imgui.Tipped(content), null, options); }
	public static bool Button(Texture image, GUIStyle style, params GUILayoutOption[] options) { return B("", style, options); }
	public static bool Button(Texture image, params GUILayoutOption[] options) { return B("", null, options); }
	public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return B(text, style, options); }
	public static bool Button(string text, params GUILayoutOption[] options) { return B(text, null, options); }
	public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options) { return Imgui.Toggle("Toggle", value, text, Imgui.Place(options, style, Imgui.NatW(text) + 16, 18)); }
	// an icon-only item is named by its texture's name
	public static int Toolbar(int selected, GUIContent[] contents, params GUILayoutOption[] options) { return Toolbar(selected, contents.Select(c => c != null && string.IsNullOrEmpty(c.text) && c.image != null ? c.image.name : Imgui.Txt(c)).ToArray(), options); }
	public static int Toolbar(int selected, string[] texts, params GUILayoutOption[] options) { return Imgui.Toolbar(selected, texts, Imgui.Place(options, null, texts.Sum(t => Imgui.NatW(t)), 20)); }
	public static void BeginArea(Rect screenRect) { Imgui.BeginArea(screenRect); }
	public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { Imgui.BeginGroup(true, style, options); }
	public static void BeginHorizontal(params GUILayoutOption[] options) { Imgui.BeginGroup(true, null, options); }
	public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { Imgui.BeginGroup(false, style, options); }
	public static void BeginVertical(params GUILayoutOption[] options) { Imgui.BeginGroup(false, null, options); }
	public static void Box(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { Box(Imgui.Txt(content), style, options); }
	public static void Box(string text, GUIStyle style, params GUILayoutOption[] options) { Imgui.Label("Box", text, Imgui.Place(options, style, Imgui.NatW(text), 22)); }
	public static void EndArea() { Imgui.EndArea(); }
	public static void EndHorizontal() { Imgui.EndGroup(); }
	public static void EndVertical() { Imgui.EndGroup(); }
	/// <summary>
	/// Empty in this stub, so no stretching space is added, while in Unity it takes up the free
	/// room in the group.
	/// </summary>
	public static void FlexibleSpace() { }
	public static void Label(GUIContent content, params GUILayoutOption[] options) { Label(Imgui.Txt(content), options); }
	public static void Label(string text, params GUILayoutOption[] options) { Imgui.Label("Label", text, Imgui.Place(options, null, Imgui.NatW(text), 18)); }
	public static void Space(float pixels) { Imgui.Space(pixels); }
}

public class GUILayoutOption {
	internal enum K { Width, Height, MinWidth, MaxWidth, ExpandWidth, ExpandHeight }
	internal K kind;
	internal float value;
}

public static class GUILayoutUtility {
	public static Rect GetLastRect() { return Imgui.ToRect(Imgui.LastRect); }
	public static Rect GetRect(GUIContent content, GUIStyle style) { return GetRect(content, style, null); }
	public static Rect GetRect(GUIContent content, GUIStyle style, params GUILayoutOption[] options) {
		Vector2 s = (style ?? new GUIStyle()).CalcSize(content);
		return Imgui.ToRect(Imgui.Place(options, style, s.x, s.y));
	}
}

public class GUISkin : ScriptableObject {
	GUIStyle _box = new GUIStyle { name = "box" }, _button = new GUIStyle { name = "button" }, _label = new GUIStyle { name = "label" };
	GUIStyle _textArea = new GUIStyle { name = "textarea" }, _toggle = new GUIStyle { name = "toggle" };
	public GUIStyle FindStyle(string styleName) {
		GUIStyle s = (customStyles ?? new GUIStyle[0]).FirstOrDefault(x => x != null && x.name == styleName);
		System.Reflection.PropertyInfo p = GetType().GetProperty(styleName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.IgnoreCase);
		// Unity's FindStyle returns null for an unknown name; this stub never returns null and
		// makes a new style with that name instead.
		return s ?? (p != null && p.PropertyType == typeof(GUIStyle) ? (GUIStyle)p.GetValue(this) : new GUIStyle { name = styleName });
	}
	// the other built-in styles, found by name like the ones above
	public GUIStyle textField { get; set; } = new GUIStyle { name = "textfield" };
	public GUIStyle window { get; set; } = new GUIStyle { name = "window" };
	public GUIStyle scrollView { get; set; } = new GUIStyle { name = "scrollview" };
	public GUIStyle horizontalSlider { get; set; } = new GUIStyle { name = "horizontalslider" };
	public GUIStyle horizontalSliderThumb { get; set; } = new GUIStyle { name = "horizontalsliderthumb" };
	public GUIStyle verticalSlider { get; set; } = new GUIStyle { name = "verticalslider" };
	public GUIStyle verticalSliderThumb { get; set; } = new GUIStyle { name = "verticalsliderthumb" };
	public GUIStyle horizontalScrollbar { get; set; } = new GUIStyle { name = "horizontalscrollbar" };
	public GUIStyle horizontalScrollbarThumb { get; set; } = new GUIStyle { name = "horizontalscrollbarthumb" };
	public GUIStyle horizontalScrollbarLeftButton { get; set; } = new GUIStyle { name = "horizontalscrollbarleftbutton" };
	public GUIStyle horizontalScrollbarRightButton { get; set; } = new GUIStyle { name = "horizontalscrollbarrightbutton" };
	public GUIStyle verticalScrollbar { get; set; } = new GUIStyle { name = "verticalscrollbar" };
	public GUIStyle verticalScrollbarThumb { get; set; } = new GUIStyle { name = "verticalscrollbarthumb" };
	public GUIStyle verticalScrollbarUpButton { get; set; } = new GUIStyle { name = "verticalscrollbarupbutton" };
	public GUIStyle verticalScrollbarDownButton { get; set; } = new GUIStyle { name = "verticalscrollbardownbutton" };
	public GUIStyle GetStyle(string styleName) { return FindStyle(styleName); }
	public GUIStyle box { get { return _box; } set { _box = value; } }
	public GUIStyle button { get { return _button; } set { _button = value; } }
	public GUIStyle label { get { return _label; } set { _label = value; } }
	public GUIStyle textArea { get { return _textArea; } set { _textArea = value; } }
	public GUIStyle toggle { get { return _toggle; } set { _toggle = value; } }
	public GUIStyle[] customStyles { get; set; }
}

public class GUIStyle {
	public FontStyle fontStyle { get; set; }
	public GUIStyle() { }
	public GUIStyle(GUIStyle other) {
		if (other == null) return;
		fontStyle = other.fontStyle; active = other.active; normal = other.normal; border = other.border; margin = other.margin;
		overflow = other.overflow; padding = other.padding; alignment = other.alignment; richText = other.richText;
		stretchHeight = other.stretchHeight; stretchWidth = other.stretchWidth; wordWrap = other.wordWrap;
		fixedHeight = other.fixedHeight; fixedWidth = other.fixedWidth; fontSize = other.fontSize; name = other.name;
	}
	public static implicit operator GUIStyle(string str) { return GUI.skin.GetStyle(str); }
	public GUIStyleState active { get; set; } = new GUIStyleState();
	public GUIStyleState normal { get; set; } = new GUIStyleState();
	public RectOffset border { get; set; } = new RectOffset(0, 0, 0, 0);
	public RectOffset margin { get; set; } = new RectOffset(0, 0, 0, 0);
	public RectOffset overflow { get; set; } = new RectOffset(0, 0, 0, 0);
	public RectOffset padding { get; set; } = new RectOffset(0, 0, 0, 0);
	public TextAnchor alignment { get; set; }
	public Vector2 CalcSize(GUIContent content) {
		string t = Imgui.Txt(content);
		// Unity measures the text with the style's font and padding; here the height is a fixed 18
		// unless fixedHeight is set, and the width comes from Imgui.NatW.
		return Imgui.V2(fixedWidth > 0 ? fixedWidth : Imgui.NatW(t), fixedHeight > 0 ? fixedHeight : 18);
	}
	public bool richText { get; set; }
	public bool stretchHeight { get; set; }
	public bool stretchWidth { get; set; }
	public bool wordWrap { get; set; }
	public float CalcHeight(GUIContent content, float width) {
		if (fixedHeight > 0) return fixedHeight;
		float w = Imgui.NatW(Imgui.Txt(content));
		return 16f * (wordWrap && width > 0 ? (float)Math.Max(1, Math.Ceiling(w / width)) : 1f) + 2;
	}
	public float fixedHeight { get; set; }
	public float fixedWidth { get; set; }
	public int fontSize { get; set; }
	public string name { get; set; }
	/// <summary>
	/// Empty in this stub: nothing is drawn, unlike Unity, which paints the style.
	/// </summary>
	public void Draw(Rect position, bool isHover, bool isActive, bool on, bool hasKeyboardFocus) { }
}

public class GUIStyleState {
	public Color textColor { get; set; }
	public Texture2D background { get; set; }
}

public static class GUIUtility {
	public static Vector2 GUIToScreenPoint(Vector2 guiPoint) { return Imgui.ToScreen(guiPoint); }
	public static int GetControlID(FocusType focus) { return ++Imgui.ControlIds; }
	public static int keyboardControl { get; set; }
}

public static class Input {
	public static bool GetMouseButtonDown(int button) { return Imgui.MouseDownButton == button; }
}

public enum KeyCode { G, LeftAlt, LeftControl, LeftShift, RightAlt, RightControl, RightShift }

public class RectOffset {
	/// <summary>
	/// In Unity left, right and bottom are public properties; here they are internal fields, so
	/// outside code can reach only top.
	/// </summary>
	internal int left, right, bottom;
	public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
	public int top { get; set; }
}

public struct Resolution {
	int h;
	public int height { get { return h; } set { h = value; } }
}

public enum ScaleMode { ScaleToFit }

public static class Screen {
	public static Resolution currentResolution { get; set; } = new Resolution { height = 1080 };
	/// <summary>
	/// Unity's Screen.width and height are read-only and report the real screen; here they are
	/// settable and start at 1920 by 1080.
	/// </summary>
	public static int height { get; set; } = 1080;
	public static int width { get; set; } = 1920;
}

public enum TextAnchor { MiddleCenter, MiddleLeft }

public static partial class GUI { public delegate void WindowFunction(int id); }
}
