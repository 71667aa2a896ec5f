/*
 * Tests of the project map, the cost factors bought projects give parts, and the building
 * catalogue, driven through scene loads and UI presses while checking the static GlobalGameState.
 * Each map test begins with OpenMap, which starts a fresh game in the chosen mode and opens the
 * project scene, so every later press acts on that scene. The "Engine" collection makes xUnit run
 * these tests one after another with the other tests in that collection, which matters because
 * they share static game state.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Mods: the project map (laying out, selecting and buying projects), the cost factors bought
// projects give the parts, and the building catalogue the city looks up.
[Collection("Engine")]
public class ModsTests {
	// A new game with some XP, on the project map opened from the mode select screen.
	static void OpenMap(GlobalGameState.GameMode mode, int xp) {
		TestGame.Start();
		GameFiles.CreateGame("Mods", mode);
		// The XP set here is what AvailXPText reports and what purchases draw on: 120 becomes 20
		// after one purchase in the buying test.
		GlobalGameState.unspentXP = xp;
		TestGame.Load("ModeSelectScene");
		UIDriver.Press("ProjectsButton");
		// Frames give the scene loaded by the press time to build its objects before any
		// GameObject.Find.
		TestGame.Frames(3);
	}

	static string Text(string name) { return GameObject.Find(name).GetComponent<Text>().text; }
	static bool BuyEnabled() { return GameObject.Find("BuyButton").GetComponent<Button>().interactable; }
	static int Arrowheads() {
		// Inactive arrowheads are skipped, so only links drawn for the current selection are
		// counted.
		return GameObject.Find("Lines").transform.Cast<Transform>().Count(t => t.gameObject.activeSelf && t.name.StartsWith("Arrowhead"));
	}

	[Fact]
	public void ProjectMapLaysOutEveryProjectByDepth() {
		OpenMap(GlobalGameState.GameMode.Standard, 0);
		Assert.Equal("ProjectScene", Application.loadedLevelName);
		var nodes = ProjectTree.AllNodes();
		Assert.Equal(7, nodes.Count);
		foreach (ProjectNode node in nodes) {
			var pos = GameObject.Find(node.shortName).GetComponent<RectTransform>().anchoredPosition;
			// Columns are 220 apart from 112, so depth 0 sits at x=112 and depth 3 at x=772.
			Assert.Equal(112 + 220 * node.depth, pos.x);
			// Each depth and row pair holds exactly one node, so no two nodes overlap.
			Assert.Single(nodes, n => n.depth == node.depth && n.row == node.row);
		}
		// an alternative prerequisite counts for depth too: Fusion follows SSP (depth 2)
		Assert.Equal(3, ProjectTree.Get("Fusion").depth);
		Assert.Equal("0 XP available", Text("AvailXPText"));
		// No project is selected yet, and the buy button only appears once one is.
		Assert.Null(GameObject.Find("BuyButton"));
	}

	[Fact]
	public void BuyingNeedsXPAndPrerequisitesSpendsTheXPAndIsKept() {
		OpenMap(GlobalGameState.GameMode.Standard, 120);
		UIDriver.Press("SSP");
		Assert.Equal("Space Solar Power", Text("ProjNameText"));
		Assert.Contains("Power satellites", Text("DescriptionText"));
		Assert.Equal("Requires: Reusable Launchers, Solar System Net\n\nCost: 250 XP", Text("RequirementsText"));
		Assert.False(BuyEnabled());
		UIDriver.Press("NukePower");
		Assert.False(BuyEnabled());			// 150 XP, only 120 to spend

		UIDriver.Press("ReusableLaunch");
		Assert.True(BuyEnabled());
		UIDriver.Press("BuyButton");
		// 120 minus 20 shows ReusableLaunch cost 100 XP.
		Assert.Equal(20, GlobalGameState.unspentXP);
		Assert.Equal("Completed", Text("BuyButton/Text"));
		Assert.False(BuyEnabled());
		Assert.Equal("20 XP available", Text("AvailXPText"));

		// a restart reads it back from the game's data
		GlobalGameState.projectsDone.Clear();
		// Clearing the in-memory state first proves that LoadGame restores these values from the
		// saved game.
		GlobalGameState.unspentXP = 0;
		GameFiles.LoadGame("Mods");
		Assert.Equal(new[] { "ReusableLaunch" }, GlobalGameState.projectsDone);
		Assert.Equal(20, GlobalGameState.unspentXP);
		TestGame.Load("ProjectScene");
		Assert.NotNull(GameObject.Find("ReusableLaunch/DoneIndicator"));
		Assert.Null(GameObject.Find("NukePower/DoneIndicator"));
		Assert.Empty(TestGame.Errors());
	}

	[Fact]
	public void SelectingANodeRedrawsOnlyItsLinksAndKeepsTheNodes() {
		OpenMap(GlobalGameState.GameMode.Standard, 0);
		UIDriver.Press("SSP");			// from ReusableLaunch and SpaceNet, to Fusion and SolarShielding
		TestGame.Frames(1);
		Assert.Equal(4, Arrowheads());
		UIDriver.Press("NukePower");	// to Fusion
		TestGame.Frames(1);
		Assert.Equal(1, Arrowheads());
		foreach (ProjectNode node in ProjectTree.AllNodes())
			Assert.NotNull(GameObject.Find(node.shortName));
	}

	[Fact]
	public void SandboxHidesBuyingAndCountsEveryProjectDone() {
		OpenMap(GlobalGameState.GameMode.Sandbox, 0);
		UIDriver.Press("Fusion");
		Assert.Equal("Fusion Power", Text("ProjNameText"));
		Assert.Null(GameObject.Find("BuyButton"));
		foreach (ProjectNode node in ProjectTree.AllNodes())
			Assert.NotNull(GameObject.Find(node.shortName + "/DoneIndicator"));
		// In sandbox every project counts as done, so HEO combines two factors, 0.85 and 0.9, the
		// same product expected for HEO after buying in the next test.
		Assert.Equal(0.85f * 0.9f, ModManager.CostFactorForOrbit(Orbit.ID.HEO), 5);
	}

	[Fact]
	public void BoughtCostFactorProjectLowersPartCostInItsOrbits() {
		OpenMap(GlobalGameState.GameMode.Standard, 1000);
		HabPart part = new HabDesign().CreatePart("HabPartCylinder");
		var orbits = new[] { Orbit.ID.LEO, Orbit.ID.HEO, Orbit.ID.L1, Orbit.ID.VenusLow }.Select(Orbit.Get).ToArray();
		var before = orbits.Select(o => part.Cost(o)).ToArray();
		// With nothing bought, every orbit's factor is 1.
		Assert.All(orbits, o => Assert.Equal(1f, ModManager.CostFactorForOrbit(o.identifier)));

		foreach (string proj in new[] { "ReusableLaunch", "LunarMining" }) {
			UIDriver.Press(proj);
			UIDriver.Press("BuyButton");
		}
		// Expected factors per orbit in order: LEO 0.8, HEO 0.85×0.9, L1 0.75, VenusLow unchanged
		// at 1.
		var factors = new[] { 0.8, 0.85 * 0.9, 0.75, 1 };
		for (int i = 0; i < orbits.Length; i++) {
			// Only the share above the base cost is scaled, so in LEO the expected cost is base
			// plus 0.8 times that share.
			double launch = before[i] - part.BaseCost();
			// The tolerance is one ten-thousandth of the part's cost before the purchases.
			Assert.Equal(part.BaseCost() + launch * factors[i], part.Cost(orbits[i]), 1e-4 * before[i]);
		}
	}

	[Fact]
	public void BuildingCatalogueGivesEachZoneItsBuildingsAndTheCityMakesThemByTitle() {
		TestGame.Start();
		foreach (var zone in new[] { CityGlobals.ZoneType.Residential, CityGlobals.ZoneType.Commercial, CityGlobals.ZoneType.Agricultural }) {
			// The cast yields null for a mod that is not a BuildingMod, and the next assertion
			// then fails on it.
			var mods = ModManager.BuildingModsForZone(zone).Select(m => m as BuildingMod).ToList();
			Assert.All(mods, bm => Assert.Equal(zone, bm.zone));

			// as the city grows one: made from its title, with its model as child 0
			CityPartBuilding building = mods[0].CreateCityPart();
			Assert.Equal(mods[0].InfoTitle(), building.GetDisplayName());
			// The model child's name begins with the title followed by a space.
			Assert.StartsWith(mods[0].title + " ", building.transform.GetChild(0).name);
			Assert.Same(mods[0], ModManager.BuildingModWithTitle(mods[0].title));
		}
		Assert.Empty(TestGame.Errors());
	}
}
