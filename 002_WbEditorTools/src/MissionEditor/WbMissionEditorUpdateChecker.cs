using UnityEditor;
using UnityEngine;
using System.Collections;
using System.Globalization;
using System.IO;

// The newest version is read from a version source: a text file whose first line is the version number and whose
// other lines are the changes. The setting file (under Assets) names that file, absolute or relative to the project folder.
public static class WbMissionEditorUpdateChecker
{
	public const float currentVersion = 1.00f;

	public const string SETTING_FILE = "Editor/MissionEditor/UpdateSource.txt";
	public const string DEFAULT_SOURCE = "Assets/Editor/MissionEditor/Version.txt";

	public static IEnumerator checkForUpdate(bool showUpToDate)
	{
		string settingPath = Path.Combine(Application.dataPath, SETTING_FILE);
		string source = File.Exists(settingPath) ? File.ReadAllText(settingPath).Trim() : DEFAULT_SOURCE;
		// A relative source is resolved against the project folder, the parent of Assets, not
		// against Assets.
		string sourcePath = Path.IsPathRooted(source) ? source : Path.Combine(Path.GetDirectoryName(Application.dataPath), source);
		yield return null;

		string[] lines = File.Exists(sourcePath) ? File.ReadAllLines(sourcePath) : new string[0];
		float newestVersion;
		// Invariant culture, so "1.05" parses the same whatever the machine's decimal separator.
		if (lines.Length == 0 || !float.TryParse(lines[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out newestVersion))
		{
			// When showUpToDate is false, an unreadable source gives no dialog at all.
			if (showUpToDate)
			{
				EditorUtility.DisplayDialog("Check for Updates", "The version source '" + source + "' could not be read.", "OK");
			}
			yield break;
		}

		// A source holding only the version line gives empty changes.
		string changes = string.Join("\n", lines, 1, lines.Length - 1).Trim();
		// Versions compare as numbers: "1.1" equals "1.10" and is newer than "1.05".
		if (newestVersion > currentVersion)
		{
			EditorUtility.DisplayDialog("Update available", "Mission Editor v" + newestVersion.ToString("0.00") + " is available (installed: v" + currentVersion.ToString("0.00") + ").\n\n" + changes, "OK");
		}
		else if (showUpToDate)
		{
			EditorUtility.DisplayDialog("No update available", "The Mission Editor v" + currentVersion.ToString("0.00") + " is up to date.\n\n" + changes, "OK");
		}
	}
}
