/*
 * Walks every .prefab file below the asset or folder selected in the Project window, ensures each
 * has a WbConstructionKitElement, and fills its state fields from objects found by exact name. A
 * prefab with none of those names gets its root as the final state. Each element is marked dirty
 * so the editor keeps the changes.
 */
using System.IO;
using UnityEditor;
using UnityEngine;

/// <summary>
/// Class that loads all prefabs in the selected folder and applies the <see cref="WbConstructionKitElement"/> script to all of them
/// </summary>
public class WbConstructionKitHelper
{
	public static void addConstructionKitElementScript()
	{
		if (Selection.activeObject != null)
		{
			Object projectWindowItem = Selection.activeObject;
			string filepath = AssetDatabase.GetAssetPath(projectWindowItem);
			string appDataPath = Application.dataPath;
			// Application.dataPath ends in "Assets" (6 characters), so "/p/Assets" trims to "/p/"
			// and appending "Assets/Kit" gives "/p/Assets/Kit".
			string completePath = appDataPath.Substring(0, appDataPath.Length - 6) + filepath;
			string[] allPrefabPaths = Directory.GetFiles(completePath, "*.prefab", SearchOption.AllDirectories);
			foreach (string fullPath in allPrefabPaths)
			{
				// Cutting that root length off again gives "Assets/Kit/Wall.prefab", the
				// project-relative form AssetDatabase expects.
				string assetRelativePath = fullPath.Substring(appDataPath.Length - 6);
				GameObject go = (GameObject)AssetDatabase.LoadAssetAtPath(assetRelativePath, typeof(GameObject));
				Debug.Log(go);
				WbConstructionKitElement element = go.GetComponent<WbConstructionKitElement>();
				if (element == null)
				{
					element = go.AddComponent<WbConstructionKitElement>();
				}

				bool hasSpecialState = false;
				
				// The search includes the root and inactive children; if a name repeats, the last
				// match wins.
				foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
				{
					string goName = t.gameObject.name;
					Debug.Log(goName);
					if (goName == "ConstructionFinal")
					{
						element.constructionFinalState = t.gameObject;
						hasSpecialState = true;
					}
					else if (goName == "Construction")
					{
						element.constructionState = t.gameObject;
						hasSpecialState = true;
					}
					else if (goName == "Final")
					{
						element.finalState = t.gameObject;
						hasSpecialState = true;
					}
					else if (goName == "Concrete")
					{
						element.concretePlaneElement = t.gameObject;
						hasSpecialState = true;
					}
					else if (goName == "WallForm")
					{
						element.wallFrameElement = t.gameObject;
						hasSpecialState = true;
					}
				}

				// if there is not a special state score the rootobject as final
				if (!hasSpecialState)
				{
					element.finalState = element.gameObject;
				}
				EditorUtility.SetDirty(element);
			}
		}
	}
}
