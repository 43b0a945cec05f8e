using UnityEditor;
using UnityEngine;

public static class WbEditorToolsPrefabHelper
{
	const string RESOURCES_FOLDER = "/Resources/";

	// the path to give Resources.Load for the asset of obj (or of the prefab that obj is an instance of)
	public static string getResourcesPath(Object obj, bool withExtension, bool fromPrefabParent)
	{
		if (fromPrefabParent)
		{
			obj = PrefabUtility.GetPrefabParent(obj);
		}
		string path = AssetDatabase.GetAssetPath(obj);
		// Passing the asset's own extension strips it, and passing an empty string keeps it. For
		// example, "Assets/Resources/Ui/Icon.png" without extension gives "Ui/Icon".
		return getResourcesPath(path, withExtension ? string.Empty : System.IO.Path.GetExtension(path));
	}

	// path relative to its Resources folder, without the given extension
	public static string getResourcesPath(string path, string extension)
	{
		// Backslashes are normalized first so Windows paths still match the "/Resources/" marker.
		path = path.Replace('\\', '/');
		// The last occurrence is used, so nested Resources folders resolve to the innermost one.
		// Without any Resources folder the whole path is kept.
		int index = path.LastIndexOf(RESOURCES_FOLDER);
		if (index >= 0)
		{
			path = path.Substring(index + RESOURCES_FOLDER.Length);
		}
		// An empty extension, or one the path does not end with, leaves the path unchanged.
		if (extension.Length > 0 && path.EndsWith(extension))
		{
			path = path.Substring(0, path.Length - extension.Length);
		}
		return path;
	}
}
