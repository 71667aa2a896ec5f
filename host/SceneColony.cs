// The Orbit and Manage scene builders: the orbit map with the build dialog, and the manage screen.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class Scenes {
	static void OrbitScene() {
		UI.Common();
		var cam = ColonyCamera();
		// The map is viewed through an orthographic camera.
		cam.orthographic = true;

		// The map: the solar system, zooming in on each planet's orbits
		var mapGo = UI.Obj("MapManager", null, false);
		// Both events are assigned here, so the listeners below have an event to attach to.
		var map = mapGo.AddComponent<MapManager>();
		map.OnChangedState = new StringEvent();
		map.OnCanZoomOut = new BoolEvent();
		var mapTitle = UI.Label("MapTitle", null);
		// The title label shows the string given with each state change.
		map.OnChangedState.AddListener(s => mapTitle.text = s);
		var zoomOut = UI.Button("ZoomOutButton", null, "Zoom Out", map.ZoomOut);
		// The Zoom Out button is shown or hidden as the map reports whether it can zoom out.
		map.OnCanZoomOut.AddListener(zoomOut.gameObject.SetActive);
		// The root state uses camera size 50 and starts On; each planet's system under it uses
		// size 5.
		var sol = NewMapState("Solar System", mapGo.transform, 50);
		sol.state = MapState.State.On;
		// Rows match the planets array by index: row 0 is Earth, row 1 Mercury, row 2 Venus.
		var systems = new[] {
			new[] { Orbit.ID.LEO, Orbit.ID.HEO, Orbit.ID.L1, Orbit.ID.L4, Orbit.ID.L5, Orbit.ID.LLO },
			new[] { Orbit.ID.MercuryLow, Orbit.ID.MercuryHigh },
			new[] { Orbit.ID.VenusLow, Orbit.ID.VenusHigh },
		};
		string[] planets = { "Earth", "Mercury", "Venus" };
		sol.objectsVisible = new GameObject[planets.Length];
		for (int i = 0; i < planets.Length; i++) {
			var sys = NewMapState(planets[i] + " System", sol.transform, 5);
			// Systems sit 20 apart along x, so Earth is at 0, Mercury at 20 and Venus at 40, all
			// at z -10.
			sys.cameraPosition = new Vector3(20 * i, 0, -10);
			sol.objectsVisible[i] = UI.Button(planets[i] + "Button", null, planets[i], sys.Begin).gameObject;
			sys.objectsVisible = new GameObject[systems[i].Length];
			for (int j = 0; j < systems[i].Length; j++) {
				// Orbit buttons get no click action here; the OrbitButton added next carries the
				// orbit ID.
				var b = UI.Button(systems[i][j] + "Button", null, Orbit.Get(systems[i][j]).longName, null);
				b.gameObject.AddComponent<OrbitButton>().orbit = systems[i][j];
				sys.objectsVisible[j] = b.gameObject;
			}
		}
		// The map object is activated only after every state and button is wired, since it was
		// created inactive.
		mapGo.SetActive(true);

		// The build dialog: hides itself in Awake, shown by an OrbitButton
		var go = UI.Obj("BuildDialog", null, false);
		var dialog = go.AddComponent<BuildDialog>();
		var t = go.transform;
		dialog.designNameVal = UI.Label("DesignNameVal", t);
		dialog.areaVal = UI.Label("AreaVal", t);
		dialog.costVal = UI.Label("CostVal", t);
		dialog.baseGrantVal = UI.Label("BaseGrantVal", t);
		dialog.grantRateVal = UI.Label("GrantRateVal", t);
		dialog.grantVal = UI.Label("GrantVal", t);
		dialog.budgetVal = UI.Label("BudgetVal", t);
		dialog.difficultyVal = UI.Label("DifficultyVal", t);
		var group = go.AddComponent<ToggleGroup>();
		string[] difficulties = { "Noob", "Easy", "Medium", "Hard", "Insane" };
		for (int i = 0; i < difficulties.Length; i++) {
			// level copies i for the lambda; capturing i itself would give every toggle the loop's
			// final value, 5.
			int level = i;
			// Medium, index 2, starts on, and the shared group keeps only one toggle on.
			var toggle = UI.Toggle(difficulties[i] + "Toggle", t, difficulties[i], i == 2);
			toggle.group = group;
			// Only the toggle turning on sets the difficulty; the one the group turns off reports
			// false and is ignored.
			toggle.onValueChanged.AddListener(on => { if (on) dialog.SetDifficulty(level); });
		}
		UI.Field("ColonyNameField", t).onEndEdit.AddListener(dialog.SetColonyName);
		dialog.okButton = UI.Button("OKButton", t, "Build", dialog.DoBuild).gameObject;
		// Cancel only deactivates the dialog's object.
		UI.Button("CancelButton", t, "Cancel", () => go.SetActive(false));
		go.SetActive(true);

		var loader = UI.Obj("OrbitMenu").AddComponent<LoadScene>();
		UI.Button("BackButton", loader.transform, "Back", UI.Load(loader, "ModeSelectScene"));
	}

	static void ManageScene() {
		UI.Common();
		var skins = Skins.instance;
		var globalsGo = UI.Obj("ManageSceneGlobals", null, false);
		var globals = globalsGo.AddComponent<ManageSceneGlobals>();
		globals.paletteSkin = skins.palette;
		globals.readoutSkin = skins.readout;
		// The event is created before the income panel below adds its listener to it.
		globals.incomeInfoButtonClicked = new UnityEvent();
		globalsGo.AddComponent<PhysicsSim>();
		globalsGo.SetActive(true);

		// The view strip and file button along the bottom; its content sends SceneChange to the globals
		var palGo = UI.Obj("ManagePalette", null, false);
		var pal = palGo.AddComponent<Palette>();
		pal.title = "Manage";
		// 720 - 90 = 630, so the 90-high palette ends at y 720.
		pal.position = new Vector2(680, 720 - 90);		// right of the resident feed
		pal.size = new Vector2(600, 90);
		palGo.AddComponent<ManagePalette>();
		palGo.SetActive(true);
		var loader = palGo.AddComponent<LoadScene>();
		// The globals get SceneChange before the mode select scene starts loading.
		UI.Button("BackButton", null, "Back", () => { globals.SceneChange(); loader.Load("ModeSelectScene"); });

		// The saved colonies, in a palette of their own below the statistics; picking one
		// announces FilePathChange, which the globals load
		var filesPal = NewPalette("Colonies", new Rect(0, 340, 200, 180));
		AddTab<SelectFilePalette>(filesPal, 0, "Colonies");
		filesPal.gameObject.SetActive(true);

		var cam = ColonyCamera();
		cam.fieldOfView = 40;
		cam.gameObject.AddComponent<CameraControl>();

		var squawker = UI.Obj("SquawkerUI").AddComponent<SquawkerUI>();
		squawker.skin = skins.readout;

		var advisorGo = UI.Obj("Advisor", null, false);
		var advisorPal = advisorGo.AddComponent<Palette>();
		advisorPal.title = "Advisor";
		advisorPal.position = new Vector2(-300, 60);
		advisorPal.size = new Vector2(300, 160);
		advisorPal.dockOnRight = true;
		advisorGo.AddComponent<Advisor>();
		advisorGo.SetActive(true);

		var musicGo = UI.Obj("Music Player", null, false);
		musicGo.AddComponent<AudioSource>();
		musicGo.AddComponent<CityMusic>().songs = new[] { AudioClip.Create("Song1", 0, 1, 44100, false) };
		musicGo.SetActive(true);

		// The income panel, shown by the Annual Income readout's info button. It finds the globals
		// in Start, so it stays active and hides by its CanvasGroup.
		var incomeGo = UI.Obj("InfoPanelIncome", null, false);
		var incomeGroup = incomeGo.AddComponent<CanvasGroup>();
		// The panel starts invisible and non-interactable but stays active; ShowPanel changes only
		// its CanvasGroup.
		ShowPanel(incomeGroup, false);
		foreach (string text in new[] { "PropertyTaxValue", "IncomeTaxValue", "TourismValue", "SavingsInterestValue", "ExportsLabel", "ExportsValue",
				"UpkeepValue", "PayrollValue", "DebtInterestValue", "ImportsLabel", "ImportsValue", "TotalValue" })
			UI.Label(text, incomeGo.transform);
		var income = incomeGo.AddComponent<InfoPanelIncome>();
		UI.Button("CloseButton", incomeGo.transform, "Close", () => ShowPanel(incomeGroup, false));
		// Values are refreshed before the panel is shown.
		globals.incomeInfoButtonClicked.AddListener(() => { income.UpdateValues(); ShowPanel(incomeGroup, true); });
		incomeGo.SetActive(true);

		UI.Obj("OldFileError").AddComponent<MessageBox>().message = "This colony's file names no orbit; it has been placed in Low Earth Orbit.";

		// The sun and the bodies Orbit.PositionSolarSystemBodies places around the colony
		var sunGo = UI.Obj("Sun", null, false);
		// The direction (1, 0.2, 0.4) is normalized and then scaled, so the sun sits about (4564,
		// 913, 1826), 5000 units out.
		sunGo.transform.position = new Vector3(1f, 0.2f, 0.4f).normalized * 5000f;
		var sun = sunGo.AddComponent<SunDisplay>();
		sunGo.AddComponent<CircleCollider2D>();
		sunGo.AddComponent<LensFlare>();
		sun.sunlight = sunGo.AddComponent<Light>();
		// Flare brightness falls from 1 to 0 over the curve's range, and light intensity falls
		// from 1.2 to 0.2.
		sun.flareBrightnessCurve = AnimationCurve.Linear(0, 1, 1, 0);
		sun.lightIntensityCurve = AnimationCurve.Linear(0, 1.2f, 1, 0.2f);
		sunGo.SetActive(true);
		foreach (string body in new[] { "Earth", "Moon", "Mercury", "Venus" }) {
			var b = GameObject.CreatePrimitive(PrimitiveType.Sphere);
			b.name = body;
			// All four bodies start at the same point, 5000 units along (0, -1, 0.3).
			b.transform.position = new Vector3(0, -1, 0.3f).normalized * 5000f;
		}
		// Small bodies drifting nearby, each given its look and spin from the colony's seed. Each
		// has meshes of its own: Unity deforms a copy per object, the stand-in the mesh it is given.
		Vector3[] places = { new Vector3(-900, 150, 1400), new Vector3(1200, -300, 1800), new Vector3(400, 500, -1600) };
		for (int i = 0; i < places.Length; i++) {
			var rock = GameObject.CreatePrimitive(PrimitiveType.Sphere);
			rock.name = "SmallBody" + (i + 1);
			rock.transform.position = places[i];
			// The unit sphere scaled by 40 makes each rock 40 units across.
			rock.transform.localScale = Vector3.one * 40;
			rock.AddComponent<RotateSteady>();
			var builder = rock.AddComponent<SmallBodyBuilder>();
			builder.materials = new[] { UI.Mat("Rocky"), UI.Mat("Icy"), UI.Mat("Metallic") };
			var sphere = rock.GetComponent<MeshFilter>().sharedMesh;
			// Three meshes to go with the three materials: the primitive's own mesh and two copies
			// of it.
			builder.meshes = new[] { sphere, Object.Instantiate(sphere), Object.Instantiate(sphere) };
		}
	}

	/// <summary>
	/// Only alpha and interactable change; the object stays active, so its components keep running.
	/// </summary>
	static void ShowPanel(CanvasGroup group, bool show) {
		group.alpha = show ? 1 : 0;
		group.interactable = show;
	}

	/// <summary>
	/// The camera is tagged MainCamera and returned active for the caller to configure.
	/// </summary>
	static Camera ColonyCamera() {
		var go = UI.Obj("Main Camera");
		go.tag = "MainCamera";
		return go.AddComponent<Camera>();
	}

	static MapState NewMapState(string description, Transform parent, float cameraSize) {
		var state = UI.Obj(description, parent).AddComponent<MapState>();
		state.description = description;
		state.cameraSize = cameraSize;
		state.transitionTime = 1;
		// An empty array stands until the caller fills objectsVisible, as OrbitScene does for each
		// state it gives buttons.
		state.objectsVisible = new GameObject[0];
		return state;
	}
}
