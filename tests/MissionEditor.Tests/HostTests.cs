// The editor host's commands on a project window in-process: a field set by its label, a file panel answered by `path`,
// a disabled button as `show` prints it, a click that switches the view (the mod exporter of job E12).
using System.IO;
using UnityEditor;
using Xunit;

public class HostTests : TempProject
{
	[Fact]
	public void ExporterWindowTakesInputAndSwitchesToUpdate()
	{
		string mod = Path.Combine(dir, "m.wbm"), preview = Path.Combine(dir, "p.png");
		File.WriteAllText(mod, "");
		WbModExporterWindow.open(mod, WbModExporterWindowModType.Mission, "", "");
		PublishLanguageTests.waitFor("Steam running and connected.");

		string shown = EditorHost.Run("set Title = Crane Job\npath " + preview + "\nclick Browse\nshow Publish to Steam");
		Assert.Equal("Crane Job", WbModExporterWindow.window.modTitle);
		Assert.Contains("OpenFilePanel:  -> " + preview, shown);
		Assert.Contains("TextField \"\" = " + preview, shown);
		Assert.Contains("Button \"Upload\" (disabled)", shown);   // no description yet

		shown = EditorHost.Run("click Update Existing Mod\nshow Publish to Steam");
		Assert.Contains("Button \"Get my published files\"", shown);
		Assert.DoesNotContain("Button \"Upload\"", shown);
	}
}
