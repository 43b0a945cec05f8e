// Stand-in for Unity: IMGUI part of UnityEditor
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;

namespace UnityEditor
{
public static class AssetDatabase {
	public static Object LoadAssetAtPath(string assetPath, Type type) { return default(Object); }
	public static bool DeleteAsset(string path) { return default(bool); }
	public static string GetAssetPath(Object assetObject) { return default(string); }
	public static void AddObjectToAsset(Object objectToAdd, Object assetObject) { }
	public static void AddObjectToAsset(Object objectToAdd, string path) { }
	public static void Refresh() { }
}

public class AssetImporter : Object {
	public static AssetImporter GetAtPath(string path) { return default(AssetImporter); }
}

public class AudioImporter : AssetImporter {
	public AudioImporterLoadType loadType { get; set; }
	public bool threeD { get; set; }
}

public enum AudioImporterLoadType { StreamFromDisc }

public enum PrefabType { DisconnectedPrefabInstance, ModelPrefab, None, Prefab, PrefabInstance }

public static class PrefabUtility {
	public static GameObject FindPrefabRoot(GameObject source) { return default(GameObject); }
	public static Object GetPrefabObject(Object targetObject) { return default(Object); }
	public static Object GetPrefabParent(Object source) { return default(Object); }
	public static Object InstantiatePrefab(Object target) { return default(Object); }
	public static PrefabType GetPrefabType(Object target) { return default(PrefabType); }
}
}
