/*
 * Manages the per-game save folders: it lists existing games by folder name, checks proposed
 * names, creates a game folder and selects the current game. LoadGame stores the chosen name in
 * current, reloads GlobalGameState and remembers the name in PlayerPrefs under "curGame".
 * CreateGame builds on LoadGame, then sets the mode, saves, and writes the bundled stock designs
 * to disk.
 */
using UnityEngine;
using System.Text;
using System.IO;
using System.Collections.Generic;

public static class GameFiles {
	public static string current;

	public static void MoveOldDataIntoDefaultGame() {
		current = string.Empty;
		var gameName = "Old Game";
		var moved = FileUtils.MoveOldDataFolders(FileUtils.GameDataFolder(gameName));
		if (moved) {
			Debug.Log("Moved old data into " + gameName);
		}
	}

	public static List<string> AllGames() {
		var paths = FileUtils.GetDirectories(FileUtils.GamesFolder());
		var list = new List<string>(paths.Length);
		foreach (var path in paths) {
			list.Add(Path.GetFileName(path));
		}
		return list;
	}

	public static string GetLastGameName() {
		// Returns null when no game has been remembered yet.
		return PlayerPrefs.GetString("curGame", null);
	}

	/// <summary>
	/// A valid name is one folder name not already in use: for example "a/b", "..x" and an existing
	/// game's name all fail.
	/// </summary>
	public static bool IsValidGameName(string name) {
		if (string.IsNullOrEmpty(name)) {
			return false;
		}
		if (name.Contains("/") || name.Contains("\\")) {
			return false;
		}
		if (name.StartsWith(".")) {
			return false;
		}
		if (AllGames().Contains(name)) {
			return false;
		}
		return true;
	}

	public static void CreateGame(string name, GlobalGameState.GameMode mode) {		
		var path = FileUtils.PathCombine( FileUtils.GamesFolder(), name );
		FileUtils.CreateDirectory(path);
		// Loading first resets GlobalGameState, so the mode has to be assigned after it or the
		// loaded value would replace it.
		LoadGame(name);
		GlobalGameState.gameMode = mode;
		GlobalGameState.Save();
		WriteOutStockDesigns();
	}

	public static void LoadGame(string name) {
		current = name;
		GlobalGameState.Load();
		PlayerPrefs.SetString("curGame", current);
		PlayerPrefs.Save();
	}

	static void WriteOutStockDesigns() {
		// Write out the stock colony designs

		var utf8 = new UTF8Encoding();   // To convert UFT8 string to bytes

		// It'll be nice to write this to a custom file with an expandable list, but this will
		// will get the files on the user's disk:
		var designs = Resources.LoadAll("StockDesigns");
		foreach (var obj in designs) {
			var file = obj as TextAsset;
			if (file == null || !file.name.EndsWith(".design")) {
				continue;
			}
			// Strips the suffix to get the design name, for example "Base.design" becomes "Base".
			var name = file.name.Substring(0, file.name.Length - ".design".Length);
			var path = FileUtils.PathForDesignFile(name);
			// The using block closes the stream once the bytes are written.
			using (var outStream = FileUtils.WriteStreamForPath(path)) {
				var bytes = utf8.GetBytes(file.text);
				outStream.Write(bytes, 0, bytes.Length);
			}
			Debug.Log("Copied " + file.name + " to " + path);
		}
	}

}
