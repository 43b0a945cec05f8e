// Stand-in for Unity: UnityEditor's asset database, importers and prefab links
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
public static class AssetDatabase {
	// "Assets/…" relative to the folder above dataPath; the same object back for the same path until Refresh sees it changed
	public static Object LoadAssetAtPath(string assetPath, Type type) { return AssetFiles.Load(AssetFiles.FullPath(assetPath), type); }
	public static bool DeleteAsset(string path) {
		string full = AssetFiles.FullPath(path);
		if (Directory.Exists(full)) Directory.Delete(full, true);
		else if (File.Exists(full)) File.Delete(full);
		else return false;
		if (File.Exists(full + ".meta")) File.Delete(full + ".meta");
		AssetFiles.Forget(full);
		return true;
	}
	// the path of a loaded asset, or of the asset tree a GameObject or component belongs to
	public static string GetAssetPath(Object assetObject) {
		string p;
		if (assetObject is null) return "";
		if (AssetFiles.paths.TryGetValue(assetObject, out p)) return p;
		GameObject top = AssetFiles.top(assetObject);
		return top is not null && AssetFiles.paths.TryGetValue(top, out p) ? p : "";
	}
	public static void AddObjectToAsset(Object objectToAdd, Object assetObject) { AddObjectToAsset(objectToAdd, GetAssetPath(assetObject)); }
	/// <summary>
	/// This stub only records the object's path in memory, and nothing is written to the asset
	/// file, whereas Unity stores the object inside the asset on disk.
	/// </summary>
	public static void AddObjectToAsset(Object objectToAdd, string path) { AssetFiles.paths[objectToAdd] = path; }
	public static void Refresh() { AssetFiles.Refresh(); }
}

public class AssetImporter : Object {
	static readonly Dictionary<string, AssetImporter> importers = new Dictionary<string, AssetImporter>();
	public static AssetImporter GetAtPath(string path) {
		if (string.IsNullOrEmpty(path)) return null;
		string full = AssetFiles.FullPath(path);
		if (!File.Exists(full) && !Directory.Exists(full)) return null;
		AssetImporter i;
		if (!importers.TryGetValue(full, out i)) importers[full] = i = AssetFiles.isAudio(full) ? new AudioImporter() : new AssetImporter();
		return i;
	}
}

public enum AudioImporterLoadType { StreamFromDisc }

public class AudioImporter : AssetImporter {
	AudioImporterLoadType m_loadType; bool m_threeD = true;
	public AudioImporterLoadType loadType { get { return m_loadType; } set { m_loadType = value; } }
	public bool threeD { get { return m_threeD; } set { m_threeD = value; } }
}

public enum PrefabType { DisconnectedPrefabInstance, ModelPrefab, None, Prefab, PrefabInstance }

public static class PrefabUtility {
	static readonly Dictionary<GameObject, GameObject> instances = new Dictionary<GameObject, GameObject>(ReferenceEqualityComparer.Instance);

	static GameObject gameObjectOf(Object o) { return o as GameObject ?? (o is Component ? ((Component)o).gameObject : null); }
	static GameObject assetRoot(Object o) {
		GameObject top = AssetFiles.top(o);
		return top is not null && (AssetFiles.prefabRoots.Contains(top) || AssetFiles.modelRoots.Contains(top)) ? top : null;
	}
	// the nearest object up the tree that InstantiatePrefab made, and its asset
	static GameObject instanceRoot(Object o, out GameObject asset) {
		asset = null;
		GameObject go = gameObjectOf(o);
		for (Transform t = go is null ? null : go.transform; t is not null; t = t.parent)
			if (instances.TryGetValue(t.gameObject, out asset)) return t.gameObject;
		return null;
	}
	static int siblingIndex(Transform t) {
		for (int i = 0; i < t.parent.childCount; i++) if (ReferenceEquals(t.parent.GetChild(i), t)) return i;
		return -1;
	}

	public static GameObject FindPrefabRoot(GameObject source) {
		GameObject asset, root = instanceRoot(source, out asset);
		return root ?? assetRoot(source) ?? source;
	}
	public static Object GetPrefabObject(Object targetObject) {
		GameObject asset;
		instanceRoot(targetObject, out asset);
		return asset ?? assetRoot(targetObject);
	}
	// the asset object an instance's object was cloned from: same place in the tree, same component among those of its type
	public static Object GetPrefabParent(Object source) {
		GameObject asset, root = instanceRoot(source, out asset), go = gameObjectOf(source);
		if (root is null) return null;
		var steps = new List<int>();
		for (Transform t = go.transform; !ReferenceEquals(t, root.transform); t = t.parent) steps.Insert(0, siblingIndex(t));
		Transform a = asset.transform;
		foreach (int i in steps) { if (i < 0 || i >= a.childCount) return null; a = a.GetChild(i); }
		if (source is GameObject) return a.gameObject;
		int k = AssetFiles.components(go, source.GetType()).IndexOf((Component)source);
		List<Component> theirs = AssetFiles.components(a.gameObject, source.GetType());
		return k >= 0 && k < theirs.Count ? theirs[k] : null;
	}
	public static Object InstantiatePrefab(Object target) {
		Object clone = Object.Instantiate(target);
		clone.name = target.name;
		if (target is GameObject) instances[(GameObject)clone] = (GameObject)target;
		return clone;
	}
	public static PrefabType GetPrefabType(Object target) {
		GameObject asset, top = assetRoot(target);
		if (top is not null) return AssetFiles.modelRoots.Contains(top) ? PrefabType.ModelPrefab : PrefabType.Prefab;
		return instanceRoot(target, out asset) is not null ? PrefabType.PrefabInstance : PrefabType.None;
	}
}
}
