// Jobs E12 (publish to the workshop), E13 (pick and edit translation keys) and E22 (copy GUISkin styles), run through the editor host.
using System;
using System.IO;
using System.Threading;
using UnityEditor;
using UnityEngine;
using Xunit;

public class PublishLanguageTests : TempProject
{
	// runs frames until the shown window holds the text (the uploader answers from its own process)
	static string waitFor(string text)
	{
		string shown = "";
		// Polls up to 100 times, 100 ms apart (about ten seconds), rendering a frame each time,
		// and returns the last rendering whether or not the text appeared, so a timeout surfaces
		// as a failed Contains with that rendering in the message.
		for (int i = 0; i < 100 && !shown.Contains(text); i++) {
			Thread.Sleep(100);
			shown = EditorHost.Run("frame\nshow Publish to Steam");
		}
		return shown;
	}

	[Fact]
	public void publishUploadsTheModAndUpdatesIt()
	{
		// Both files go into the temporary project folder, so the upload copies from there and
		// nothing outside it is touched.
		string mod = Path.Combine(dir, "crane.wbvm"), preview = Path.Combine(dir, "preview.png");
		File.WriteAllText(mod, "mod");
		// The preview is a real PNG, encoded from a 4 x 4 texture, so picking it through Browse
		// reads a valid image.
		File.WriteAllBytes(preview, new Texture2D(4, 4).EncodeToPNG());
		// Opening the window starts the status check, which answers asynchronously, so the test
		// waits for the connected message before driving any control.
		WbModExporterWindow.open(mod, WbModExporterWindowModType.Vehicle);
		waitFor("Steam running and connected.");
		Assert.Contains("Button \"Upload\" (disabled)", EditorHost.Run("path " + preview + "\nclick Browse\nset Title = Crane\nshow Publish to Steam"));   // no description yet
		// #12 and #15 address controls by position: the first becomes the description and the
		// second the visibility, as item.txt shows below.
		EditorHost.Run("set #12 = Lifts\nset #15 = Public\nclick Upload");
		Assert.Contains("Upload successful!", waitFor("Upload successful!"));
		// Each published item lands in Workshop/<id> under the project; the first upload is given
		// id 1.
		string item = Path.Combine(dir, "Assets/Editor/MissionEditor/SteamUploader/Workshop/1");
		// item.txt holds, in order, the file name, title, description and the visibility's enum
		// name.
		Assert.Equal(new[] { "crane.wbvm", "Crane", "Lifts", "k_ERemoteStoragePublishedFileVisibilityPublic" }, File.ReadAllLines(Path.Combine(item, "item.txt")));
		Assert.True(File.Exists(Path.Combine(item, "preview.png")));

		// The content changes so that the update can be shown to have copied the new bytes rather
		// than the first upload's.
		File.WriteAllText(mod, "mod 2");
		// The result is cleared first so that the next waitFor cannot be satisfied by the first
		// upload's success message still on screen.
		EditorHost.Run("click Clear Upload Result\nclick Update Existing Mod\nclick Get my published files");
		// The list of published files is fetched asynchronously too; waiting for the title and
		// then checking the id ties the listing to the first upload.
		Assert.Contains("ID: 1", waitFor("Title: Crane"));
		EditorHost.Run("click Select\nclick Update Mod");
		Assert.Contains("Upload successful!", waitFor("Upload successful!"));
		Assert.Equal("mod 2", File.ReadAllText(Path.Combine(item, "crane.wbvm")));
		// A single item folder means the update overwrote item 1 instead of publishing a second
		// item.
		Assert.Single(Directory.GetDirectories(Path.GetDirectoryName(item)));
	}

	[Fact]
	public void publishWithoutSteamOffersOnlyTheStatusCheck()
	{
		// With the Workshop folder gone, the uploader reports that it cannot connect, as the
		// assertions below expect.
		Directory.Delete(Path.Combine(dir, "Assets/Editor/MissionEditor/SteamUploader/Workshop"), true);
		// The third argument presets the title; the mod file itself is never written in this test.
		WbModExporterWindow.open(Path.Combine(dir, "crane.wbvm"), WbModExporterWindowModType.Vehicle, "Crane");
		string shown = waitFor("Check Steam Status again");
		Assert.Contains("Please make sure Steam is running", shown);
		// No control whose label contains Upload is drawn, not even a disabled one.
		Assert.DoesNotContain("Upload", shown);
	}

