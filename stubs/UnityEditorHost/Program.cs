// Stand-in for the Unity Editor: reads host commands (see README) from a script file or standard input and plays the
// editor's part through UnityEditor.EditorHost (stubs/Unity/Editor/EditorHost.cs).
using System;
using System.IO;
using UnityEditor;

public static class Program
{
	public static int Main(string[] args)
	{
		EditorHost.Reset();
		TextReader input = args.Length > 0 ? File.OpenText(args[0]) : Console.In;
		bool echo = args.Length > 0, prompt = args.Length == 0 && !Console.IsInputRedirected;
		for (;;)
		{
			if (prompt) Console.Write("> ");
			string line = input.ReadLine();
			if (line == null) break;
			if (echo && line.Trim().Length > 0) Console.WriteLine("> " + line.Trim());
			if (!EditorHost.Execute(line)) break;
		}
		return 0;
	}
}
