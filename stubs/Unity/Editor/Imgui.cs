// Stand-in for Unity: the IMGUI machinery behind GUI/GUILayout/EditorGUI/EditorGUILayout. Every control records one
// line (kind, text, value, rect) in the current window's frame; GUILayout rects come from simple stacking; the host's
// scripted input (click, context click, value set, drop) is handed to the control it targets.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
internal class GuiControl
{
	public string Kind, Text, Value, Hint;
	public string[] Options;
	public float X, Y, W, H;
	public bool Enabled = true;
	public bool Clickable { get { return Kind == "Button" || Kind == "Toggle" || Kind == "Foldout" || Kind == "Toolbar"; } }
	public string Line(int n)
	{
		string s = "#" + n + " " + Kind + " \"" + Text + "\"";
		if (Options != null && Kind == "Toolbar") s += " [" + string.Join("|", Options) + "]";
		if (Value != null) s += " = " + Value;
		return Enabled ? s : s + " (disabled)";
	}
}

internal class GuiInput
{
	public string Action;
	public int Index = -1, Option = -1;
	public string Value;
	public Event Event;
}

internal class GuiWindow
{
	public string Title;
	public Action Draw;
	public object Owner;
	public float Width = 400, Height = 600, ScreenX, ScreenY;
	public List<GuiControl> Last = new List<GuiControl>(), Cur = new List<GuiControl>();
	public Dictionary<int, float[]> GroupRects = new Dictionary<int, float[]>();
}

internal static class Imgui
{
	class Group { public float X, Y, W, Cx, Cy, MaxH, Ox, Oy; public float? FixedH; public bool Horiz, Area; public int Index; }

	internal static GuiWindow Win;
	internal static GuiInput Input;
	internal static int MouseDownButton = -1;
	static Stack<Group> groups = new Stack<Group>();
	static Stack<bool> changeChecks = new Stack<bool>();
	static Stack<Rect> clips = new Stack<Rect>();
	static float offX, offY;
	static int groupCounter;
	internal static int ControlIds;
	internal static float[] LastRect = new float[4];
	static readonly GuiWindow scratch = new GuiWindow();

	internal static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

	internal static void Begin(GuiWindow w)
	{
		Win = w;
		w.Cur = new List<GuiControl>();
		groups.Clear();
		changeChecks.Clear();
		clips.Clear();
		groups.Push(new Group { W = w.Width, Area = true });
		offX = offY = 0;
		groupCounter = 0;
		ControlIds = 0;
		GUI.enabled = true;
		GUI.changed = false;
		GUI.color = Color.white;
		UnityEditor.EditorGUI.indentLevel = 0;
	}

	internal static void End(GuiWindow w)
	{
		if (Event.current != null && Event.current.type == EventType.Repaint) w.Last = w.Cur;
		Win = null;
	}

	static GuiWindow W { get { return Win ?? scratch; } }
	static Group G { get { if (groups.Count == 0) groups.Push(new Group { W = 400, Area = true }); return groups.Peek(); } }

	// ---- layout ----
	static float? Opt(GUILayoutOption[] o, GUILayoutOption.K k)
	{
		if (o == null) return null;
		foreach (GUILayoutOption x in o) if (x != null && x.kind == k) return x.value;
		return null;
	}

	internal static float NatW(string text) { return 7f * (text ?? "").Length + 12f; }

	internal static float[] Place(GUILayoutOption[] o, GUIStyle s, float natW, float natH)
	{
		Group g = G;
		float? fw = Opt(o, GUILayoutOption.K.Width) ?? (s != null && s.fixedWidth > 0 ? s.fixedWidth : (float?)null);
		float h = Opt(o, GUILayoutOption.K.Height) ?? (s != null && s.fixedHeight > 0 ? s.fixedHeight : natH);
		float? max = Opt(o, GUILayoutOption.K.MaxWidth);
		bool expand = (Opt(o, GUILayoutOption.K.ExpandWidth) ?? 1) != 0;
		float x, y, w;
		if (g.Horiz)
		{
			w = fw ?? natW;
			if (max.HasValue) w = Math.Min(w, max.Value);
			x = g.Cx; y = g.Y; g.Cx += w + 4; g.MaxH = Math.Max(g.MaxH, h);
		}
		else
		{
			float ind = UnityEditor.EditorGUI.indentLevel * 15f;
			w = fw ?? (expand ? g.W - ind : Math.Min(natW, g.W - ind));
			if (max.HasValue) w = Math.Min(w, max.Value);
			x = g.X + ind; y = g.Cy; g.Cy += h + 2;
		}
		return LastRect = new[] { x, y, Math.Max(w, 0), h };
	}

	internal static void Space(float px)
	{
		if (G.Horiz) G.Cx += px; else G.Cy += px;
	}

