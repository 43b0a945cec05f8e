// Stand-in for the Unity Editor application: runs the editor frame loop (windows, Inspector of the selection, scene view,
// EditorApplication.update, engine frame) and the host commands of DESIGN.md. The console host (stubs/UnityEditorHost)
// and the tests drive it through Execute/Run.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
internal static class EditorHost
{
	static Queue<bool> answers = new Queue<bool>();
	static Queue<string> paths = new Queue<string>();
	static GuiWindow inspector = new GuiWindow { Title = "Inspector" };
	static GuiWindow sceneGui = new GuiWindow { Title = "Scene", Width = 1000, Height = 1000 };
	static List<Editor> editors = new List<Editor>();
	static SceneView sceneView;
	static Dictionary<Type, Type> customEditors;
	static GuiWindow pointerWin;   // the mouse rests where the last pointer input went (hover)
	static float[] pointer;
	static GuiWindow shownWin;   // "#n" counts in the window last shown by title

	internal static void Print(string s) { Console.Out.WriteLine(s); }

	// runs the lines of a script and returns everything printed meanwhile (host lines and Debug.Log lines)
	internal static string Run(string script)
	{
		TextWriter old = Console.Out;
		StringWriter sw = new StringWriter();
		Console.SetOut(sw);
		try { foreach (string l in script.Split('\n')) if (!Execute(l)) break; }
		finally { Console.SetOut(old); }
		return sw.ToString();
	}

