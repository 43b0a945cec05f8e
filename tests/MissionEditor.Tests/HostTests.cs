// The editor host driving a project window in-process: the mod exporter (job E12's window) as a user sees and clicks it.
using System;
using System.IO;
using UnityEditor;
using Xunit;

public class HostTests : IDisposable
{
	readonly string dir = Path.Combine(Path.GetTempPath(), "hosttests_" + Guid.NewGuid().ToString("N"));

	public HostTests()
	{
		Directory.CreateDirectory(Path.Combine(dir, "Assets"));
		EngineLink.DataPath = Path.Combine(dir, "Assets");
		EditorHost.Reset();
	}

	public void Dispose()
	{
		EditorHost.Reset();
		EngineLink.DataPath = null;
		Directory.Delete(dir, true);
	}

	[Fact]
	public void ExporterWindowTakesInputAndSwitchesToUpdate()
	{
		string mod = Path.Combine(dir, "m.wbm"), preview = Path.Combine(dir, "p.png");
		File.WriteAllText(mod, "");
		WbModExporterWindow.open(mod, WbModExporterWindowModType.Mission, "", "");
		// no uploader in the temporary Assets: the status check fails and offers to check again
		Assert.Contains("Button \"Check Steam Status again\"", EditorHost.Run("frame\nshow Publish to Steam"));

		WbModExporterWindow.window.steamStatus = true;
		string shown = EditorHost.Run("frame\nset Title = Crane Job\npath " + preview + "\nclick Browse\nshow Publish to Steam");
		Assert.Equal("Crane Job", WbModExporterWindow.window.modTitle);
		Assert.Contains("OpenFilePanel:  -> " + preview, shown);
		Assert.Contains("TextField \"\" = " + preview, shown);
		Assert.Contains("Button \"Upload\" (disabled)", shown);   // no description yet

		shown = EditorHost.Run("click Update Existing Mod\nshow Publish to Steam");
		Assert.Contains("Button \"Get my published files\"", shown);
		Assert.DoesNotContain("Button \"Upload\"", shown);
	}
}
