// A temporary copy of the repository's Assets as the editor host's project, so that tests never touch the repository's own.
using System;
using System.IO;
using UnityEditor;
using UnityEngine;

public abstract class TempProject : IDisposable
{
	/// <summary>
	/// a new folder per instance, and so per test, so tests never share a project
	/// </summary>
	protected readonly string dir = Path.Combine(Path.GetTempPath(), "missioneditor_" + Guid.NewGuid().ToString("N"));
	readonly string language = WbTextManager.currentLanguage;   // the mission inspector switches the language

	protected TempProject()
	{
		EngineHost.DataPath = null;   // the repository's Assets
		// copied while DataPath still gives the repository's Assets; only then is it pointed at
		// the copy
		copy(new DirectoryInfo(EngineHost.DataPath), Path.Combine(dir, "Assets"));
		EngineHost.DataPath = Path.Combine(dir, "Assets");
		// reset after the switch, so the host starts on the copy
		EditorHost.Reset();
	}

	public virtual void Dispose()
	{
		// reset first, while the copy still exists
		EditorHost.Reset();
		WbTextManager.currentLanguage = language;
		EngineHost.DataPath = null;
		Directory.Delete(dir, true);
	}

	static void copy(DirectoryInfo from, string to)
	{
		Directory.CreateDirectory(to);
		foreach (FileInfo file in from.GetFiles()) file.CopyTo(Path.Combine(to, file.Name));
		foreach (DirectoryInfo sub in from.GetDirectories()) copy(sub, Path.Combine(to, sub.Name));
	}
}