	// one command line; false on quit
	internal static bool Execute(string line)
	{
		line = line.Trim();
		if (line.Length == 0 || line.StartsWith("#") || line.StartsWith("//")) return true;
		int sp = line.IndexOf(' ');
		string cmd = sp < 0 ? line : line.Substring(0, sp), arg = sp < 0 ? "" : line.Substring(sp + 1).Trim();
		try
		{
			switch (cmd)
			{
				case "quit": return false;
				case "menu": Menu(arg); break;
				case "frame": for (int i = arg == "" ? 1 : int.Parse(arg); i > 0; i--) Frame(null); break;
				case "show": Show(arg); break;
				case "click":
				case "rightclick": Frame(() => Dispatch(cmd, arg, null)); break;
				case "set":
					int eq = arg.IndexOf('=');
					if (eq < 0) { Print("Usage: set <label or #n> = <value>"); break; }
					Frame(() => Dispatch("set", arg.Substring(0, eq).Trim(), arg.Substring(eq + 1).Trim()));
					break;
				case "drag":
					int to = arg.LastIndexOf(" to ", StringComparison.Ordinal);
					if (to < 0) { Print("Usage: drag <source> to <target>"); break; }
					Frame(() => Drag(arg.Substring(0, to).Trim(), arg.Substring(to + 4).Trim()));
					break;
				case "choose": Choose(arg); break;
				case "answer": answers.Enqueue(arg.ToLowerInvariant() == "yes"); break;
				case "path": paths.Enqueue(arg); break;
				case "key": Frame(() => Key(arg.Split(' '))); break;
				case "select":
					Object go = arg.StartsWith("Assets/") ? AssetDatabase.LoadAssetAtPath(arg, typeof(Object)) : EngineLink.Find(arg);
					if (!EngineLink.Alive(go)) Print("No object: " + arg);
					Selection.activeObject = go;
					Frame(null);
					break;
				case "sceneclick":
				case "scenedrag": Frame(() => Scene(cmd, arg.Split(' '))); break;
				case "scene": foreach (GameObject r in EngineLink.SceneRoots()) PrintObject(r, ""); break;
				case "inspect": Inspect(arg); break;
				case "place": Place(arg); break;
				case "event": FireEvent(arg.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)); break;
				case "trigger": Trigger(arg); break;
				case "play": EngineLink.EnterPlayMode(); break;
				case "stop": EngineLink.ExitPlayMode(); break;
				case "mission": Mission(arg); break;
				case "wait":
					for (int i = Math.Max(1, (int)Math.Round(float.Parse(arg, CultureInfo.InvariantCulture) * 30)); i > 0; i--)
					{
						Frame(null);
						if (!Application.isPlaying) System.Threading.Thread.Sleep(33);
					}
					break;
				default: Print("Unknown command: " + cmd); break;
			}
		}
		catch (Exception e) { Report(e); }
		return true;
	}

	internal static void Reset()
	{
		foreach (EditorWindow w in EditorWindow.open.ToArray()) Guard(w.Close);
		EditorWindow.open.Clear();
		EditorWindow.focused = null;
		pointerWin = shownWin = null;
		GenericMenu.shown = null;
		answers.Clear();
		paths.Clear();
		Selection.objects = null;
		SyncInspector();
		EditorApplication.update = null;
		SceneView.onSceneGUIDelegate = null;
		DragAndDrop.End();
		if (Application.isPlaying) EngineLink.ExitPlayMode();
		EngineLink.NewScene();
		SceneViewInstance();
		try { Assembly.Load("MissionEditor"); } catch (Exception) { }   // the project's scripts, loaded from the start as in Unity
	}

	// ---- frame loop ----
	internal static void Frame(Action input)
	{
		Guard(() => { EditorApplication.CallbackFunction u = EditorApplication.update; if (u != null) u(); });
		foreach (EditorWindow w in EditorWindow.open.ToArray()) Guard(() => EngineLink.CallMessage(w, "Update"));
		SyncInspector();
		if (input != null) Guard(input);
		foreach (GuiWindow g in Windows())
		{
			if (g.Owner != null && !EditorWindow.open.Contains((EditorWindow)g.Owner)) continue;
			Pass(g, Ev(g, EventType.Layout));
			Pass(g, Ev(g, EventType.Repaint));
		}
		if (!ReferenceEquals(SceneViewInstance(), null) && (SceneView.onSceneGUIDelegate != null || editors.Count > 0))
		{
			SceneGui(Ev(EventType.Layout));
			SceneGui(Ev(EventType.Repaint));
		}
		Guard(EngineLink.Frame);
		Imgui.MouseDownButton = -1;
	}

	static List<GuiWindow> Windows()
	{
		List<GuiWindow> r = new List<GuiWindow>();
		EditorWindow f = EditorWindow.focused;
		foreach (EditorWindow w in EditorWindow.open.OrderBy(x => ReferenceEquals(x, f) ? 0 : 1).ToList())
		{
			GuiWindow g = w.gui;
			Rect p = w.position;
			g.Owner = w; g.Title = w.title; g.Draw = () => EngineLink.CallMessage(w, "OnGUI");
			g.Width = p.width > 0 ? p.width : 400; g.Height = p.height > 0 ? p.height : 600; g.ScreenX = p.x; g.ScreenY = p.y;
			r.Add(g);
		}
		if (editors.Count > 0) r.Add(inspector);
		return r;
	}

	static Event Ev(EventType t, float x = 0, float y = 0, int button = 0)
	{
		return new Event { type = t, rawType = t, mousePosition = Imgui.V2(x, y), button = button };
	}

	static Event Ev(GuiWindow g, EventType t)
	{
		return g == pointerWin ? Ev(t, pointer[0], pointer[1]) : Ev(t);
	}

	static void Pass(GuiWindow g, Event e)
	{
		Event.current = e;
		EditorWindow.mouseOverWindow = g.Owner as EditorWindow;
		Imgui.Begin(g);
		try { g.Draw(); }
		catch (Exception ex) { Report(ex); }
		finally { Imgui.End(g); }
	}

	static void Guard(Action a)
	{
		try { a(); } catch (Exception e) { Report(e); }
	}

	static void Report(Exception e)
	{
		while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
		string at = (e.StackTrace ?? "").Split('\n').Select(s => s.Trim()).FirstOrDefault() ?? "";
		Print("[Exception] " + e.GetType().Name + ": " + e.Message + (at.Length > 0 ? " (" + at + ")" : ""));
	}

	// ---- scripted input ----
	static bool Same(GuiControl a, GuiControl b) { return a.Kind == b.Kind && a.Text == b.Text; }

	static int Resolve(GuiWindow g, string action, string target, out int opt)
	{
		opt = -1;
		List<GuiControl> list = g.Cur;
		int n;
		if (target.StartsWith("#") && int.TryParse(target.Substring(1), out n))
		{
			if (n < 1 || n > g.Last.Count) return -1;
			GuiControl want = g.Last[n - 1];
			int k = g.Last.Take(n - 1).Count(c => Same(c, want));
			List<int> hits = Enumerable.Range(0, list.Count).Where(j => Same(list[j], want)).ToList();
			return k < hits.Count ? hits[k] : -1;
		}
		foreach (StringComparison cmp in new[] { StringComparison.Ordinal, StringComparison.OrdinalIgnoreCase })
			for (int i = 0; i < list.Count; i++)
			{
				GuiControl c = list[i];
				string text = c.Text == null ? null : c.Text.Trim().Replace('\n', ' ');
				bool named = string.Equals(text, target, cmp) || string.Equals(c.Hint, target, cmp);
				if (action == "click")
				{
					if (c.Kind == "Toolbar" && c.Options != null)
					{
						int o = Array.FindIndex(c.Options, x => string.Equals(x, target, cmp));
						if (o >= 0) { opt = o; return i; }
					}
					else if (c.Clickable && (string.Equals(text, target, cmp) || text == "" && string.Equals(c.Hint, target, cmp))) return i;
				}
				else if (action == "set") { if (c.Value != null && named) return i; }
				else if (named) return i;
			}
		return -1;
	}

	static List<GuiWindow> Targets() { return Windows().Where(g => g.Owner == null || EditorWindow.open.Contains((EditorWindow)g.Owner)).ToList(); }

	static GuiControl Find(string action, string target, out GuiWindow win, out int index, out int opt)
	{
		foreach (GuiWindow g in Targets().OrderBy(w => target.StartsWith("#") && w == shownWin ? 0 : 1))
		{
			Pass(g, Ev(g, EventType.Layout));
			index = Resolve(g, action, target, out opt);
			if (index < 0) continue;
			GuiControl c = g.Cur[index];
			pointerWin = g; pointer = new[] { c.X + c.W / 2, c.Y + c.H / 2 };   // the mouse goes there first: what shows on hover shows
			Pass(g, Ev(g, EventType.Layout));
			index = Resolve(g, action, target, out opt);
			if (index >= 0) { win = g; return g.Cur[index]; }
		}
		// not there: the mouse hovers over each control in turn (controls such as a node's add buttons show on hover only)
		foreach (GuiWindow g in Targets())
			foreach (GuiControl h in g.Cur.ToList())
			{
				Pass(g, Ev(EventType.Layout, h.X + h.W / 2, h.Y + h.H / 2));
				index = Resolve(g, action, target, out opt);
				if (index >= 0) { win = g; return g.Cur[index]; }
			}
		Print("No control: " + target);
		win = null; index = opt = -1;
		return null;
	}

	static void Dispatch(string action, string target, string value)
	{
		GuiWindow g; int i, opt;
		GuiControl c = Find(action, target, out g, out i, out opt);
		if (c == null) return;
		if (!c.Enabled) { Print("Disabled: " + target); return; }
		float x = c.X + c.W / 2, y = c.Y + c.H / 2;
		EditorWindow.focused = g.Owner as EditorWindow ?? EditorWindow.focused;
		try
		{
			if (action == "click")
			{
				Pass(g, Ev(EventType.MouseDown, x, y));
				Event up = Ev(EventType.MouseUp, x, y);
				Imgui.Input = new GuiInput { Action = "click", Index = i, From = g.Cur, Option = opt, Event = up };
				Pass(g, up);
			}
			else if (action == "rightclick") Pass(g, Ev(EventType.ContextClick, x, y, 1));
			else
			{
				Event e = Ev(EventType.Ignore, x, y);
				Imgui.Input = new GuiInput { Action = "set", Index = i, From = g.Cur, Value = value, Event = e };
				Pass(g, e);
			}
		}
		finally { Imgui.Input = null; }
	}

	static void Drag(string source, string target)
	{
		bool alt = target.EndsWith(" alt");   // "drag <source> to <target> alt": the Alt key held
		if (alt) target = target.Substring(0, target.Length - 4).TrimEnd();
		Func<EventType, float, float, Event> ev = (t, x, y) => { Event e = Ev(t, x, y); e.alt = alt; return e; };
		if (source.StartsWith("scene:") || source.StartsWith("asset:"))
		{
			string p = source.Substring(6);
			Object o = source.StartsWith("scene:") ? EngineLink.Find(p) : AssetDatabase.LoadAssetAtPath(p, typeof(Object));
			if (!EngineLink.Alive(o)) { Print("No object: " + source); return; }
			DragAndDrop.PrepareStartDrag();
			DragAndDrop.objectReferences = new[] { o };
			DragAndDrop.StartDrag(o.name);
		}
		else
		{
			GuiWindow sg; int si, so;
			GuiControl s = Find("drag", source, out sg, out si, out so);
			if (s == null) return;
			float sx = s.X + s.W / 2, sy = s.Y + s.H / 2;
			Pass(sg, ev(EventType.MouseDown, sx, sy));
			Event d = ev(EventType.MouseDrag, sx + 24, sy);
			d.delta = Imgui.V2(24, 0);
			Pass(sg, d);
		}
		try
		{
			GuiWindow g; int i, opt;
			GuiControl c = Find("drop", target, out g, out i, out opt);
			if (c == null) return;
			float x = c.X + c.W / 2, y = c.Y + c.H / 2;
			Pass(g, ev(EventType.DragUpdated, x, y));
			Event e = ev(EventType.DragPerform, x, y);
			Imgui.Input = new GuiInput { Action = "drop", Index = i, From = g.Cur, Event = e };
			Pass(g, e);
			Imgui.Input = null;
			Pass(g, ev(EventType.DragExited, x, y));
		}
		finally { Imgui.Input = null; DragAndDrop.End(); }
	}

	static void Key(string[] a)
	{
		KeyCode k;
		if (!Enum.TryParse(a[0], true, out k)) { Print("Unknown key: " + a[0]); return; }
		GuiWindow g = Targets().FirstOrDefault();
		if (g == null) { Print("No window"); return; }
		Event e = Ev(EventType.KeyDown);
		e.keyCode = k; e.control = a.Contains("ctrl"); e.alt = a.Contains("alt"); e.shift = a.Contains("shift");
		Pass(g, Ev(EventType.Layout));
		Pass(g, e);
	}

	static void Scene(string cmd, string[] a)
	{
		float x = float.Parse(a[0], CultureInfo.InvariantCulture), z = float.Parse(a[1], CultureInfo.InvariantCulture);
		int button = a.Length > 2 && char.IsDigit(a[2][0]) ? int.Parse(a[2]) : 0;
		EventType[] types = cmd == "sceneclick" ? new[] { EventType.MouseDown, EventType.MouseUp } : new[] { EventType.MouseDrag };
		if (cmd == "sceneclick") Imgui.MouseDownButton = button;
		Handles.dragTo = new Vector3(x, 0f, z);
		Handles.dragging = cmd == "scenedrag" && button == 0;
		try
		{
			SceneGui(Ev(EventType.Layout, x, 1000 - z));
			foreach (EventType t in types)
			{
				Event e = Ev(t, x, 1000 - z, button);
				e.control = a.Contains("ctrl"); e.alt = a.Contains("alt"); e.shift = a.Contains("shift");
				SceneGui(e);
			}
		}
		finally { Handles.dragging = false; Handles.dragFrom = Handles.dragTo; }
	}

	static void SceneGui(Event e)
	{
		SceneView sv = SceneViewInstance();
		Camera prev = Camera.current;
		Camera.current = sv.camera;
		SceneView.currentDrawingSceneView = SceneView.lastActiveSceneView = sv;
		Event.current = e;
		Handles.BeginEvent();
		Imgui.Begin(sceneGui);
		try
		{
			SceneView.OnSceneFunc d = SceneView.onSceneGUIDelegate;
			if (d != null) foreach (SceneView.OnSceneFunc f in d.GetInvocationList()) Guard(() => f(sv));
			foreach (Editor ed in editors.ToArray()) Guard(() => EngineLink.CallMessage(ed, "OnSceneGUI"));
		}
		finally { Imgui.End(sceneGui); Camera.current = prev; SceneView.currentDrawingSceneView = null; }
	}

	static SceneView SceneViewInstance()
	{
		if (EngineLink.Alive(sceneView)) return sceneView;
		sceneView = (SceneView)EngineLink.Create(typeof(SceneView), s => s.name = "SceneView");
		sceneView.title = "Scene";
		GameObject cam = new GameObject("SceneCamera");
		EngineLink.MarkAsset(cam);
		sceneView.camera = cam.AddComponent<Camera>();
		SceneView.lastActiveSceneView = sceneView;
		return sceneView;
	}

	// the game's part: the managers the scripts look up (when absent), the mission definition from the .wbm (WbMissionData
	// Open / GetData), a construction site with the digging terrain of the mission's size (as the New Mission window picks
	// it; restorable under an id from the site's), registered and connected to the mission that createMission builds, the
	// mission's final stage, and its start
	static void Mission(string path)
	{
		if (!Application.isPlaying) { Print("mission: not in play mode"); return; }
		foreach (string name in new[] { "WbEventManager", "WbLocationManager", "WbCargoManager" })
		{
			Type manager = Project(name);
			if (Object.FindObjectOfType(manager) != null) continue;
			Component c = new GameObject(name).AddComponent(manager);
			MethodInfo init = manager.GetMethod("editorInit");
			if (init != null) init.Invoke(c, null);
		}
		Type dataType = Project("WbMissionData"), siteType = Project("WbConstructionSite");
		object file = Activator.CreateInstance(dataType);
		dataType.GetMethod("Open").Invoke(file, new object[] { path });
		if (!((FileInfo)dataType.GetField("fileInfo").GetValue(file)).Exists) return;   // Open has logged the error
		object data = dataType.GetMethod("GetData").MakeGenericMethod(dataType).Invoke(file, null);
		dataType.GetMethod("Close").Invoke(file, null);
		dataType.GetField("PathToMissionDataFile").SetValue(data, path);

		object size = dataType.GetField("missionSize").GetValue(data);
		Component site = new GameObject("ConstructionSite").AddComponent(siteType);
		siteType.GetField("size").SetValue(site, size);
		siteType.GetMethod("registerSite").Invoke(site, null);
		string terrain = size.ToString() == "Empty" ? "" : (string)Project("WbMissionEditorMissionHierarchy").GetMethod("getDiggingTerrainName").Invoke(null, new[] { size });
		GameObject prefab = string.IsNullOrEmpty(terrain) ? null : Resources.Load(terrain) as GameObject;
		if (prefab != null)
		{
			GameObject earth = (GameObject)Object.Instantiate(prefab);
			earth.name = terrain;
			earth.transform.parent = site.transform;
			Component logic = earth.GetComponent(Project("WbEarthLogicParent"));
			siteType.GetField("earthLogicParent").SetValue(site, logic);
			logic.GetType().GetField("restorableObjectId").SetValue(logic, siteType.GetField("restorableObjectId").GetValue(site) + "_diggingTerrain");
			logic.GetType().GetMethod("StartSetup").Invoke(logic, new object[] { site, true });   // registered once set up, so a save stores it
		}
		object mission = dataType.GetMethod("createMission").Invoke(data, new object[] { null, null, "", siteType.GetField("restorableObjectId").GetValue(site), 0, null });
		dataType.GetMethod("loadFinalStage").Invoke(data, new[] { mission });   // its elements, registered under their GUIDs for Load Object
		mission.GetType().GetMethod("startMission").Invoke(mission, null);
	}

	static Type Project(string name) { return ProjectTypes().First(t => t.Name == name); }

	// ---- menus, dialogs, panels ----
	static IEnumerable<Type> ProjectTypes()
	{
		try { Assembly.Load("MissionEditor"); } catch (Exception) { }
		foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
		{
			string n = a.GetName().Name;
			if (a.IsDynamic || n.StartsWith("System") || n.StartsWith("Microsoft") || n.StartsWith("xunit") || n == "mscorlib" || n == "netstandard") continue;
			Type[] ts;
			try { ts = a.GetTypes(); } catch (ReflectionTypeLoadException e) { ts = e.Types.Where(t => t != null).ToArray(); }
			foreach (Type t in ts) yield return t;
		}
	}

	// the game's part: WbEventManager.fireEvent(name, parameter) with the key=value pairs as string parameters
	static void FireEvent(string[] a)
	{
		Type manager = Project("WbEventManager"), parameterType = Project("WbEventParameter");
		object parameter = Activator.CreateInstance(parameterType);
		foreach (string kv in a.Skip(1))
			parameterType.GetMethod("addParameter").Invoke(parameter, new object[] { kv.Substring(0, Math.Max(0, kv.IndexOf('='))), kv.Substring(kv.IndexOf('=') + 1) });
		manager.GetMethod("fireEvent").Invoke(null, new[] { a[0], parameter });
	}

	// the physics engine's part: OnTriggerEnter/Exit(collider of the other) on the behaviours of the first object; paths may hold spaces
	static void Trigger(string arg)
	{
		string[] a = arg.Split(new[] { ' ' }, 2);
		string rest = a.Length > 1 ? a[1].Trim() : "";
		for (int i = rest.IndexOf(' '); i > 0; i = rest.IndexOf(' ', i + 1))
		{
			GameObject go = EngineLink.Find(rest.Substring(0, i)), other = EngineLink.Find(rest.Substring(i + 1).Trim());
			if (!EngineLink.Alive(go) || !EngineLink.Alive(other)) continue;
			EngineLink.SendMessageToBehaviours(go, a[0] == "exit" ? "OnTriggerExit" : "OnTriggerEnter", other.GetComponent<Collider>());
			return;
		}
		Print("No objects: " + rest);
	}

	static void Menu(string path)
	{
		var items = ProjectTypes().SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			.Select(m => new { m, a = m.GetCustomAttribute<MenuItem>() }).Where(x => x.a != null && !x.a.validate).ToList();
		if (path == "") { foreach (var x in items) Print(x.a.path); return; }
		var item = items.FirstOrDefault(x => x.a.path == path) ?? items.FirstOrDefault(x => string.Equals(x.a.path, path, StringComparison.OrdinalIgnoreCase));
		if (item == null) { Print("No menu item: " + path); return; }
		Guard(() => item.m.Invoke(null, null));
		Frame(null);
	}

	static void Choose(string path)
	{
		GenericMenu m = GenericMenu.shown;
		if (m == null) { Print("No menu open"); return; }
		GenericMenu.Item it = m.items.FirstOrDefault(i => !i.separator && i.path == path) ?? m.items.FirstOrDefault(i => !i.separator && string.Equals(i.path, path, StringComparison.OrdinalIgnoreCase));
		if (it == null) { Print("No menu item: " + path); return; }
		if (it.disabled) { Print("Disabled: " + path); return; }
		GenericMenu.shown = null;
		Guard(it.run);
		Frame(null);
	}

	internal static bool Dialog(string title, string message, string ok, string cancel)
	{
		// No dialog is shown and nothing waits for a user. The result is the next answer queued by
		// an "answer" line. With no cancel button, or with no answer queued, it is yes without
		// using up an answer.
		bool a = cancel == null || answers.Count == 0 || answers.Dequeue();
		Print("Dialog: " + title + ": " + message + " [" + ok + (cancel != null ? "/" + cancel : "") + "] -> " + (a ? "yes" : "no"));
		return a;
	}

	internal static string Panel(string kind, string title)
	{
		// No panel opens. The result is the next path queued by a "path" line, or "" when none is
		// queued, the same result a cancelled file panel gives in Unity.
		string a = paths.Count > 0 ? paths.Dequeue() : "";
		Print(kind + ": " + title + " -> " + a);
		return a;
	}

	// ---- inspector ----
	static void SyncInspector()
	{
		Object sel = Selection.activeObject;
		List<Object> targets = new List<Object>();
		if (EngineLink.Alive(sel))
			foreach (Object t in sel is GameObject ? EngineLink.Components((GameObject)sel).Cast<Object>() : new[] { sel })
				if (EditorFor(t.GetType()) != null || t.GetType().Assembly != typeof(Object).Assembly) targets.Add(t);
		if (targets.SequenceEqual(editors.Select(e => e.target))) return;
		foreach (Editor ed in editors) Guard(() => EngineLink.CallMessage(ed, "OnDisable"));
		editors = targets.Select(t => MakeEditor(t, null)).ToList();
		inspector.Draw = () =>
		{
			foreach (Editor ed in editors)
			{
				Imgui.Label("Component", ed.target.GetType().Name, Imgui.Place(null, null, 200, 20));
				Guard(ed.OnInspectorGUI);
			}
		};
	}

	static Type EditorFor(Type t)
	{
		if (customEditors == null)
		{
			customEditors = new Dictionary<Type, Type>();
			foreach (Type e in ProjectTypes().Where(x => typeof(Editor).IsAssignableFrom(x)))
				foreach (CustomEditor c in e.GetCustomAttributes<CustomEditor>(false)) customEditors[c.inspectedType] = e;
		}
		Type r;
		return customEditors.TryGetValue(t, out r) ? r : null;
	}

	internal static Editor MakeEditor(Object target, Type editorType)
	{
		Type t = editorType ?? (EngineLink.Alive(target) ? EditorFor(target.GetType()) : null) ?? typeof(Editor);
		return (Editor)EngineLink.Create(t, s => ((Editor)s).target = target);
	}

	// ---- objects ----
	internal static Object ResolveObject(string s, Type type)
	{
		s = s.Trim();
		if (s == "" || s == "None") return null;
		Object o = s.StartsWith("Assets/") ? AssetDatabase.LoadAssetAtPath(s, typeof(Component).IsAssignableFrom(type) ? typeof(GameObject) : type) : EngineLink.Find(s);
		Object m = Match(o, type);
		if (!EngineLink.Alive(m)) throw new ArgumentException("no " + type.Name + " at " + s);
		return m;
	}

	internal static Object Match(Object o, Type type)
	{
		if (!EngineLink.Alive(o)) return null;
		if (type.IsInstanceOfType(o)) return o;
		if (o is GameObject && typeof(Component).IsAssignableFrom(type)) return EngineLink.Components((GameObject)o).FirstOrDefault(type.IsInstanceOfType);
		if (o is Component && type == typeof(GameObject)) return ((Component)o).gameObject;
		return null;
	}

	static void PrintObject(GameObject go, string indent)
	{
		string comps = string.Join(", ", EngineLink.Components(go).Where(c => !(c is Transform)).Select(c => c.GetType().Name));
		Print(indent + go.name + (go.activeSelf ? "" : " (inactive)") + (comps.Length > 0 ? " [" + comps + "]" : ""));
		foreach (GameObject c in EngineLink.Children(go)) PrintObject(c, indent + "  ");
	}

	// a prefab dragged from the Project window into the Hierarchy: its instance knows its prefab; under a scene object, at a world point
	static void Place(string arg)
	{
		string[] a = arg.Split(new[] { " at " }, StringSplitOptions.None), u = a[0].Split(new[] { " under " }, StringSplitOptions.None);
		Object prefab = AssetDatabase.LoadAssetAtPath(u[0].Trim(), typeof(GameObject));
		GameObject parent = u.Length > 1 ? EngineLink.Find(u[1].Trim()) : null;
		if (!EngineLink.Alive(prefab) || (u.Length > 1 && !EngineLink.Alive(parent))) { Print("No object: " + a[0]); return; }
		GameObject go = (GameObject)PrefabUtility.InstantiatePrefab(prefab);
		if (parent != null) go.transform.parent = parent.transform;
		float[] p = a.Length > 1 ? a[1].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(Imgui.ParseF).ToArray() : null;
		if (p != null) go.transform.position = new Vector3(p[0], p[1], p[2]);
	}

	static void Inspect(string arg)
	{
		string[] a = arg.Split(' ');
		string path = arg, comp = null;
		GameObject go = EngineLink.Find(path);
		if (!EngineLink.Alive(go) && a.Length > 1)
		{
			comp = a[a.Length - 1];
			path = arg.Substring(0, arg.Length - comp.Length).Trim();
			go = EngineLink.Find(path);
		}
		if (!EngineLink.Alive(go)) { Print("No object: " + arg); return; }
		foreach (Component c in EngineLink.Components(go))
		{
			Type t = c.GetType();
			if (comp != null && t.Name != comp) continue;
			Print(t.Name);
			foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.Instance)) Print("  " + f.Name + " = " + Imgui.Fmt(f.GetValue(c)));
			if (t.Assembly == typeof(Object).Assembly)
				foreach (PropertyInfo p in t.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly).Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0))
				{
					string v;
					try { v = Imgui.Fmt(p.GetValue(c)); } catch (Exception) { continue; }
					Print("  " + p.Name + " = " + v);
				}
		}
	}

	internal static void ShowMenu()
	{
		GenericMenu m = GenericMenu.shown;
		if (m == null) return;
		Print("-- menu");
		foreach (GenericMenu.Item i in m.items.Where(i => !i.separator)) Print("  " + i.path + (i.on ? " [x]" : "") + (i.disabled ? " (disabled)" : ""));
	}

	static void Show(string title)
	{
		List<GuiWindow> ws = Targets();
		if (sceneGui.Last.Count > 0) ws.Add(sceneGui);
		foreach (GuiWindow g in ws)
		{
			if (title != "" && !string.Equals(g.Title, title, StringComparison.OrdinalIgnoreCase)) continue;
			if (title != "") shownWin = g;
			Print("== " + g.Title);
			for (int i = 0; i < g.Last.Count; i++) Print(g.Last[i].Line(i + 1));
		}
		ShowMenu();
	}
}
}
