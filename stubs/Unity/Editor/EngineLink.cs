// Stand-in for Unity: the editor part's only link to the engine core (UnityEngine.EngineHost, written by the engine part).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
internal static class EngineLink
{
	internal static void NewScene() { EngineHost.NewScene(); }
	internal static List<GameObject> SceneRoots() { return EngineHost.SceneRoots(); }
	internal static GameObject Find(string path) { return EngineHost.Find(path); }
	internal static void EnterPlayMode() { EngineHost.EnterPlayMode(); }
	internal static void ExitPlayMode() { EngineHost.ExitPlayMode(); }
	internal static void Frame() { EngineHost.Frame(); }
	internal static void SendMessageToBehaviours(GameObject go, string name, params object[] args) { EngineHost.SendMessageToBehaviours(go, name, args); }
	internal static bool CallMessage(object target, string name, params object[] args) { return EngineHost.CallMessage(target, name, args); }
	internal static string DataPath { get { return EngineHost.DataPath; } set { EngineHost.DataPath = value; } }
	internal static ScriptableObject Create(Type t, Action<ScriptableObject> init) { return ScriptableObject.Create(t, init); }
	internal static void MarkAsset(GameObject go) { EngineHost.MarkAsset(go); }
	internal static bool Alive(Object o) { return o != null; }
	// Close: DestroyImmediate calls OnDisable and OnDestroy, then the window is gone (fake null)
	internal static void DestroyWindow(ScriptableObject w) { Object.DestroyImmediate(w); }
	internal static List<Component> Components(GameObject go) {
		Component[] all = go.GetComponentsInChildren<Component>(true) ?? new Component[0];
		return all.Where(c => !ReferenceEquals(c, null) && ReferenceEquals(c.gameObject, go)).ToList();
	}
	internal static List<GameObject> Children(GameObject go) {
		List<GameObject> r = new List<GameObject>();
		Transform t = go.transform;
		if (ReferenceEquals(t, null)) return r;
		for (int i = 0; i < t.childCount; i++) r.Add(t.GetChild(i).gameObject);
		return r;
	}
}
}
