using System;
using GRFON;
using System.Collections.Generic;
using System.Linq;

// GlobalGameState is anything we want to be global in scope -- defined at
// the highest level.

// Global state is saved to a file. We could set it up so that it auto-saves
// every time it changes, but for now I'm going to call Save() explicitly.

/// <summary>
/// Global game state.
/// </summary>
public static class GlobalGameState {
	public enum GameMode {
		Standard,
		Sandbox
	}

	public static GameMode gameMode;

	public static int spentXP = 0;
	public static int totalXP { get { return spentXP + unspentXP; } }

	public static int unspentXP = 0;
	public static List<string> projectsDone = new List<string>();

	/// <summary>
	/// Attempts to spend a given amount of earned XP;
	/// reduces unspentXP and increases spentXP.
	/// </summary>
	/// <returns><c>true</c>, if XP was spent (enough was available), <c>false</c> otherwise.</returns>
	/// <param name="amount">Amount.</param>
	public static bool SpendXP(int amount) {
		if (amount > unspentXP) {
			return false;
		}
		spentXP += amount;
		unspentXP -= amount;
		return true;
	}

	public static bool HasProject(string shortName) {
		return gameMode == GameMode.Sandbox || projectsDone.Contains(shortName);
	}

	public static bool IsSandbox() {
		return gameMode == GameMode.Sandbox;
	}

	public static void Load() {
		var path = FilePath();
		var stream = FileUtils.ReadStreamForPath(path);
		var deserializer = new GRFON.GrfonDeserializer( new GrfonStreamInput(stream) );
		if (stream != null) FileUtils.Dispose(stream);	// an open read stream would block Save
		var root = deserializer.Parse() as GrfonCollection;
		if (root == null) {
			root = new GrfonCollection();
		}
		gameMode = (GameMode)Enum.Parse(typeof(GameMode), root.GetString("gameMode", GameMode.Sandbox.ToString()), true);
		spentXP = root.GetInt("spentXP", 0);
		unspentXP = root.GetInt("unspentXP", 0);
		projectsDone = root.GetStringList("projects", true);
	}

	public static void Save() {
		var root = new GrfonCollection();
		root["gameMode"] = gameMode.ToString();
		root["spentXP"] = spentXP;
		root["unspentXP"] = unspentXP;
		root["projects"] = ToCollection(projectsDone);
		FileUtils.WriteToFile( root, FilePath() );
	}

	static string FilePath() {
		return FileUtils.PathCombine( FileUtils.GameDataFolder(), "gamedata.grfon" );
	}

	static GrfonCollection ToCollection(List<string> strings) {
		var coll = new GrfonCollection();
		foreach (var s in strings) {
			coll.Add(new GrfonValue(s));
		}
		return coll;
	}


}