	internal static Rect BeginGroup(bool horiz, GUIStyle s, GUILayoutOption[] o)
	{
		Group p = G;
		float? fw = Opt(o, GUILayoutOption.K.Width);
		float x, y, w;
		if (p.Horiz) { x = p.Cx; y = p.Y; w = fw ?? Math.Max(50, p.X + p.W - p.Cx); }
		else { float ind = UnityEditor.EditorGUI.indentLevel * 15f; x = p.X + ind; y = p.Cy; w = fw ?? p.W - ind; }
		Group g = new Group { X = x, Y = y, W = w, Cx = x, Cy = y, Horiz = horiz, Index = groupCounter++, FixedH = Opt(o, GUILayoutOption.K.Height) };
		groups.Push(g);
		float[] r;
		if (!W.GroupRects.TryGetValue(g.Index, out r)) r = new[] { x, y, w, 0f };
		return ToRect(r);
	}

	internal static void EndGroup()
	{
		if (groups.Count < 2 || G.Area) return;
		Group g = groups.Pop();
		float w = g.Horiz ? Math.Max(0, g.Cx - g.X - 4) : g.W;
		float h = g.FixedH ?? (g.Horiz ? g.MaxH : Math.Max(0, g.Cy - g.Y - 2));
		W.GroupRects[g.Index] = LastRect = new[] { g.X, g.Y, w, h };
		Group p = G;
		if (p.Horiz) { p.Cx += w + 4; p.MaxH = Math.Max(p.MaxH, h); } else p.Cy += h + 2;
	}

	internal static void BeginArea(Rect r)
	{
		groups.Push(new Group { W = r.width, Area = true, Ox = r.x, Oy = r.y, Index = groupCounter++ });
		offX += r.x; offY += r.y;
		MoveMouse(-r.x, -r.y);
	}

	internal static void EndArea()
	{
		while (groups.Count > 1 && !G.Area) groups.Pop();
		if (groups.Count < 2) return;
		Group g = groups.Pop();
		offX -= g.Ox; offY -= g.Oy;
		MoveMouse(g.Ox, g.Oy);
	}

	// GUI.BeginGroup: moves drawing and the mouse into the rect, GUILayout goes on in the enclosing layout group
	internal static void BeginClip(Rect r)
	{
		clips.Push(r);
		offX += r.x; offY += r.y;
		MoveMouse(-r.x, -r.y);
	}

	internal static void EndClip()
	{
		if (clips.Count == 0) return;
		Rect r = clips.Pop();
		offX -= r.x; offY -= r.y;
		MoveMouse(r.x, r.y);
	}

	static void MoveMouse(float dx, float dy)
	{
		Event e = Event.current;
		if (e != null) e.mousePosition = V2(e.mousePosition.x + dx, e.mousePosition.y + dy);
	}

	internal static Vector2 ToScreen(Vector2 p) { return V2(p.x + offX + W.ScreenX, p.y + offY + W.ScreenY); }

	// ---- recording ----
	internal static float[] R(Rect r) { return new[] { r.x, r.y, r.width, r.height }; }
	internal static Rect ToRect(float[] r) { return new Rect(r[0], r[1], r[2], r[3]); }
	internal static Vector2 V2(float x, float y) { Vector2 v = new Vector2(x, y); v.x = x; v.y = y; return v; }
	internal static string Txt(GUIContent c) { return c == null ? "" : (c.text ?? ""); }

	internal static GuiControl Rec(string kind, string text, string value, float[] r)
	{
		List<GuiControl> cur = W.Cur;
		GuiControl c = new GuiControl { Kind = kind, Text = text ?? "", Value = value, X = r[0] + offX, Y = r[1] + offY, W = r[2], H = r[3], Enabled = GUI.enabled };
		if (c.Text == "" && cur.Count > 0 && cur[cur.Count - 1].Kind == "Label") c.Hint = cur[cur.Count - 1].Text;
		cur.Add(c);
		return c;
	}

	static bool Targeted(GuiControl c, string action)
	{
		return Input != null && Win != null && Input.Action == action && Input.Index == Win.Cur.Count - 1
			&& ReferenceEquals(Event.current, Input.Event) && c.Enabled && Win.Cur[Win.Cur.Count - 1] == c;
	}

	internal static bool Clicked(GuiControl c)
	{
		if (!Targeted(c, "click") || Event.current.type != EventType.MouseUp) return false;
		Event.current.Use();
		GUI.changed = true;
		return true;
	}

	internal static string SetValue(GuiControl c)
	{
		return Targeted(c, "set") ? Input.Value : null;
	}

	internal static bool Dropped(GuiControl c)
	{
		return Targeted(c, "drop") && Event.current.type == EventType.DragPerform;
	}

	internal static bool Button(string kind, string text, float[] r)
	{
		return Clicked(Rec(kind, text, null, r));
	}

	internal static void Label(string kind, string text, float[] r) { Rec(kind, text, null, r); }