	// opens the key manager the way the language-manager button beside a [LanguageID] field does
	static void openLanguageWindow(WbMission mission)
	{
		// The mission's headline is both the key preselected in the window and the field that the
		// chosen key is written back to.
		WbMissionEditorLanguageWindow.open(mission.headline, 10, 10);
		// The handler goes onto the static instance that open has just set, so each call wires the
		// window it created.
		WbMissionEditorLanguageWindow.instance.OnChosen += chosen => mission.headline = chosen;
	}

	[Fact]
	public void languageWindowChoosesAKeyAndSavesANewOne()
	{
		WbMission mission = new GameObject("Mission").AddComponent<WbMission>();
		openLanguageWindow(mission);
		// Filtering by section and id lists the existing cancel key with its German text.
		Assert.Contains("de: Abbrechen", EditorHost.Run("frame\nset Section = MissionEditor\nset ID = cancel\nshow"));
		// Choosing fires OnChosen and closes the window, so the next frame no longer draws the
		// editor's header.
		Assert.DoesNotContain("== Language Editor", EditorHost.Run("click Choose cancel\nframe\nshow"));
		Assert.Equal("cancel", mission.headline);

		openLanguageWindow(mission);
		// Add Entry both saves the new key and chooses it, which is why the headline changes
		// without a Choose click.
		EditorHost.Run("frame\nclick Sections\nclick New Entry\nset Section = Crane\nset ID = craneLift\nset de = Heben\nset en = Lift\nclick Add Entry");
		Assert.Equal("craneLift", mission.headline);
		// The key file is read back from disk, proving it was written and not only kept in memory.
		WbTextData saved = WbSerializeManager.Deserialize<WbTextData>(Application.streamingAssetsPath + "/Localisation/loca.data", true, true);
		Assert.Contains(saved.entrys, e => e.section == "Crane" && e.key == "craneLift" && e.de == "Heben");
		// TempProject restores the language on Dispose, so switching it here does not leak into
		// other tests.
		WbTextManager.currentLanguage = "en";
		Assert.Equal("Lift", WbTextManager.getText("craneLift"));
	}

	[Fact]
	public void languageWindowSearchesIdsOrTheTextsOfOneLanguage()
	{
		WbMission mission = new GameObject("Mission").AddComponent<WbMission>();
		openLanguageWindow(mission);
		EditorHost.Run("frame\nclick Sections\nclick Search\nset #4 = abbrech");
		// An id search for a German word finds nothing, so the Found popup is empty.
		Assert.Contains("Popup \"Found\" = \n", EditorHost.Run("show"));
		// Searching the German texts instead finds the same key by its text.
		string shown = EditorHost.Run("click Search in Texts\nset Language = de\nset Found = cancel\nshow");
		Assert.Contains("Button \"Choose cancel\"", shown);
	}

	[Fact]
	public void skinEditorCopiesStyles()
	{
		const string skinPath = "Assets/Editor/WbEditorTools/WbEditorGUI/Style/WbEditorStyle.guiskin";
		// The skin is loaded from the temporary copy of Assets, so edits to it never reach the
		// repository's file.
		GUISkin skin = (GUISkin)AssetDatabase.LoadAssetAtPath(skinPath, typeof(GUISkin));
		// Distinct source values make each copy recognisable in the target style.
		skin.button.fontSize = 15;
		EditorStyles.boldLabel.fontStyle = FontStyle.Bold;
		// built-in or custom style to built-in or custom style
		Assert.Contains("Button \"Copy\"", EditorHost.Run("select " + skinPath + "\nset #2 = button\nset #3 = FrameBoxHeader\nclick #4\nset #2 = FrameBoxHeader\nset #3 = window\nclick #4\nshow"));
		// The copied style keeps the target's name and takes the source's font size of 15, and
		// this goes for both custom and built-in targets.
		Assert.Equal(new object[] { "FrameBoxHeader", 15 }, new object[] { skin.customStyles[1].name, skin.customStyles[1].fontSize });
		Assert.Equal(new object[] { "window", 15 }, new object[] { skin.window.name, skin.window.fontSize });
		// editor style to custom style
		Assert.Contains("Copy completed", EditorHost.Run("set #5 = boldLabel\nset #6 = questionMark\nclick #7"));
		Assert.Equal(new object[] { "questionMark", FontStyle.Bold }, new object[] { skin.customStyles[2].name, skin.customStyles[2].fontStyle });
		// a skin without custom styles: the editor style has nowhere to go
		File.WriteAllText(Path.Combine(dir, "Assets/Editor/Plain.guiskin"), "{ \"customStyles\": [] }");
		string plain = EditorHost.Run("select Assets/Editor/Plain.guiskin\nclick #7\nshow");
		Assert.DoesNotContain("Exception", plain);
		Assert.Contains("#7 Button \"Copy\"", plain);
	}
}
