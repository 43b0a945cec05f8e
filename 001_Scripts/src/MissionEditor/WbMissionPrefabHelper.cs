using UnityEngine;
using System;
using System.Collections.Generic;

#if UNITY_EDITOR
using UnityEditor;
#endif

/// <summary>
/// Scene helper of the mission: resources paths of prefabs and materials, unique ids of scene objects
/// and the objects of the final stage that a mission deletes (and so are left out of the saved final stage)
/// </summary>
[ExecuteInEditMode]
public class WbMissionPrefabHelper : MonoBehaviour
{
	public static WbMissionPrefabHelper instance;

	[HideInInspector]
	public List<GameObject> guidObjects = new List<GameObject>();
	[HideInInspector]
	public List<string> guids = new List<string>();
	[HideInInspector]
	public List<GameObject> ignoredInFinalStage = new List<GameObject>();

	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// The helper the hierarchy hooked, else the one of the mission in the scene (made there when the mission has none yet)
	/// </summary>
	private static WbMissionPrefabHelper helper
	{
		get
		{
			if (instance == null)
			{
				WbMission mission = FindObjectOfType<WbMission>();
				instance = mission == null ? null : mission.gameObject.GetOrAddComponent<WbMissionPrefabHelper>();
			}
			return instance;
		}
	}

	/// <summary>
	/// "Assets/Resources/Foo/Bar.prefab" -> "Foo/Bar", empty if the asset is not under a Resources folder
	/// </summary>
	private static string getResourcesPath(string assetPath)
	{
		int resourcesIndex = assetPath.IndexOf("Resources/");
		int extensionIndex = assetPath.LastIndexOf('.');
		if (resourcesIndex == -1 || extensionIndex < resourcesIndex)
		{
			return string.Empty;
		}
		return assetPath.Substring(resourcesIndex + 10, extensionIndex - (resourcesIndex + 10));
	}

	/// <summary>
	/// Resources path of the prefab the object is the root of, empty for other objects
	/// </summary>
	public static string getPrefabPath(GameObject go)
	{
#if UNITY_EDITOR
		UnityEngine.Object prefab = PrefabUtility.GetPrefabParent(go);
		if (prefab != null && PrefabUtility.FindPrefabRoot(go) == go)
		{
			return getResourcesPath(AssetDatabase.GetAssetPath(prefab));
		}
#endif
		return string.Empty;
	}

	public static string getMaterialPath(Renderer r)
	{
#if UNITY_EDITOR
		return getResourcesPath(AssetDatabase.GetAssetPath(r.sharedMaterial));
#else
		return string.Empty;
#endif
	}

	/// <summary>
	/// Whether the object is a prefab that can still be loaded from its Resources path
	/// </summary>
	public static bool checkPrefabContained(GameObject go)
	{
		string path = getPrefabPath(go);
		return path.Length > 0 && Resources.Load(path) != null;
	}

	public static GameObject instantiatePrefab(string path)
	{
		UnityEngine.Object prefab = Resources.Load(path);
		if (prefab == null)
		{
			return null;
		}
#if UNITY_EDITOR
		if (!Application.isPlaying)
		{
			return (GameObject)PrefabUtility.InstantiatePrefab(prefab);
		}
#endif
		return (GameObject)Instantiate(prefab);
	}

	/// <summary>
	/// The unique id of the object, made on the first call; markSceneDirty marks the helper so that the scene saves a new id
	/// </summary>
	public static string gameObjectToGUID(GameObject go, bool markSceneDirty = false)
	{
		int index = helper.guidObjects.IndexOf(go);
		if (index == -1)
		{
			index = helper.guidObjects.Count;
			helper.guidObjects.Add(go);
			helper.guids.Add(Guid.NewGuid().ToString());
#if UNITY_EDITOR
			if (markSceneDirty)
			{
				EditorUtility.SetDirty(helper);
			}
#endif
		}
		return helper.guids[index];
	}

	public static GameObject guidToGameObject(string guid)
	{
		int index = helper.guids.IndexOf(guid);
		return index == -1 ? null : helper.guidObjects[index];
	}

	/// <summary>
	/// Connects a loaded object to the unique id it was saved with
	/// </summary>
	public static void addGuidConnection(GameObject go, string guid)
	{
		int index = helper.guids.IndexOf(guid);
		if (index == -1)
		{
			helper.guidObjects.Add(go);
			helper.guids.Add(guid);
		}
		else
		{
			helper.guidObjects[index] = go;
		}
	}

	public static void clearGuidConnections()
	{
		if (instance != null)
		{
			instance.guidObjects.Clear();
			instance.guids.Clear();
		}
	}

	/// <summary>
	/// Whether the object belongs to the final stage (is a child of the mission's FinalStage object)
	/// </summary>
	public static bool isInFinalStage(GameObject go)
	{
		for (Transform parent = go.transform.parent; parent != null; parent = parent.parent)
		{
			if (parent.name == "FinalStage")
			{
				return true;
			}
		}
		return false;
	}

	public static bool isIgnoreInFinalStage(GameObject go)
	{
		return helper.ignoredInFinalStage.Contains(go);
	}

	/// <summary>
	/// Leaves the object out of the saved final stage (a mission action deletes it)
	/// </summary>
	public static void ignoreInFinalStage(GameObject go)
	{
		if (!helper.ignoredInFinalStage.Contains(go))
		{
			helper.ignoredInFinalStage.Add(go);
		}
	}

	public static void dontIgnoreInFinalStage(GameObject go)
	{
		helper.ignoredInFinalStage.Remove(go);
	}

	/// <summary>
	/// All construction kit elements of the objects and their children
	/// </summary>
	public static List<WbConstructionKitElement> getConstructionKitElements(UnityEngine.Object[] objs)
	{
		List<WbConstructionKitElement> elements = new List<WbConstructionKitElement>();
		foreach (UnityEngine.Object obj in objs)
		{
			foreach (WbConstructionKitElement element in ((GameObject)obj).GetComponentsInChildren<WbConstructionKitElement>(true))
			{
				if (!elements.Contains(element))
				{
					elements.Add(element);
				}
			}
		}
		return elements;
	}
}
