// The host: does what the Unity player does for a built game. It registers the scene and prefab
// builders, loads the title scene, then runs frames and feeds input from typed commands.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Program {
	public static int Main(string[] args) {
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
		Scenes.Register();
		Engine.LoadSceneNow("TitleScene");
		Engine.Step();
		string line;
		while (!Application.quitRequested && (line = input.ReadLine()) != null) {
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) continue;
			Console.WriteLine("> " + line);
			if (!Commands.Run(line)) break;
		}
		return 0;
	}
}