	internal static bool Toggle(string kind, bool value, string text, float[] r)
	{
		GuiControl c = Rec(kind, text, value ? "true" : "false", r);
		if (Clicked(c)) return !value;
		string s = SetValue(c);
		if (s == null) return value;
		GUI.changed = true;
		return s.Trim().ToLowerInvariant() == "true" || s.Trim() == "1";
	}

	internal static int Toolbar(int selected, string[] texts, float[] r)
	{
		GuiControl c = Rec("Toolbar", "", selected >= 0 && selected < texts.Length ? texts[selected] : selected.ToString(Inv), r);
		c.Options = texts;
		if (Clicked(c) && Input.Option >= 0) return Input.Option;
		string s = SetValue(c);
		if (s == null) return selected;
		int i = Array.IndexOf(texts, s);
		if (i < 0 && !int.TryParse(s, out i)) return selected;
		GUI.changed = true;
		return i;
	}

	internal static T Field<T>(string kind, string label, T value, string shown, float[] r, Func<string, T> parse, string[] options = null)
	{
		GuiControl c = Rec(kind, label, shown ?? Fmt(value), r);
		c.Options = options;
		string s = SetValue(c);
		if (s == null) return value;
		try
		{
			T v = parse(s);
			GUI.changed = true;
			return v;
		}
		catch (Exception)
		{
			Console.Out.WriteLine("Cannot set " + kind + " to '" + s + "'");
			return value;
		}
	}

	internal static float ParseF(string s) { return float.Parse(s.Trim(), NumberStyles.Float, Inv); }
	internal static int ParseI(string s) { return int.Parse(s.Trim(), NumberStyles.Integer, Inv); }

	internal static Color ParseColor(string s)
	{
		float[] f = s.Split(',').Select(ParseF).ToArray();
		Color c = new Color();
		c.r = f[0]; c.g = f[1]; c.b = f[2]; c.a = f.Length > 3 ? f[3] : 1f;
		return c;
	}

	internal static int Popup(string label, int selected, string[] options, float[] r)
	{
		return Field("Popup", label, selected, selected >= 0 && selected < options.Length ? options[selected] : "", r, s =>
		{
			int i = Array.IndexOf(options, s);
			return i >= 0 ? i : ParseI(s);
		}, options);
	}

	internal static Enum EnumPopup(string label, Enum selected, float[] r)
	{
		Type t = selected.GetType();
		return Field("EnumPopup", label, selected, selected.ToString(), r, s => (Enum)Enum.Parse(t, s.Trim().Replace(' ', '_'), true), Enum.GetNames(t));
	}

	internal static Object ObjectField(string label, Object obj, Type type, float[] r)
	{
		Object v = Field("ObjectField", label, obj, null, r, s => UnityEditor.EditorHost.ResolveObject(s, type));
		GuiControl c = Win != null && Win.Cur.Count > 0 ? Win.Cur[Win.Cur.Count - 1] : null;
		if (c != null && Dropped(c))
		{
			foreach (Object o in UnityEditor.DragAndDrop.objectReferences)
			{
				Object m = UnityEditor.EditorHost.Match(o, type);
				if (UnityEditor.EngineLink.Alive(m)) { GUI.changed = true; Event.current.Use(); return m; }
			}
		}
		return v;
	}

	internal static void BeginChangeCheck() { changeChecks.Push(GUI.changed); GUI.changed = false; }
	internal static bool EndChangeCheck()
	{
		bool c = GUI.changed;
		GUI.changed = c || (changeChecks.Count > 0 && changeChecks.Pop());
		return c;
	}

	internal static string Fmt(object v)
	{
		if (v == null) return "None";
		if (v is Object) return UnityEditor.EngineLink.Alive((Object)v) ? ((Object)v).name : "None";
		if (v is string) return (string)v;
		if (v is bool) return (bool)v ? "true" : "false";
		if (v is float) return ((float)v).ToString("0.###", Inv);
		if (v is double) return ((double)v).ToString("0.###", Inv);
		if (v is IFormattable && (v.GetType().IsPrimitive || v is Enum || v is decimal)) return ((IFormattable)v).ToString(null, Inv);
		if (v is System.Collections.IList)
		{
			System.Collections.IList l = (System.Collections.IList)v;
			List<string> parts = new List<string>();
			for (int i = 0; i < l.Count && i < 8; i++) parts.Add(Fmt(l[i]));
			if (l.Count > 8) parts.Add("… " + l.Count + " items");
			return "[" + string.Join(", ", parts) + "]";
		}
		Type t = v.GetType();
		if (t.IsValueType && t.Namespace == "UnityEngine")
		{
			var fs = t.GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance).OrderBy(f => "xyzwrgba".IndexOf(f.Name[0]) + (f.Name.Length > 1 ? 9 : 0));
			return "(" + string.Join(", ", fs.Select(f => Fmt(f.GetValue(v)))) + ")";
		}
		return v.ToString();
	}
}
}
