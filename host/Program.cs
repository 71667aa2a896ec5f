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
		Application.persistentDataPath = FileUtils.RootDataFolder();
		StartUseLogger();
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

	// The usage logger posts to the address a setting names (the log server stand-in on this
	// machine by default), never to the one written in the game's code.
	public static void StartUseLogger() {
		var holder = new GameObject("UseLogger");
		holder.SetActive(false);
		var logger = holder.AddComponent<UseLogger>();
		logger.loggerURL = Environment.GetEnvironmentVariable("USE_LOGGER_URL") ?? "http://127.0.0.1:8765/log";
		holder.SetActive(true);
	}
}
