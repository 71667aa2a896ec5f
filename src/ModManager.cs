/*
 * Loads the game's mods and answers look-ups on them. Mods are GRFON text files in the Resources
 * folder "Mods"; each file's "modType" says what it holds:
 *   building - each unkeyed entry is one BuildingMod
 *   project  - the whole file is one ProjectMod (its entries are the projects)
 *   squawk   - the whole file is one SquawkMod (its entries are the messages)
 * Files are read once, on the first Init or look-up; every Init then rebuilds the project tree.
 */
using System.Collections.Generic;
using GRFON;
using UnityEngine;

public static class ModManager {

	private static bool loaded = false;
	private static List<BuildingMod> buildingMods = new List<BuildingMod>();
	private static Dictionary<string, BuildingMod> buildingsByTitle = new Dictionary<string, BuildingMod>();
	private static List<ProjectMod> projectMods = new List<ProjectMod>();
	private static List<SquawkMod> squawkMods = new List<SquawkMod>();

	public static void Init() {
		Load();
		ProjectTree.Reload();
	}

	public static List<BuildingMod> BuildingMods() {
		Load();
		return new List<BuildingMod>(buildingMods);
	}

	// null when no building has that title
	public static BuildingMod BuildingModWithTitle(string title) {
		Load();
		BuildingMod bm;
		if (title != null && buildingsByTitle.TryGetValue(title, out bm)) {
			return bm;
		}
		return null;
	}

	// the buildings that grow in a zone; empty for None and Default, which are not zones
	public static List<Mod> BuildingModsForZone(CityGlobals.ZoneType zone) {
		Load();
		List<Mod> mods = new List<Mod>();
		if (zone == CityGlobals.ZoneType.None || zone == CityGlobals.ZoneType.Default) {
			return mods;
		}
		foreach (BuildingMod bm in buildingMods) {
			if (bm.zone == zone) {
				mods.Add(bm);
			}
		}
		return mods;
	}

	public static List<ProjectMod> ProjectMods() {
		Load();
		return new List<ProjectMod>(projectMods);
	}

	public static List<SquawkMod> SquawkMods() {
		Load();
		return new List<SquawkMod>(squawkMods);
	}

	// Multiplier on the launch cost per kg to an orbit: the product of that orbit's cost factors
	// over the projects done (every project in a sandbox game); 1 with none.
	public static float CostFactorForOrbit(Orbit.ID orbit) {
		float factor = 1;
		foreach (ProjectNode node in ProjectTree.AllNodes()) {
			float f;
			if (node.costFactors.TryGetValue(orbit, out f) && GlobalGameState.HasProject(node.shortName)) {
				factor *= f;
			}
		}
		return factor;
	}

	// ------------------------------------------------------------------------

	private static void Load() {
		if (loaded) {
			return;
		}
		loaded = true;

		foreach (TextAsset asset in Resources.LoadAll<TextAsset>("Mods")) {
			GrfonCollection data = new GrfonDeserializer(new GrfonStringInput(asset.text)).Parse();
			string modType = data.GetString("modType", string.Empty).ToLowerInvariant();
			switch (modType) {
			case "building":
				foreach (GrfonNode node in data) {
					if (node is GrfonCollection) {
						AddBuilding(new BuildingMod(node as GrfonCollection, asset.name));
					}
				}
				break;
			case "project":
				projectMods.Add(new ProjectMod(data, asset.name));
				break;
			case "squawk":
				squawkMods.Add(new SquawkMod(data, asset.name));
				break;
			default:
				Debug.LogWarning("Mod " + asset.name + " has unknown modType \"" + modType + "\"");
				break;
			}
		}
		Debug.Log("Loaded mods: " + buildingMods.Count + " buildings, " + projectMods.Count + " project sets, "
			+ squawkMods.Count + " squawk sets");
	}

	// A later building with the same title replaces the earlier one.
	private static void AddBuilding(BuildingMod bm) {
		if (string.IsNullOrEmpty(bm.title)) {
			Debug.LogWarning("Mod " + bm.source + " has a building with no title");
			return;
		}
		BuildingMod old;
		if (buildingsByTitle.TryGetValue(bm.title, out old)) {
			Debug.LogWarning("Mod " + bm.source + " replaces building " + bm.title + " from " + old.source);
			buildingMods[buildingMods.IndexOf(old)] = bm;
		}
		else {
			buildingMods.Add(bm);
		}
		buildingsByTitle[bm.title] = bm;
	}
}
