using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Building a colony in an orbit and managing it, through the Orbit and Manage scenes: the build
// dialog, the statistics, the file dialog, the views, the resident feed, the console, the advisor;
// then the day's rules that cash and population rest on.
[Collection("Engine")]
public class ColonyTests {
	static string Text(string name) { return GameObject.Find(name).GetComponent<Text>().text; }
	static ManageSceneGlobals Globals() { return Object.FindObjectOfType<ManageSceneGlobals>(); }
	static void Click(float x, float y) { TestGame.Click(x, y); }

	// Clicks the IMGUI control the last frame drew with this text
	static void Click(string text) {
		var c = ScreenRecord.controls.Last(k => k.text == text || k.text.EndsWith("] " + text));
		Click(c.rect.center.x, c.rect.center.y);
	}

	static bool Drawn(string text) { return ScreenRecord.controls.Any(c => c.text.Contains(text)); }

	static void Key(KeyCode key) {
		Input.SetKey(key, true);
		TestGame.Frames(1);
		Input.SetKey(key, false);
		TestGame.Frames(1);
	}

	static void NewGame() {
		TestGame.Start();
		GameFiles.CreateGame("G", GlobalGameState.GameMode.Standard);
	}

	// The orbit map, zoomed in on the Earth's orbits, and the build dialog for a design in one
	static void ChooseDesign(string orbit, string design = "Cylinder") {
		TestGame.Load("OrbitScene");
		UIDriver.Press("EarthButton");
		TestGame.Frames(35);
		UIDriver.Press(orbit + "Button");
		TestGame.Frames(2);
		Click(design);
		Click("Open");
	}

	// Builds the colony through the dialog and opens it in the manage scene
	static Colony Build(string name = "Hopeful", string orbit = "LEO", string design = "Cylinder") {
		NewGame();
		return BuildHere(name, orbit, design);
	}

	static Colony BuildHere(string name, string orbit = "LEO", string design = "Cylinder") {
		ChooseDesign(orbit, design);
		UIDriver.Enter("ColonyNameField", name);
		UIDriver.Press("OKButton");
		TestGame.Frames(3);
		return Globals().colony;
	}

	[Fact]
	public void BuildShowsTheGrantsForTheDifficultyAndOpensTheSavedColony() {
		NewGame();
		ChooseDesign("LEO");
		Assert.Equal("Cylinder", Text("DesignNameVal"));
		Assert.Equal("Medium", Text("DifficultyVal"));
		var design = OrbitButton.buildDialog.design;
		double cost = design.TotalCost(Orbit.Get(Orbit.ID.LEO));
		Assert.Equal(TextUtils.Dollars(cost), Text("CostVal"));
		Assert.Equal(Text("CostVal"), Text("BaseGrantVal"));		// cost is under LEO's base grant
		Assert.Equal("$288/m²", Text("GrantRateVal"));			// $200/m² × 1.2² at Medium
		UIDriver.Press("EasyToggle");
		Assert.Equal("Easy", Text("DifficultyVal"));
		Assert.Equal("$346/m²", Text("GrantRateVal"));
		Assert.Equal(TextUtils.Dollars(System.Math.Round(345.6 * design.LivableArea())), Text("BudgetVal"));
		Assert.True(GameObject.Find("OKButton") != null);

		UIDriver.Enter("ColonyNameField", "Hopeful");
		UIDriver.Press("OKButton");
		TestGame.Frames(3);
		Assert.Equal("ManageScene", Application.loadedLevelName);
		Assert.True(File.Exists(FileUtils.PathForColonyFile("Hopeful")));
		var colony = Globals().colony;
		Assert.Equal("Hopeful", colony.name);
		Assert.Equal(Orbit.ID.LEO, colony.orbit.identifier);
		Assert.InRange(colony.cash, 345.6 * design.LivableArea() - 10, 345.6 * design.LivableArea() + 10);	// the budget
	}

	[Fact]
	public void AMapStateThatBeginsEndsTheOneShown() {
		NewGame();
		TestGame.Load("OrbitScene");
		var states = Object.FindObjectsOfType<MapState>();
		MapState earth = states.First(s => s.description == "Earth System"), venus = states.First(s => s.description == "Venus System");
		venus.Begin();
		TestGame.Frames(35);
		earth.Begin();		// Earth comes before Venus in the map
		Assert.Equal(MapState.State.TransitioningOff, venus.state);
	}

