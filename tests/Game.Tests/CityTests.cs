/*
 * Drives the city inside a colony's hab part through mouse, key and console input, one engine
 * frame at a time, and checks what the scene does. StartCity builds and saves a colony from a
 * design file, points SceneChangeData at it and loads CityScene; LeaveAndComeBack goes out on the
 * view strip and reloads the scene, and the checks after it expect the city's state to have
 * survived. The mouse helpers turn map points into screen pixels through the main camera, so the
 * camera must be set before they are used. Press and Shows read ScreenRecord.controls, which holds
 * only what the last frame drew, so a frame must pass after any change before the next lookup. The
 * last test builds a TransportGraph directly on a cylindrical map, without the scene.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The city inside a hab part: CityScene, reached as the manage screen's view strip reaches it.
[Collection("Engine")]
public class CityTests {
	// Builds a colony from a stock design as BuildDialog.DoBuild does, and goes into its first
	// livable part as the view strip's In1 does.
	static CityGlobals StartCity() {
		Begin();
		GameFiles.CreateGame("Town", GlobalGameState.GameMode.Standard);
		TestGame.Load("ModeSelectScene");
		var colony = new Colony();
		colony.orbit = Orbit.Get(Orbit.ID.HEO);
		var go = new GameObject("Colony");
		// Unity calls no Update on the components of an inactive object, so the colony read into
		// it below stays inert here.
		go.SetActive(false);
		var stream = FileUtils.ReadStreamForPath(FileUtils.PathForDesignFile("Cylinder"));
		// The finally block disposes the stream even when ReadFromStream throws.
		try {
			colony.ReadFromStream(stream, go);
		} finally {
			FileUtils.Dispose(stream);
		}
		colony.name = "Town";
		// Enough for every charge these tests make; the largest one checked is 250000 for a police
		// station.
		colony.cash = 10000000;
		colony.Save();
		// The city scene is sent to the saved file by path, which is why the colony is saved just
		// before this.
		SceneChangeData.Find().colonyPath = FileUtils.PathForColonyFile("Town");
		// Later checks of the log see only what happens after this point.
		TestGame.log.Clear();
		Input.SetMousePosition(640, 360);	// off the screen's edges, which scroll the view
		return Enter();
	}

	// A fresh game, without announcements or window positions left from an earlier test.
	static void Begin() {
		TestGame.Start();
		AnnouncementQueue.globalQueue.Purge(-1000000);
		// The private static field is reached by reflection and set to null; if the field were
		// renamed, GetField would return null and this line would throw NullReferenceException.
		typeof(SavedPositions).GetField("data", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
	}

	static CityGlobals Enter() {
		// Index 0 is the first livable part, which the first test compares with GetHabPart.
		SceneChangeData.Find().partIndex = 0;
		TestGame.Load("CityScene");
		// The tests read CityGlobals.instance only after these two frames have let the loaded
		// scene update.
		TestGame.Frames(2);
		return CityGlobals.instance;
	}

	// Out on the view strip, then back in.
	static CityGlobals LeaveAndComeBack() {
		Press("Out");
		TestGame.Frames(2);
		// A null instance shows the city scene really went away before Enter loads it again.
		Assert.Null(CityGlobals.instance);
		return Enter();
	}

	// The camera pitched down and pulled back, so the whole floor is in view.
	static CityGlobals StartCityLookingDown() {
		var city = StartCity();
		var cam = Camera.main.GetComponent<CityCamControl>();
		// Pitched steeply and raised, with the view centre moved to y -20, so map points from
		// about x -45 to 45 and y -25 to 25, the range these tests click, are on screen.
		cam.pitch = 80;
		cam.height = 90;
		cam.mapPos = new Vector2(0, -20);
		// One frame lets the camera take the new settings before OnScreen projects through it.
		TestGame.Frames(1);
		return city;
	}

	/// <summary>
	/// Cash and residents are read and set on the colony that ManageSceneGlobals holds, not on the
	/// local object StartCity built.
	/// </summary>
	static Colony colony { get { return Object.FindObjectOfType<ManageSceneGlobals>().colony; } }

	static List<T> Parts<T>() where T : CityPart {
		// ToList copies the filtered parts, so parts added or removed later do not change a list a
		// test already holds.
		return CityGlobals.instance.GetInternalDetail().cityParts.OfType<T>().ToList();
	}

	// Where a map point shows on screen, in the host's pixels from the top left.
	static Vector2 OnScreen(Vector2 mapPos) {
		Vector3 p = Camera.main.WorldToScreenPoint(CityGlobals.instance.MapToGroundPoint(mapPos));
		// Unity's screen y counts up from the bottom; for example, a point 700 up on a
		// 720-pixel-high screen comes out as 20 from the top.
		return new Vector2(p.x, Screen.height - p.y);
	}

	static void Mouse(Vector2 p, bool down) {
		Input.SetMousePosition(p.x, p.y);
		// Each mouse state gets its own frame, so the game sees the press and the release apart
		// and a Click takes two frames.
		Input.SetMouseButton(0, down);
		TestGame.Frames(1);
	}

	static void Click(Vector2 p) {
		Mouse(p, true);
		Mouse(p, false);
	}

	static void ClickMap(Vector2 mapPos) { Click(OnScreen(mapPos)); }

	// Holds the button down from one map point to another for some frames.
	static void Drag(Vector2 from, Vector2 to, int frames = 2) {
		Mouse(OnScreen(from), true);
		// The button stays down along evenly spaced steps; with frames 2 from (0,0) to (10,0), it
		// moves to (5,0), then (10,0), and is released there. With from equal to to, the brush is
		// just held in place for frames + 1 frames, which is how the sculpting checks apply it
		// over time.
		for (int i = 1; i <= frames; i++) Mouse(OnScreen(from + (to - from) * ((float)i / frames)), true);
		Mouse(OnScreen(to), false);
	}

	static void Hover(Vector2 mapPos) {
		Mouse(OnScreen(mapPos), false);
		// The extra frame lets the game redraw with the hover in effect before the next click or
		// lookup.
		TestGame.Frames(1);
	}

	// Clicks the IMGUI button or toggle drawn last frame whose text ends so.
	static void Press(string text) {
		// Labels and boxes are skipped, so only clickable controls match; EndsWith lets "Out"
		// match a toggle drawn as "[x] Out". Last throws when nothing matches, failing the test.
		var c = ScreenRecord.controls.Last(k => k.kind != "Label" && k.kind != "Box" && k.text.EndsWith(text));
		Click(c.rect.center);
		// One more frame so the next lookup sees the controls drawn after the press.
		TestGame.Frames(1);
	}

	/// <summary>
	/// Contains matches any control, labels included, anywhere in its text.
	/// </summary>
	static bool Shows(string text) { return ScreenRecord.controls.Any(c => c.text.Contains(text)); }

	static void Hold(KeyCode key, int frames) {
		Input.SetKey(key, true);
		TestGame.Frames(frames);
		// The key is released and one frame passes, so the game also sees the key go up.
		Input.SetKey(key, false);
		TestGame.Frames(1);
	}

	// Types a line into the command console (F3), as a player does.
	static string Console(string command) {
		var console = Object.FindObjectOfType<CommandConsole>();
		// F3 toggles the console, so it is pressed only while the console is hidden; the two
		// frames let it open before typing.
		if (!console.visible) {
			Hold(KeyCode.F3, 1);
			TestGame.Frames(2);
		}
		Input.TypeText(command);
		TestGame.Frames(1);
		Hold(KeyCode.Return, 1);
		// F3 again closes the console, so later keys reach the city; the reply is the console's
		// last output line.
		Hold(KeyCode.F3, 1);
		return console.output.Last();
	}

	// A path laid with the transport palette's tool, from a to b.
	static CityPartPath LayPath(string type, Vector2 a, Vector2 b) {
		// Pressing toggles a control, so the palette is opened only when the tool is not drawn and
		// the tool chosen only when it is not already checked.
		if (!Shows(type)) Press("Transport");
		if (!Shows("[x] " + type)) Press(type);
		ClickMap(a);
		// The hover carries the tool to b before the clicks there; the new path is taken as the
		// last CityPartPath.
		Hover(b);
		ClickMap(b);
		ClickMap(b);
		return Parts<CityPartPath>().Last();
	}

	// A building placed with the console's place and a click.
	static void Place(string building, Vector2 mapPos) {
		// Checking the reply fails the test at once if the building is not accepted, before any
		// click.
		Assert.Equal("Placing " + building, Console("place " + building));
		Hover(mapPos);
		ClickMap(mapPos);
	}

	static CityGlobals.ZoneType ZoneAt(Vector2 mapPos, out int density) {
		// ValidBuildingZone takes a world point, so the map point goes to the ground first;
		// density comes back 1, 2 or 3 for Low, Medium and High, as the zone test checks.
		return CityGlobals.instance.ValidBuildingZone(CityGlobals.instance.MapToGroundPoint(mapPos), 0.1f, out density);
	}

	static float GroundRadius(Vector2 mapPos) {
		Vector3 p = CityGlobals.instance.MapToGroundPoint(mapPos);
		// The distance from the cylinder's axis in the x-z plane: raised ground lies nearer the
		// axis, so Raise makes this smaller and Lower makes it larger.
		return new Vector2(p.x, p.z).magnitude;
	}

	static List<EventPointer> Markers(CityGlobals.EmergencyType type) {
		// Markers are found by name, such as "EventPointerFire" for a fire.
		return Object.FindObjectsOfType<EventPointer>().Where(e => e.name.StartsWith("EventPointer" + type)).ToList();
	}

	// Nothing logged an error or threw since the city was entered.
	static void NoErrors() {
		Assert.Empty(TestGame.Errors());
	}

	static IEnumerable<string> Squawks() {
		// A squawk's text has a closing color tag followed by ": ", which sets it apart from other
		// drawn text.
		return ScreenRecord.controls.Where(c => c.text.Contains("</color>: ")).Select(c => c.text);
	}

	[Fact]
	public void TheChosenPartsCityAppearsAndTheCameraMovesRotatesPitchesAndZooms() {
		var city = StartCity();
		// partIndex 0 from Enter makes the first livable part the one shown.
		Assert.Same(colony.LivableParts()[0], city.GetHabPart());
		Assert.NotNull(GameObject.Find("Terrain (Cylinder)"));
		var cam = Camera.main.GetComponent<CityCamControl>();
		Vector3 pos = cam.transform.position;
		Hold(KeyCode.LeftArrow, 10);
		Assert.Equal(33.3, cam.mapPos.x, 1);
		Assert.Equal(0, cam.mapPos.y, 3);
		Assert.NotEqual(pos, cam.transform.position);
		Quaternion rot = cam.transform.rotation;
		Hold(KeyCode.Q, 10);
		Assert.Equal(-60, cam.rotation, 1);
		Hold(KeyCode.RightBracket, 10);
		Assert.Equal(55, cam.pitch, 1);
		Assert.NotEqual(rot, cam.transform.rotation);
		Hold(KeyCode.Minus, 10);
		Assert.Equal(175, cam.height, 1);
		NoErrors();
	}

	[Fact]
	public void WithNoColonyChosenTheCityWaitsForOneWithoutErrors() {
		Begin();
		GameFiles.CreateGame("Town", GlobalGameState.GameMode.Standard);
		SceneChangeData.Clear();
		TestGame.Load("CityScene");
		TestGame.Frames(5);
		Assert.True(Shows("Choose a colony"));
		Assert.DoesNotContain(TestGame.log, l => l.StartsWith("Exception"));
	}

	[Fact]
	public void ZonesArePaintedAtEachDensityDezonedAndKept() {
		var city = StartCityLookingDown();
		Press("Zone");
		string[] zones = { "Res", "Com", "Agr" };
		string[] densities = { "Low", "Medium", "High" };
		int density;
		for (int z = 0; z < 3; z++) {
			for (int d = 0; d < 3; d++) {
				Press(zones[z]);
				Press(densities[d]);
				// Spots run x -30, 0, 30 by zone and y -15, 5, 25 by density, so Agricultural
				// Medium sits at (30, 5), checked again after reloading with density 2.
				var spot = new Vector2(-30 + 30 * z, -15 + 20 * d);
				Drag(spot, spot + new Vector2(1, 0));
				Assert.Equal((CityGlobals.ZoneType)z, ZoneAt(spot, out density));
				Assert.Equal(d + 1, density);
			}
		}
		// Dezoning at (0, 25) clears the Commercial High painted there.
		Press("None");
		Drag(new Vector2(0, 25), new Vector2(1, 25));
		Assert.Equal(CityGlobals.ZoneType.None, ZoneAt(new Vector2(0, 25), out density));

		LeaveAndComeBack();
		Assert.Equal(CityGlobals.ZoneType.Agricultural, ZoneAt(new Vector2(30, 5), out density));
		Assert.Equal(2, density);
		Assert.Equal(CityGlobals.ZoneType.None, ZoneAt(new Vector2(0, 25), out density));
		NoErrors();
	}

	[Fact]
	public void EachPathTypeIsLaidAndChargedAndDwellersWalkAlongPaths() {
		var city = StartCityLookingDown();
		var types = new[] { CityPartPath.PathType.Small, CityPartPath.PathType.Boardwalk, CityPartPath.PathType.Medium, CityPartPath.PathType.Plaza };
		string[] labels = { "Footpath", "Boardwalk", "Mixed Use", "Plaza" };
		for (int i = 0; i < 4; i++) {
			long cash = colony.cash;
			// Each path runs 20 long at x -30, -10, 10, 30 from y -20 to 0, and the charge must
			// equal its rounded length times the per-metre cost, to one decimal place.
			var path = LayPath(labels[i], new Vector2(-30 + 20 * i, -20), new Vector2(-30 + 20 * i, 0));
			Assert.Equal(types[i], path.pathType);
			float length = path.GetComponent<RoadMesh>().totalLength;
			Assert.InRange(length, 19, 21);
			Assert.Equal(Mathf.Round(length * CityPartPath.PathCostPerMeter(types[i])), cash - colony.cash, 1);
		}

		// A road across them all, two buildings by it and people living here: they walk.
		LayPath("Mixed Use", new Vector2(-40, 0), new Vector2(40, 0));
		Place("Library", new Vector2(-20, 12));
		Place("School", new Vector2(20, 12));
		colony.residents = 100;
		CityDweller dweller = null;
		// Up to 600 frames are allowed for a dweller to appear.
		for (int i = 0; i < 600 && dweller == null; i++) {
			TestGame.Frames(1);
			dweller = Object.FindObjectOfType<CityDweller>();
		}
		Assert.NotNull(dweller);
		Vector3 start = dweller.transform.position;
		TestGame.Frames(30);
		Assert.NotEqual(start, dweller.transform.position);
		var dmap = city.GetHabPart().GetMapping();
		foreach (Vector2 p in dweller.path) {
			Vector2 near = p;
			float dist = float.PositiveInfinity;
			// CloserPointTo updates near and dist by reference, so after every path is tried dist
			// holds the smallest distance to any of them.
			foreach (var path in Parts<CityPartPath>()) path.CloserPointTo(p, dmap, ref near, ref dist);
			Assert.True(dist < 0.1f);
		}
		NoErrors();
	}

	[Fact]
	public void ABuildingIsPlacedChargedPrintedUpAndGivesItsServices() {
		var city = StartCityLookingDown();
		long cash = colony.cash;
		Press("Build");
		Press("Safety");
		Press("[PoliceStation]");
		Hover(new Vector2(0, 10));
		Hover(new Vector2(1, 10));
		ClickMap(new Vector2(1, 10));
		var station = Parts<CityPartBuilding>().Single();
		Assert.Equal(250000, cash - colony.cash);
		Assert.Equal("Under Construction", station.whyNonfunctional);
		var printer = station.GetComponentInChildren<BuildingPrinter>();
		// Just placed, the building is under half its height; after printing, the printer is gone
		// and the building stands at full scale.
		Assert.True(printer.building.localScale.y < 0.5f);
		TestGame.Frames(100);
		Assert.False(station.nonfunctional);
		// Unity's overloaded == makes a destroyed object equal null, which Assert.Null would not
		// see.
		Assert.True(printer == null);
		Assert.Equal(1, station.transform.GetChild(0).localScale.y, 3);
		Assert.Equal(12, colony.TotalServices(true).municipalJobs);

		// The console's place starts the same placement; build puts one at a free site by a path.
		Assert.Equal("Placing Library", Console("place Library"));
		Assert.Equal(CityGlobals.ClickMode.AddBuildingMod, city.clickMode);
		Assert.Equal("Library", city.buildModToAdd.title);
		city.CancelMode(city.clickMode);
		// With no path yet, build fails; after a footpath at x -30 it succeeds and the school
		// stands between x -45 and -15.
		Assert.StartsWith("Unable to build School", Console("build School"));
		LayPath("Footpath", new Vector2(-30, -20), new Vector2(-30, 20));
		Assert.Equal("Built School", Console("build School"));
		var school = Parts<CityPartBuilding>().Last();
		Vector2 at = city.WorldToMapPoint(school.transform.position);
		Assert.InRange(at.x, -45, -15);
		NoErrors();
	}

	[Fact]
	public void TreesBulldozingSculptingAndWaterAreKept() {
		var city = StartCityLookingDown();
		Press("Landscape");
		Press("Tree");
		long cash = colony.cash;
		ClickMap(new Vector2(20, 20));
		ClickMap(new Vector2(-20, 20));
		Assert.Equal(2, Parts<CityPartTree>().Count);
		// Two trees at 1000 each.
		Assert.Equal(2000, cash - colony.cash);

		LayPath("Footpath", new Vector2(-30, -20), new Vector2(-30, 20));
		Console("build Library");
		var library = Parts<CityPartBuilding>().Single();
		Press("Landscape");
		Press("Clear");
		ClickMap(new Vector2(20, 20));
		// Clear removes the tree at (20, 20), the library and the footpath at (-30, 0).
		ClickMap(city.WorldToMapPoint(library.transform.position));
		ClickMap(new Vector2(-30, 0));
		cash = colony.cash;
		ClickMap(new Vector2(10, -20));	// bare ground: nothing cleared, nothing charged
		Assert.Equal(cash, colony.cash);
		Assert.Single(Parts<CityPartTree>());
		Assert.Empty(Parts<CityPartBuilding>());
		Assert.Empty(Parts<CityPartPath>());
		// A Demolition plays out while the library goes; after 90 frames the library is destroyed.
		Assert.NotNull(Object.FindObjectOfType<Demolition>());
		TestGame.Frames(90);
		Assert.True(library == null);

		float level = GroundRadius(new Vector2(0, 0));
		Press("Raise");
		Drag(new Vector2(0, 0), new Vector2(0, 0), 30);
		float raised = GroundRadius(new Vector2(0, 0));
		Assert.True(raised < level - 1);
		Press("Lower");
		Drag(new Vector2(0, 20), new Vector2(0, 20), 30);
		Assert.True(GroundRadius(new Vector2(0, 20)) > level + 1);
		Press("Flatten");
		// Flatten brings the raised ground at (0, 0) back toward the surrounding level, so its
		// radius grows by more than 0.5.
		Drag(new Vector2(0, 10), new Vector2(0, 0), 60);
		Assert.True(GroundRadius(new Vector2(0, 0)) > raised + 0.5f);

		var slider = ScreenRecord.controls.Last(c => c.kind == "HorizontalSlider");
		// A click just inside the slider's right end sets the water depth between 9 and 10.
		Click(new Vector2(slider.rect.xMax - 1, slider.rect.center.y));
		float water = city.GetInternalDetail().waterDepth;
		Assert.InRange(water, 9, 10);
		Press("Tree");
		cash = colony.cash;
		ClickMap(new Vector2(20, 20));	// under water now: no tree, no charge
		Assert.Equal(cash, colony.cash);

		float sculpted = GroundRadius(new Vector2(0, 20));
		city = LeaveAndComeBack();
		Assert.Single(Parts<CityPartTree>());
		Assert.Empty(Parts<CityPartBuilding>());
		Assert.Empty(Parts<CityPartPath>());
		Assert.Equal(sculpted, GroundRadius(new Vector2(0, 20)), 2);
		Assert.Equal(water, city.GetInternalDetail().waterDepth, 3);

		// A saved part whose class is unknown is left out; the rest load.
		var saved = new GRFON.GrfonCollection();
		var unknown = new GRFON.GrfonCollection();
		unknown["class"] = "CityPartGone";
		unknown["nonfunc"] = "Abandoned";
		saved.Add(unknown);
		saved.Add(Parts<CityPartTree>().Single().GetSaveData());
		Assert.IsType<CityPartTree>(HabPart.InternalDetail.Instantiate(saved, null).cityParts.Single());
		NoErrors();
	}

	[Fact]
	public void BuildingsGrowOnZonedLandAndFiresAndCrimesHappenWithMarkersAndSquawks() {
		var city = StartCityLookingDown();
		// Residential and commercial on either side of one path, agricultural by another, each
		// at the three densities from left to right.
		LayPath("Footpath", new Vector2(-40, -15), new Vector2(40, -15));
		LayPath("Footpath", new Vector2(-40, 15), new Vector2(40, 15));
		Press("Zone");
		string[] zones = { "Res", "Com", "Agr" };
		// Rows: residential at y -8 between the paths, commercial at -22 below the lower one,
		// agricultural at 22 above the upper one; spots x -25, 0, 25 take Low, Medium, High.
		float[] rows = { -8, -22, 22 };
		string[] densities = { "Low", "Medium", "High" };
		for (int z = 0; z < 3; z++) {
			Press(zones[z]);
			for (int d = 0; d < 3; d++) {
				Press(densities[d]);
				var spot = new Vector2(-25 + 25 * d, rows[z]);
				Drag(spot, spot);
			}
		}
		city.CancelMode(city.clickMode);
		CityPartBuilding grown = null;
		// Up to 900 frames for a building to grow.
		for (int i = 0; i < 30 * 30 && grown == null; i++) {
			TestGame.Frames(1);
			grown = Parts<CityPartBuilding>().FirstOrDefault();
		}
		Assert.NotNull(grown);
		Vector2 at = city.WorldToMapPoint(grown.transform.position);
		string zone = at.y > 15 ? "Agricultural" : at.y > -15 ? "Residential" : "Commercial";
		string density = at.x < -12.5f ? "Low" : at.x < 12.5f ? "Mid" : "High";
		// The expected name joins zone and density; a building at (0, -8) should be
		// "ResidentialMid".
		Assert.Equal(zone + density, grown.name);

		// The console causes each kind of emergency, with its marker and squawk.
		Console("cause fire");
		Console("cause crime");
		Console("cause breach");
		Assert.Single(Markers(CityGlobals.EmergencyType.Fire));
		Assert.Single(Markers(CityGlobals.EmergencyType.Crime));
		Assert.Single(Markers(CityGlobals.EmergencyType.Breach));
		var squawks = Squawks().ToList();
		Assert.Contains(squawks, r => System.Text.RegularExpressions.Regex.IsMatch(r, "fire|FIRE|smoke|flames"));
		Assert.Contains(squawks, r => System.Text.RegularExpressions.Regex.IsMatch(r, "robbed|mugged|assaulted|swindled|stole|snatched|swiped|police|cops|law"));

		// A populated city has more now and then (the console's foo rolls once): fires where trees
		// go unwatered, crimes round the shops.
		colony.residents = 500;
		Place("CommercialLow", new Vector2(-45, 0));
		Press("Landscape");
		Press("Tree");
		ClickMap(new Vector2(-20, 5));
		ClickMap(new Vector2(20, 5));
		city.CancelMode(city.clickMode);
		TestGame.Frames(100);
		// ConsiderEvent is called up to 5000 times, stopping once two fires and two crimes are
		// marked.
		for (int i = 0; i < 5000 && (Markers(CityGlobals.EmergencyType.Fire).Count < 2 || Markers(CityGlobals.EmergencyType.Crime).Count < 2); i++) {
			city.ConsiderEvent();
		}
		Assert.True(Markers(CityGlobals.EmergencyType.Fire).Count >= 2);
		Assert.True(Markers(CityGlobals.EmergencyType.Crime).Count >= 2);
		NoErrors();
	}

	[Fact]
	public void DispatchedPoliceFlyToTheCallAndClearCrimesFirefightersPutOutFires() {
		var city = StartCityLookingDown();
		Place("PoliceStation", new Vector2(0, 10));
		var station = Parts<CityPartBuilding>().Single();
		TestGame.Frames(100);
		Assert.False(station.nonfunctional);
		var car = station.GetComponentInChildren<PolicePatrol>();
		Assert.NotNull(car);

		Console("cause crime");
		var crime = Markers(CityGlobals.EmergencyType.Crime).Single();
		Press("Ops");
		Press("Police");
		ClickMap(new Vector2(-25, 10));
		var beacon = CallBeacon.BeaconsOfType(CallBeacon.Type.Police).Single();
		float far = Vector3.Distance(car.transform.position, beacon.transform.position);
		// Up to 1200 frames for the crime's marker to be destroyed.
		for (int i = 0; i < 30 * 40 && crime != null; i++) TestGame.Frames(1);
		Assert.True(crime == null);
		Vector2 carAt = city.WorldToMapPoint(car.transform.position);
		Assert.True((carAt - new Vector2(-25, 10)).magnitude < 15);

		Console("cause fire");
		var fire = Markers(CityGlobals.EmergencyType.Fire).Single();
		Press("Ops");
		Press("Fire");
		ClickMap(new Vector2(5, 10));
		Assert.Single(CallBeacon.BeaconsOfType(CallBeacon.Type.Fire));
		for (int i = 0; i < 30 * 10 && fire != null; i++) TestGame.Frames(1);
		Assert.True(fire == null);
		Assert.False(station.nonfunctional);

		Press("Engineers");
		ClickMap(new Vector2(10, 0));
		Assert.Single(CallBeacon.BeaconsOfType(CallBeacon.Type.Engineers));
		NoErrors();
	}

	[Fact]
	public void OverlaysShowAndHideAPartsInfoShowsAndSetLightChangesTheLight() {
		var city = StartCityLookingDown();
		var overlay = GameObject.Find("Zone Mesh").GetComponent<Renderer>();
		var maps = new HashSet<Texture> { overlay.material.mainTexture };
		Press("Econ");
		foreach (string choice in new[] { "Land Value", "Crime Rate", "Fire Hazard" }) {
			// The overlay chooser is found by position: the last button left of x 200 and below y
			// 84.
			Press(ScreenRecord.controls.Last(c => c.kind == "Button" && c.rect.x < 200 && c.rect.y > 84).text);
			Press(choice);
			Assert.True(overlay.enabled);
			Assert.Contains(ScreenRecord.controls, c => c.kind == "Button" && c.text == choice);
			maps.Add(overlay.material.mainTexture);
		}
		// The zone map plus three overlays, each with its own texture.
		Assert.Equal(4, maps.Count);
		Press("Fire Hazard");
		Press("None");
		Assert.False(overlay.enabled);

		Place("Library", new Vector2(0, 10));
		TestGame.Frames(100);
		ClickMap(new Vector2(0, 10));
		Assert.True(Shows("Books, archives and a quiet reading room."));
		ClickMap(new Vector2(20, 20));
		Assert.False(Shows("Books, archives"));

		Assert.Equal("Set colony light level to 50%.", Console("set light=50"));
		Assert.Equal(1f, city.mainLight.intensity, 3);

		// Loading the colony again gives a tree's fire hazard as before, not added to the old maps'.
		Press("Landscape");
		Press("Tree");
		ClickMap(new Vector2(20, 20));
		city.CancelMode(city.clickMode);
		// This draws the coordinates line that FireAt reads while hovering.
		Console("show coords");
		float fire = FireAt(new Vector2(23, 20));
		Assert.True(fire > 0);
		Object.FindObjectOfType<ManageSceneGlobals>().LoadColony(FileUtils.PathForColonyFile("Town"));
		TestGame.Frames(10);
		// Reloading the same colony must give the same hazard, to three decimal places.
		Assert.Equal(fire, FireAt(new Vector2(23, 20)), 3);
		NoErrors();
	}

	// The fire hazard the coordinates line shows at a map point.
	static float FireAt(Vector2 mapPos) {
		Hover(mapPos);
		string line = ScreenRecord.controls.Last(c => c.text.Contains("Fire: ")).text.Split('\n').Last();
		// The regex takes the text after "Fire: " up to the next whitespace; float.Parse reads it
		// with the current culture.
		return float.Parse(System.Text.RegularExpressions.Regex.Match(line, "Fire: (\\S+)").Groups[1].Value);
	}

	[Fact]
	public void ACategoryNoBuildingFallsIntoOpensAnEmptyBar() {
		StartCity();
		var utility = ModManager.BuildingMods().Where(m => m.buildingSubtype == "utility").ToList();
		try {
			// The mods are shared objects, so their subtypes are restored in finally for later
			// tests; leaving and coming back rebuilds the bars.
			utility.ForEach(m => m.buildingSubtype = "recreation");
			LeaveAndComeBack();
			Press("Utility");
			Assert.True(Object.FindObjectOfType<BuildPopup>() != null);
			Assert.False(Shows("[WaterReclaimer]"));
		} finally {
			utility.ForEach(m => m.buildingSubtype = "utility");
		}
		NoErrors();
	}

	[Fact]
	public void ZonesAreReadFromTheZoneMapWhileAnOverlayShows() {
		var city = StartCityLookingDown();
		Press("Zone");
		Press("Com");
		Press("High");
		Drag(new Vector2(0, 10), new Vector2(0, 10));
		city.CancelMode(city.clickMode);
		// With an overlay shown, the zone is still read from the zone map.
		city.ShowOverlay(CityGlobals.OverlayType.PropertyValues);
		int density;
		Assert.Equal(CityGlobals.ZoneType.Commercial, ZoneAt(new Vector2(0, 10), out density));
		Assert.Equal(3, density);
		city = LeaveAndComeBack();
		city.ShowOverlay(CityGlobals.OverlayType.FireHazard);
		Assert.Equal(CityGlobals.ZoneType.Commercial, ZoneAt(new Vector2(0, 10), out density));
		NoErrors();
	}

	[Fact]
	public void AFireLeftBurningBurnsItsPartOutAndItStaysBurned() {
		var city = StartCityLookingDown();
		Place("Library", new Vector2(0, 10));
		TestGame.Frames(100);
		var fires = city.GetComponent<FireManager>();
		// A burn time of 2 lets the fire finish within the 70 frames below.
		fires.burnTime = 2;
		var library = Parts<CityPartBuilding>().Single();
		fires.StartFire(library, true);
		Assert.Single(Markers(CityGlobals.EmergencyType.Fire));
		TestGame.Frames(70);
		Assert.True(library.nonfunctional);
		Assert.Equal("Burned", library.whyNonfunctional);
		Assert.Empty(Markers(CityGlobals.EmergencyType.Fire));
		Assert.NotNull(library.GetComponent<Burninator>());
		// A burned part takes no new fire, so no marker appears.
		fires.StartFire(library, true);
		TestGame.Frames(1);
		Assert.Empty(Markers(CityGlobals.EmergencyType.Fire));

		LeaveAndComeBack();
		library = Parts<CityPartBuilding>().Single();
		Assert.Equal("Burned", library.whyNonfunctional);
		Assert.NotNull(library.GetComponent<Burninator>());
		Assert.Equal("Burned Library", library.GetDisplayName());
		NoErrors();
	}

	// Paths for the transport graph, on a map 628 around (x wraps) and 100 long.
	static TransportGraph Graph(out DimensionMap map, params Vector2[][] paths) {
		TestGame.Start();
		// A radius of 100 gives about 628 around (2π × 100), so the seam lies at x ±314.
		map = new CylindricalMap(100, 100);
		var list = new List<CityPartPath>();
		foreach (var points in paths) {
			var path = new GameObject("Path").AddComponent<CityPartPath>();
			path.points = points.ToList();
			list.Add(path);
		}
		var graph = new TransportGraph();
		graph.SetPaths(list, map);
		// Routes are asked for only after the graph has been stepped these hundred times.
		for (int i = 0; i < 100; i++) graph.Update();
		return graph;
	}

	[Fact]
	public void RoutesTurnAtCrossingsGoOverTheWrapAndNeedJoinedPaths() {
		DimensionMap map;
		var graph = Graph(out map,
			new[] { new Vector2(-50, 0), new Vector2(50, 0) },
			new[] { new Vector2(0, -40), new Vector2(0, 40) });
		// The start (-40, 1) snaps to (-40, 0) on the first path, turns at the crossing (0, 0) and
		// ends at (0, 30).
		var route = graph.FindPath(new Vector2(-40, 1), new Vector2(1, 30));
		Assert.Equal(new Vector2(-40, 0), route.First());
		Assert.Contains(new Vector2(0, 0), route);
		Assert.Equal(new Vector2(0, 30), route.Last());

		// A path over the seam (x = ±314) crossing one that lies just the other side of it.
		graph = Graph(out map,
			new[] { new Vector2(280, 10), new Vector2(330, 10) },
			new[] { new Vector2(-300, -10), new Vector2(-300, 30) });
		route = graph.FindPath(new Vector2(285, 10), new Vector2(-300, 25));
		Assert.True(route.Count >= 2);
		// Every hop under 50 means the route crosses the seam: from 285 to -300 is about 43 that
		// way, against about 585 the long way round.
		for (int i = 1; i < route.Count; i++) Assert.True((route[i] - route[i - 1]).magnitude < 50);
		Assert.True(map.Distance(route.Last(), new Vector2(-300, 25)) < 0.01f);

		graph = Graph(out map,
			new[] { new Vector2(-100, -30), new Vector2(-50, -30) },
			new[] { new Vector2(100, 30), new Vector2(150, 30) });
		// The two paths never meet, so there is no route; a point near the same path is reachable.
		Assert.Null(graph.FindPath(new Vector2(-90, -30), new Vector2(140, 30)));
		Assert.NotNull(graph.FindPath(new Vector2(-90, -30), new Vector2(-60, -25)));
	}
}
