// Stand-in for the Steam uploader SteamUpload.exe that the mod exporter (WbModExporterWindow) runs. It speaks the
// exporter's command-line protocol (-checkSteam, -publishedFiles, -upload -filePath#..# -previewFilePath#..# -title#..#
// -description#..# -visibility#..# [-updateId#..#]) and answers with the lines the exporter reads. The workshop is the
// local folder Workshop/ beside the uploader (Steam counts as running while it exists); one folder per published item
// holds the mod file, the preview and item.txt (file name, title, description, visibility). It never calls any network address.
using System;
using System.IO;
using System.Linq;

static class SteamUpload
{
	static int Main(string[] args)
	{
		string workshop = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "..", "Workshop"));
		if (!Directory.Exists(workshop) || args.Contains("-checkSteam")) {
			Console.WriteLine("steamStatus:" + Directory.Exists(workshop));
			return 0;
		}
		if (args.Contains("-publishedFiles")) {
			foreach (string dir in Directory.GetDirectories(workshop).OrderBy(d => ulong.Parse(Path.GetFileName(d))))
				Console.WriteLine("PublishedFile#" + Path.GetFileName(dir) + "#" + string.Join("#", File.ReadAllLines(Path.Combine(dir, "item.txt"))) + "#YOUR_STEAM_APP_ID");
			return 0;
		}
		if (!args.Contains("-upload")) return 1;
		try {
			ulong id = ulong.Parse("0" + value(args, "updateId"));
			if (id == 0) id = Directory.GetDirectories(workshop).Select(d => ulong.Parse(Path.GetFileName(d))).DefaultIfEmpty(0UL).Max() + 1;
			else if (!Directory.Exists(Path.Combine(workshop, id.ToString()))) throw new IOException("no published file " + id);
			string dir = Directory.CreateDirectory(Path.Combine(workshop, id.ToString())).FullName, itemPath = Path.Combine(dir, "item.txt");
			string file = value(args, "filePath"), preview = value(args, "previewFilePath");
			string[] item = File.Exists(itemPath) ? File.ReadAllLines(itemPath) : new string[4];
			if (item[0] != null) File.Delete(Path.Combine(dir, item[0]));
			File.Copy(file, Path.Combine(dir, Path.GetFileName(file)), true);
			if (preview.Length > 0) File.Copy(preview, Path.Combine(dir, "preview" + Path.GetExtension(preview)), true);
			// an update keeps the title and description that it does not set
			item = new[] { Path.GetFileName(file), orOld(value(args, "title"), item[1]), orOld(value(args, "description"), item[2]), value(args, "visibility") };
			File.WriteAllLines(itemPath, item);
			Console.WriteLine("PublishFinished");
		}
		catch (Exception e) {
			Console.Error.WriteLine(e.Message);
			Console.WriteLine("PublishError");
		}
		return 0;
	}

	// "-name#value#" (the quotes around the value are taken off by the command-line parser)
	static string value(string[] args, string name)
	{
		string arg = args.FirstOrDefault(a => a.StartsWith("-" + name + "#"));
		return arg == null ? string.Empty : arg.Substring(name.Length + 2).TrimEnd('#').Trim('"');
	}

	static string orOld(string value, string old) { return value.Length > 0 || old == null ? value : old; }
}