	[Fact]
	public void BuildHidesOKWhileTheBudgetIsNegative() {
		NewGame();		// a heavily shielded cylinder costs more than LEO's base grant at Medium
		string cylinder = File.ReadAllText(FileUtils.PathForDesignFile("Cylinder"));
		File.WriteAllText(FileUtils.PathForDesignFile("Heavy"), cylinder.Replace("shielding: 0", "shielding: 30000"));
		ChooseDesign("LEO", "Heavy");
		Assert.StartsWith("$-", Text("BudgetVal"));
		Assert.True(GameObject.Find("OKButton") == null);
		UIDriver.Press("NoobToggle");
		Assert.False(Text("BudgetVal").StartsWith("$-"));
		Assert.True(GameObject.Find("OKButton") != null);
	}

	static string Readout(string path) {
		foreach (var list in Object.FindObjectsOfType<ReadoutList>())
			foreach (var r in list.readouts)
				if (r.contentPath == path) return r.value;
		return null;
	}

	[Fact]
	public void DaysPassShipsArriveAndTheColonyIsSavedOnTheWayAndWhenLeaving() {
		var colony = Build();
		Assert.Equal(TextUtils.Dollars(colony.cash), Readout("stats/econ/cash"));
		Assert.Equal("0.040", Readout("stats/enviro/CO2"));
		long cash = colony.cash;
		TestGame.Frames(30 * 41);
		Assert.InRange(colony.simDays, 4, 5);
		Assert.NotEqual(cash, colony.cash);
		Assert.Equal(TextUtils.Dollars(colony.cash), Readout("stats/econ/cash"));
		Assert.Equal(colony.visitors.ToString(), Readout("stats/pop/vis"));
		Assert.True(Drawn("has arrived"));
		Assert.True(GameObject.Find("HFPassengerShip(Clone)") != null);		// the next one on its way
		string path = FileUtils.PathForColonyFile("Hopeful");
		Assert.Matches("simDays: [1-4]\\b", File.ReadAllText(path));		// saved on the way (30 to 40 s apart)

		UIDriver.Press("BackButton");
		TestGame.Frames(3);
		Assert.Equal("ModeSelectScene", Application.loadedLevelName);
		Assert.Contains("simDays: " + colony.simDays, File.ReadAllText(path));
		Assert.True(File.Exists(FileUtils.PathForSquawkLog("Hopeful")));		// by SceneChange
	}

	[Fact]
	public void FileDialogListsColoniesWithAPreviewOpensDeletesAndCancels() {
		Build("Alpha");
		BuildHere("Beta", "HEO");
		Click("Files...");
		TestGame.Frames(1);
		Assert.True(Drawn("Alpha") && Drawn("Beta"));
		Assert.True(Drawn("Orbit: Low Earth Orbit"));		// Alpha, the first, is selected
		Click("Beta");
		Assert.True(Drawn("Orbit: High Earth Orbit"));
		Click("Cancel");
		Assert.False(Drawn("Choose a colony"));
		Assert.Equal("Beta", Globals().colony.name);
		Assert.Equal(2, FileUtils.AllColonyFiles().Length);

		Click("Files...");
		TestGame.Frames(1);
		Click("Open");		// Alpha
		TestGame.Frames(2);
		Assert.Equal("Alpha", Globals().colony.name);
		Click("Files...");
		TestGame.Frames(1);
		Click("Beta");
		Click("Delete...");
		Assert.True(Drawn("Delete Beta for good?"));
		Click("Delete");
		Assert.False(File.Exists(FileUtils.PathForColonyFile("Beta")));
		TestGame.Frames(150);		// the Colonies palette rereads the folder every 5 s
		Assert.False(Drawn("Beta"));
	}

	[Fact]
	public void PickingAnotherColonyInTheColoniesPaletteLoadsIt() {
		Build("Alpha");
		BuildHere("Beta", "HEO");
		Click("Alpha");
		TestGame.Frames(1);
		Assert.Equal("Alpha", Globals().colony.name);
		Assert.Equal(Orbit.ID.LEO, Globals().colony.orbit.identifier);
	}

