using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// Tests touch the engine's static state, so they run one at a time.
[CollectionDefinition("Engine", DisableParallelization = true)]
public class EngineCollection { }

// Starts the game as the host does, with its data under a fresh temporary HOME, and records
// what it logs.
public static class TestGame {
	public static readonly List<string> log = new List<string>();

	public static void Start(string scene = null) {
		string home = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(home);
		Environment.SetEnvironmentVariable("HOME", home);
		Environment.SetEnvironmentVariable("USE_LOGGER_URL", "http://127.0.0.1:9/log");
		Engine.Reset();
		log.Clear();
		Debug.logHandler = line => log.Add(line);
		Application.persistentDataPath = FileUtils.RootDataFolder();
		Program.StartUseLogger();
		Scenes.Register();
		if (scene != null) Load(scene);
	}

	public static void Load(string scene) {
		Engine.LoadSceneNow(scene);
		Frames(1);
	}

	public static void Frames(int n) {
		for (int i = 0; i < n; i++) Engine.Step();
	}

	// A left click at a screen point, pixels from the top left, as the host's `click` does.
	public static void Click(float x, float y) {
		Input.SetMousePosition(x, y);
		Input.SetMouseButton(0, true);
		Frames(1);
		Input.SetMouseButton(0, false);
		Frames(1);
	}

	public static List<string> Errors() { return log.FindAll(l => l.StartsWith("Error") || l.StartsWith("Exception")); }
}
