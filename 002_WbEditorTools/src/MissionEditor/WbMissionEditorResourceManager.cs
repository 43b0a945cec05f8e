using UnityEditor;
using UnityEngine;
using System.Collections.Generic;

// the Mission Editor's textures: node icons and GUI elements, PNG files under Assets/Editor/MissionEditor
public static class WbMissionEditorResourceManager
{
	public const string ICON_FOLDER = "Assets/Editor/MissionEditor/Icons/";
	public const string ELEMENT_FOLDER = "Assets/Editor/MissionEditor/Elements/";

	static Dictionary<string, Texture2D> loaded = new Dictionary<string, Texture2D>();

	public static void getIcon(ref Texture2D tex, string file)
	{
		load(ref tex, ICON_FOLDER + file);
	}

	public static void getElement(ref Texture2D tex, string file)
	{
		load(ref tex, ELEMENT_FOLDER + file);
	}

	// tex becomes the texture of that file (each file is loaded once, a name without extension is a .png); tex stays as it is if there is no such file
	static void load(ref Texture2D tex, string path)
	{
		if (!System.IO.Path.HasExtension(path))
		{
			path += ".png";
		}
		Texture2D texture;
		// A cached null, from a file that was missing or a texture that was destroyed, is loaded
		// again, so a file added later is still found.
		if (!loaded.TryGetValue(path, out texture) || texture == null)
		{
			texture = AssetDatabase.LoadAssetAtPath(path, typeof(Texture2D)) as Texture2D;
			loaded[path] = texture;
		}
		// A missing file leaves the caller's texture in place, so a texture it already holds stays
		// as the fallback.
		if (texture != null)
		{
			tex = texture;
		}
	}
}