	[Fact]
	public void IncomeInfoButtonShowsTheYearsFigures() {
		var colony = Build();
		Click(100, 310);		// the Econ tab
		Input.SetMousePosition(100, 220);		// over Annual Income, which then draws its info button
		TestGame.Frames(1);
		Click(170, 220);
		var income = colony.TotalDailyIncome(false);
		int interest = (int)income.Interest(colony.cash);
		Assert.Equal(1f, GameObject.Find("InfoPanelIncome").GetComponent<CanvasGroup>().alpha);
		Assert.Equal(TextUtils.Dollars(interest * 365), Text("SavingsInterestValue"));
		Assert.Equal(TextUtils.Dollars((income.Total() + interest) * 365), Text("TotalValue"));
	}

	[Fact]
	public void ViewStripSavesAndOpensTheCityViewOfEachLivablePart() {
		var colony = Build();
		Assert.Single(colony.LivableParts());
		Click("In1");
		TestGame.Frames(2);
		Assert.Equal("CityScene", Application.loadedLevelName);
		Assert.Equal(0, SceneChangeData.Find().partIndex);
		Assert.Equal(FileUtils.PathForColonyFile("Hopeful"), SceneChangeData.Find().colonyPath);
		Assert.True(File.Exists(FileUtils.PathForSquawkLog("Hopeful")));		// SceneChange saved before leaving

		TestGame.Load("ManageScene");		// back outside, on the same colony
		TestGame.Frames(1);
		Assert.Equal(-1, SceneChangeData.Find().partIndex);
		Assert.Equal("Hopeful", Globals().colony.name);
		Assert.True(Drawn("[x] Out"));
	}

	[Fact]
	public void SquawksAppearCollapseDragAndTheLastTenAreKept() {
		var colony = Build();
		for (int i = 0; i < 10 && !Drawn("</color>: "); i++) {
			colony.Simulate(10, true);		// ten seconds on: a resident may speak, a ship may dock
			TestGame.Frames(1);
		}
		Assert.True(Drawn("</color>: "));

		var feed = Object.FindObjectOfType<SquawkerUI>();
		float x = feed.xposition, top = Screen.height - feed.size.y;
		Click(x + 16, top + 12);		// the close box
		TestGame.Frames(10);
		Assert.DoesNotContain(ScreenRecord.controls, c => c.text.Contains("</color>: "));
		Click(x + 50, Screen.height - 12);		// the title bar of the collapsed feed
		TestGame.Frames(10);
		Assert.Contains(ScreenRecord.controls, c => c.text.Contains("</color>: "));

		Input.SetMousePosition(x + 50, top + 12);
		Input.SetMouseButton(0, true);
		TestGame.Frames(1);
		Input.SetMousePosition(x - 50, top - 38);		// left (clear of the view strip) and up
		TestGame.Frames(1);
		Input.SetMouseButton(0, false);
		TestGame.Frames(1);
		Assert.Equal(x - 100, feed.xposition);
		Assert.Equal(Screen.height - top + 50, feed.size.y);

		for (int i = 0; i < 12; i++) SquawkerUI.Add(new Squawk("Tester", "message " + i, Squawk.Icon.Info));
		UIDriver.Press("BackButton");
		TestGame.Frames(2);
		string[] kept = File.ReadAllLines(FileUtils.PathForSquawkLog("Hopeful"));
		Assert.Equal(10, kept.Length);
		Assert.Equal("Info\tTester\tmessage 11", kept[0]);
	}

