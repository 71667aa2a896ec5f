/*
 * Drives the habitat designer through the test engine the way a player would. Each test calls
 * StartDesigner first, because every other helper reads HabDesigner.Instance and the controls that
 * scene draws. Helpers click controls found in ScreenRecord.controls by kind and text, drag parts
 * at their screen points, and run frames between steps. The tests then read back the live design,
 * the info panels, the design files on disk and the achievement state. The collection attribute
 * puts the class with the other "Engine" tests, and xUnit does not run those in parallel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GRFON;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The habitat designer, reached from the mode-select screen: parts, info panels, moving parts,
// design files and achievements.
[Collection("Engine")]
public class DesignerTests {
	/// <summary>
	/// A getter rather than a stored field, so after a scene change it returns whichever designer
	/// instance is current.
	/// </summary>
	static HabDesigner Designer { get { return HabDesigner.Instance; } }
	/// <summary>
	/// The live part list of the current design, so after New or Open it reflects the replacement
	/// design.
	/// </summary>
	static List<HabPart> Parts { get { return Designer.design.parts; } }

	// A new game (its own name, so no achievement dates carry over), then Design on the mode-select screen
	static void StartDesigner(GlobalGameState.GameMode mode = GlobalGameState.GameMode.Standard) {
		TestGame.Start();
		// GUID format "N" gives 32 hex digits without hyphens, and the first eight make a name
		// such as "D3f9a0c1b".
		GameFiles.CreateGame("D" + Guid.NewGuid().ToString("N").Substring(0, 8), mode);
		TestGame.Load("ModeSelectScene");
		UIDriver.Press("DesignButton");
		// Three frames give the scene change time to happen before the level name is checked.
		TestGame.Frames(3);
		Assert.Equal("DesignScene", Application.loadedLevelName);
	}
	static void Click(float x, float y) { TestGame.Click(x, y); }
	static void Click(DrawnControl c) { Click(c.rect.center.x, c.rect.center.y); }
	/// <summary>
	/// Last picks the most recently recorded control when the same kind and text appear more than
	/// once. LINQ's Last throws if nothing matches, which fails the test.
	/// </summary>
	static DrawnControl Control(string kind, string text) { return ScreenRecord.controls.Last(c => c.kind == kind && c.text == text); }
	static void Click(string kind, string text) { Click(Control(kind, text)); }
	static void ClickPart(HabPart part) {
		Vector3 p = Camera.main.WorldToScreenPoint(part.transform.position);
		// WorldToScreenPoint measures y upward from the bottom, while the GUI clicks measure it
		// downward from the top, so y is flipped against Screen.height.
		Click(p.x, Screen.height - p.y);
	}
	/// <summary>
	/// Presses at the part, then moves the pointer in four equal steps, one frame each, and
	/// releases. For dx 100 the offsets are 25, 50, 75 and 100 pixels, so the designer sees a
	/// motion spread over several frames rather than one jump.
	/// </summary>
	static void Drag(HabPart part, float dx, float dy) {
		Vector3 p = Camera.main.WorldToScreenPoint(part.transform.position);
		float x = p.x, y = Screen.height - p.y;
		Input.SetMousePosition(x, y);
		Input.SetMouseButton(0, true);
		TestGame.Frames(1);
		for (int i = 1; i <= 4; i++) {
			Input.SetMousePosition(x + dx * i / 4, y + dy * i / 4);
			TestGame.Frames(1);
		}
		Input.SetMouseButton(0, false);
		TestGame.Frames(2);
	}

	// A palette tab (Living, Structure, Power, Utility; Shape, Use; Habitat, Cost, Appeal, Bio)
	static void Tab(string name) { Click(ScreenRecord.controls.Last(c => c.kind == "Toggle" && c.text.EndsWith("] " + name))); }
	static void AddPart(string tab, string button) {
		Tab(tab);
		Click("Button", button);
		TestGame.Frames(1);
	}
	static List<string> MenuButtons(string tab) {
		Tab(tab);
		// Keeps only buttons whose left edge is at x 20, in the order they were recorded, and the
		// asserts compare that order.
		return ScreenRecord.controls.Where(c => c.kind == "Button" && c.rect.x == 20).Select(c => c.text).ToList();
	}
	/// <summary>
	/// Reads the title of the readout list at "ctl/geom", which the first test expects to match the
	/// TypeName of the part just added.
	/// </summary>
	static string SelectedTitle() { return UnityEngine.Object.FindObjectsOfType<ReadoutList>().First(l => l.path == "ctl/geom").title; }

	// Types into a control's value field and presses Return
	static void SetControl(string title, string text) {
		var t = ScreenRecord.controls.Last(c => c.kind == "Box" && c.text.StartsWith(title));
		// The value field is the text field exactly 20 pixels above the title box and to its
		// right.
		Click(ScreenRecord.controls.Last(c => c.kind == "TextField" && c.rect.y == t.rect.y - 20 && c.rect.x > t.rect.x));
		// Ten backspaces clear at most ten characters of the old value before the new text goes
		// in.
		Input.TypeText(new string('\b', 10) + text + "\n");
		TestGame.Frames(2);
	}

	// Opens a readout's info panel from its info (or caution) button
	static InfoPanelBase OpenInfo(string tab, string title) {
		Tab(tab);
		var t = ScreenRecord.controls.Last(c => c.kind == "Box" && c.rect.x >= 1030 && c.text.StartsWith(title));
		// The info button is clicked 20 pixels left of the box's right edge and 5 pixels above its
		// top.
		Click(t.rect.xMax - 20, t.rect.y - 5);
		return GameObject.Find("InfoPanel").GetComponent<InfoPanelBase>();
	}

	[Fact]
	public void PartsMenuAddsEachKindAndPowerPartsNeedTheirProjects() {
		StartDesigner();
		// With no projects done, Solar Panel is the only power part offered. Adding "Fusion" to
		// projectsDone adds the Fusion Plant after it.
		Assert.Equal(new[] { "Solar Panel" }, MenuButtons("Power"));
		GlobalGameState.projectsDone.Add("Fusion");
		Assert.Equal(new[] { "Solar Panel", "Fusion Plant" }, MenuButtons("Power"));
		// From here on Sandbox mode is in force, and the Power tab also lists parts whose projects
		// are not done, such as the nuke plant expected below.
		GlobalGameState.gameMode = GlobalGameState.GameMode.Sandbox;

		var types = new List<string>();
		foreach (string tab in new[] { "Living", "Structure", "Power", "Utility" })
			foreach (string button in MenuButtons(tab)) {
				AddPart(tab, button);
				types.Add(Parts.Last().GetType().Name);
				// Each part added becomes the selected part, so the geometry readout shows its
				// type name.
				Assert.Equal(Parts.Last().TypeName, SelectedTitle());
			}
		Assert.Equal(new[] { "HabPartCylinder", "HabPartSphere", "HabPartTorus", "HabPartBarbell", "HabPartBox", "HabPartTube",
			"HabPartBearing", "HabPartSolarPanel", "HabPartNukePlant", "HabPartFusionPlant", "HabPartRectenna", "HabPartMirror",
			"HabPartCommDish", "HabPartRadiator", "HabPartDocks" }, types);
		// Each new part joins the one selected before it, while that one has a free point
		Assert.Contains(Parts[1].Attachments(), a => a.target == Parts[0]);
	}

	[Fact]
	public void ReadoutButtonsOpenTheirInfoPanels() {
		StartDesigner();
		AddPart("Living", "Cylinder");
		Assert.IsType<InfoPanelCost>(OpenInfo("Habitat", "Total Cost"));
		Assert.Equal("Total Cost", GameObject.Find("InfoPanel").GetComponent<InfoPanelBase>().title);
		TestGame.Frames(1);		// the explanation wraps, so the figures stay inside the panel
		Rect window = ScreenRecord.controls.Last(c => c.kind == "Window").rect;
		string total = TextUtils.Dollars(Designer.design.TotalCost(Designer.analysisOrbit));
		// The expected text comes from TotalCost at the designer's analysisOrbit, formatted by
		// TextUtils.Dollars. The control's bottom-right corner must lie inside the window.
		Assert.Contains(ScreenRecord.controls, c => c.text == total && window.Contains(c.rect.max));
		Assert.IsType<InfoPanelTemperature>(OpenInfo("Habitat", "Temperature"));
		Assert.IsType<InfoPanelMass>(OpenInfo("Cost", "Part Mass"));
		// The Part Cost panel is checked only by its title, not by its type.
		Assert.Equal("Part Cost", OpenInfo("Cost", "Part Cost").title);
		Assert.IsType<InfoPanelStability>(OpenInfo("Appeal", "Stability Ratio"));
		Assert.IsType<InfoPanelShielding>(OpenInfo("Bio", "Total Shielding"));
		Assert.IsType<InfoPanelRadiation>(OpenInfo("Bio", "Radiation"));
		TestGame.Frames(1);
		// After each panel has been opened in turn, a window is still drawn.
		Assert.Contains(ScreenRecord.controls, c => c.kind == "Window");
	}

	[Fact]
	public void PartsMoveTogetherDetachWhenDraggedAwayAndDelete() {
		StartDesigner();
		AddPart("Living", "Cylinder");
		AddPart("Living", "Sphere");
		HabPart cylinder = Parts[0], sphere = Parts[1];
		Vector3 cylStart = cylinder.transform.position, sphStart = sphere.transform.position;

		Drag(sphere, 100, 0);		// sideways: the joined cylinder comes along
		Vector3 moved = sphere.transform.position - sphStart;
		Assert.True(moved.x > 50f);
		// Exact equality: the joined cylinder moves by the very same offset as the sphere.
		Assert.Equal(cylStart + moved, cylinder.transform.position);
		Assert.Contains(sphere.Attachments(), a => a.target == cylinder);
		// After a drag, designPos follows the transform.
		Assert.Equal(sphere.transform.position, sphere.designPos);

		Drag(sphere, 0, -100);		// straight away from the cylinder: it comes loose
		Assert.DoesNotContain(sphere.Attachments(), a => a.target != null);
		Assert.DoesNotContain(cylinder.Attachments(), a => a.target != null);
		// The cylinder stays where the first drag left it, because the second drag no longer
		// carries it.
		Assert.Equal(cylStart + moved, cylinder.transform.position);

		ClickPart(cylinder);
		Click("Button", "Delete Part");
		TestGame.Frames(1);
		Assert.Equal(new[] { sphere }, Parts);
		// Unity's overloaded == treats a destroyed object as null while the C# reference still
		// exists, which Assert.Null would not see.
		Assert.True(cylinder == null);
	}

	// Each part's own fields: its settings, as the Inspector would list them
	// What a part saves, without its (empty) internal data that loading adds
	static List<string> Saved(HabDesign design) {
		return design.parts.Select(p => {
			GrfonCollection data = p.GetSaveData(design);
			// Keys are sorted, so the result does not depend on the order GetSaveData adds them.
			// An entry reads like "HabPartCylinder key: value; key: value".
			return p.GetType().Name + " " + string.Join("; ", data.Keys.Where(k => k != "internalData").OrderBy(k => k).Select(k => k + ": " + data[k]));
		}).ToList();
	}
	static void SaveAs(string name) {
		// The name field is the first text field at y 10. Twenty backspaces clear the old name
		// before the new one is typed.
		Click(ScreenRecord.controls.First(c => c.kind == "TextField" && c.rect.y == 10));
		Input.TypeText(new string('\b', 20) + name);
		TestGame.Frames(1);
		Click("Button", "Save");
	}
	static void Open(string name) {
		Click("Button", "Files...");
		TestGame.Frames(1);
		// File entries are matched on "] " + name, in the same way as the tabs.
		Click(ScreenRecord.controls.Last(c => c.kind == "SelectionGrid" && c.text.EndsWith("] " + name)));
		Click("Button", "Open");
		TestGame.Frames(1);
	}

	[Fact]
	public void DesignsSaveStartNewAndLoadBack() {
		StartDesigner();
		AddPart("Living", "Cylinder");
		Tab("Use");
		// The spin is set on the cylinder while it is still selected, before the torus is added,
		// and is read back after the reload below.
		SetControl("Spin (RPM)", "3");
		AddPart("Living", "Torus");
		var saved = Saved(Designer.design);
		SaveAs("Hab");
		Assert.True(File.Exists(FileUtils.PathForDesignFile("Hab")));

		Click("Button", "New");
		// New leaves an empty part list.
		Assert.Empty(Parts);
		Open("Hab");
		Assert.Equal("Hab", Designer.design.name);
		// The save data of every part, compared before saving and after reopening, must be the
		// same.
		Assert.Equal(saved, Saved(Designer.design));
		Assert.Equal(3f, Parts[0].spinRPM);
		Assert.Contains(Parts[1].Attachments(), a => a.target == Parts[0]);

		Open("Torus");
		// The Torus design opens with five parts in this order, and its radiator, at index 4, is
		// joined to the torus.
		Assert.Equal(new[] { "HabPartTorus", "HabPartBearing", "HabPartDocks", "HabPartSolarPanel", "HabPartRadiator" },
			Parts.Select(p => p.GetType().Name));
		Assert.Contains(Parts[4].Attachments(), a => a.target == Parts[0]);

		// parts of an unknown type, or of one that is no part, are left out of the load
		string torus = File.ReadAllText(FileUtils.PathForDesignFile("Torus"));
		File.WriteAllText(FileUtils.PathForDesignFile("Odd"), torus.Replace("HabPartDocks", "HabPartWarpDrive").Replace("HabPartSolarPanel", "CylinderMesh"));
		Open("Odd");
		// The status label at y 40 reports the load.
		Assert.Equal("Loaded Odd", ScreenRecord.controls.Last(c => c.kind == "Label" && c.rect.y == 40).text);
		// Two entries are dropped, so the radiator moves from index 4 to 2 and still joins the
		// torus.
		Assert.Equal(new[] { "HabPartTorus", "HabPartBearing", "HabPartRadiator" }, Parts.Select(p => p.GetType().Name));
		Assert.Contains(Parts[2].Attachments(), a => a.target == Parts[0]);
		// No objects are built for the dropped entries, and no exception is logged.
		Assert.Null(GameObject.Find("WarpDrive"));
		Assert.Null(GameObject.Find("CylinderMesh"));
		Assert.DoesNotContain(TestGame.log, l => l.StartsWith("Exception"));
		UIDriver.Press("BackButton");		// the advisor noted the spin and saves its tips on the way out
		TestGame.Frames(2);
		// The tips file is written into the game data folder.
		Assert.True(File.Exists(FileUtils.PathCombine(FileUtils.GameDataFolder(), "tipinfo.grfon")));
	}

	[Fact]
	public void DesignChangeUnlocksAnAchievementOnce() {
		StartDesigner();
		AddPart("Living", "Cylinder");
		AddPart("Living", "Sphere");
		TestGame.Frames(1);
		// The second part counts as a design change, which unlocks firstDesign.
		Assert.True(AchievementWatcher.IsAchieved("firstDesign"));
		// The achievement adds 25 unspent XP.
		Assert.Equal(25, GlobalGameState.unspentXP);
		string dates = File.ReadAllText(Path.Combine(FileUtils.GameDataFolder(), "Achievements.grfon"));
		// Achievements.grfon records the key with the current date in year-month-day form.
		Assert.Contains("firstDesign: " + DateTime.Now.ToString("yyyy-MM-dd"), dates);
		Assert.Contains("Drawing Board", GameObject.Find("AchievementText").GetComponent<Text>().text);
		// Alpha 1 means the achievement display is fully shown.
		Assert.Equal(1f, GameObject.Find("AchievementDisplay").GetComponent<CanvasGroup>().alpha);

		AddPart("Living", "Torus");
		TestGame.Frames(1);
		Assert.Equal(25, GlobalGameState.unspentXP);
		// A further design change adds no XP, and the log holds the unlock line exactly once.
		Assert.Single(TestGame.log, l => l == "ACHIEVED: Drawing Board");

		UIDriver.Press("BackButton");
		TestGame.Frames(3);
		Assert.Equal("ModeSelectScene", Application.loadedLevelName);
		// On the mode-select screen the unlocked achievement appears as a row named after its key.
		Assert.NotNull(GameObject.Find("ModeSelect/AchievedList/Achievement firstDesign"));

		Engine.LoadSceneNow("ModeSelectScene");		// under a canvas scaled to the screen the rows keep their size
		GameObject.Find("ModeSelect").transform.localScale = new Vector3(0.5f, 0.5f, 1f);
		TestGame.Frames(1);
		// The parent is halved in scale, yet the row's own scale stays at one.
		Assert.Equal(Vector3.one, GameObject.Find("ModeSelect/AchievedList/Achievement firstDesign").transform.localScale);
	}

	/// <summary>
	/// Counts every action noted to it. The test checks that count beside the achievement state.
	/// </summary>
	class NoteCounter : ActionWatcher {
		public int notes;
		protected override void NoteAction(Action.Base action) { notes++; }
	}

	[Fact]
	public void AchievementsCheckActionTypeProjectsAndUnknownKeys() {
		StartDesigner();
		var host = new GameObject("ActionWatcher Host");		// a host the scene already holds
		var counter = host.AddComponent<NoteCounter>();
		host.AddComponent<AchievementWatcher>();
		// An unknown key gives null and not-achieved instead of throwing.
		Assert.Null(AchievementWatcher.GetByKey("noSuchKey"));
		Assert.False(AchievementWatcher.IsAchieved("noSuchKey"));

		HabDesign design = Designer.design;
		// Eight boxes are created directly through CreatePart, without the UI, so only the
		// explicit Note below informs the watchers.
		for (int i = 0; i < 8; i++) design.CreatePart("HabPartBox");
		ActionWatcher.Note(new Action.DesignChange(design));
		Assert.True(AchievementWatcher.IsAchieved("firstDesign"));
		Assert.False(AchievementWatcher.IsAchieved("bigDesign"));		// needs the NukePower project
		Assert.False(AchievementWatcher.IsAchieved("firstColony"));		// checked on Build only

		GlobalGameState.projectsDone.Add("NukePower");
		ActionWatcher.Note(new Action.DesignChange(design));
		Assert.True(AchievementWatcher.IsAchieved("bigDesign"));
		// 25 XP for firstDesign plus 75 XP for bigDesign.
		Assert.Equal(25 + 75, GlobalGameState.unspentXP);
		// The counter sees both DesignChange notes, so it received the same actions as the
		// achievement watcher.
		Assert.Equal(2, counter.notes);
	}
}