	[Fact]
	public void ConsoleCommandsChangeTheColonyAndAnswerMistakes() {
		var colony = Build();
		Key(KeyCode.F3);
		TestGame.Frames(2);
		var console = Object.FindObjectOfType<CommandConsole>();
		Assert.True(console.visible);
		string banner = console.output[0];		// the name and version, which `vers` prints again
		int xp = GlobalGameState.unspentXP;
		long cash = colony.cash;
		foreach (string command in new[] { "addcash 500", "set co2=0.5", "set unspentxp=42", "embiggen 3", "debiggen",
				"show coll", "hide coll", "vers", "frobnicate", "set co2", "exit" }) {
			Input.TypeText(command);
			TestGame.Frames(1);
			Key(KeyCode.Return);
		}
		Assert.Equal(cash + 500, colony.cash);
		Assert.Equal(0.5f, colony.percentCO2);
		Assert.Equal(colony.totalAirMass * 0.005f, colony.kgCO2, 1);
		Assert.Equal(42, GlobalGameState.unspentXP);
		GlobalGameState.unspentXP = xp;
		foreach (string answer in new[] { "Set city dweller scale to 3", "Set city dweller scale to 1.2", "Building colliders shown",
				"Building colliders hidden", banner, "Unknown command",
				"Invalid syntax.  Try something like: set foo=bar" })
			Assert.Contains(answer, console.output);
		Assert.Equal(0, Camera.main.cullingMask & LayerMask.GetMask("BuildingColliders"));
		Assert.False(console.visible);
	}

	[Fact]
	public void AdvisorShowsATipUntilItIsDemonstrated() {
		NewGame();
		var urgencies = new GRFON.GrfonCollection();
		urgencies["manageGoIn"] = 10;
		FileUtils.WriteToFile(urgencies, FileUtils.PathCombine(FileUtils.GameDataFolder(), "tipinfo.grfon"));
		BuildHere("Hopeful");		// a colony with a livable part to look inside
		TestGame.Frames(10);
		var palette = GameObject.Find("Advisor").GetComponent<Palette>();
		Assert.Equal(Palette.State.Expanded, palette.state);
		Assert.True(Drawn("To look inside your colony"));
		Advisor.Demonstrated("manageGoIn");
		TestGame.Frames(10);
		Assert.Equal(Palette.State.Collapsed, palette.state);
	}

	// The day's rules (Colony.TotalDailyIncome, DailyIncome.Interest, the population step), as
	// ManageSceneGlobals.Update drives them through Colony.Simulate.

	[Fact]
	public void IncomeIsTaxAndTourismLessImports() {
		var colony = Build();
		colony.residents = 100;
		colony.visitors = 50;
		var income = colony.TotalDailyIncome(true);
		Assert.Equal(100 * 100, income.incomeTax);
		Assert.Equal(50 * 200, income.tourism);
		Assert.Equal(-Mathf.RoundToInt(150 * (colony.orbit.costPerKg * 3 + 10)), income.food);	// no farms: all food imported
		Assert.Equal(income.incomeTax + income.tourism + income.food + income.propertyTax + income.upkeep, income.Total());
	}

	[Fact]
	public void ADayAddsIncomeAndInterestWhichCostsDebtFortyTimesWhatCashEarns() {
		var colony = Build();
		foreach (long cash in new long[] { -9125000, 365000000 }) {
			colony.cash = cash;
			colony.Simulate(10, false);		// one day
			long interest = colony.cash - cash - colony.TotalDailyIncome().Total();
			Assert.Equal(cash < 0 ? -1000 : 1000, interest);		// 1/9125 a day on debt, 1/365000 on cash
		}
	}

	[Fact]
	public void PopulationMovesTowardWhatTheColonyCanHold() {
		var colony = Build();
		colony.temperature = 20;
		colony.Simulate(30, false);		// a ship's visit, when people come and go
		Assert.Equal(1, colony.residents);		// a step of 1% toward a small target

		colony.temperature = -60;		// too cold for anyone
		colony.residents = 1000;
		colony.visitors = 0;
		colony.Simulate(30, false);
		Assert.InRange(colony.residents, 1000 - 87, 1000 - 44);		// 10% of the way down, 50 to 150 at a time
	}

	[Fact]
	public void AnAirlessColonyHasNoCO2InsteadOfNaN() {
		NewGame();
		string cylinder = File.ReadAllText(FileUtils.PathForDesignFile("Cylinder"));
		File.WriteAllText(FileUtils.PathForDesignFile("Airless"), cylinder.Replace("atm: 0.9", "atm: 0"));
		var colony = BuildHere("Vacuum", "LEO", "Airless");
		Assert.Empty(colony.LivableParts());
		Assert.Equal(0f, colony.percentCO2);
		colony.Simulate(10, true);
		Assert.Equal(0f, colony.percentCO2);
		Assert.Equal("0.000", Readout("stats/enviro/CO2"));
	}
}
