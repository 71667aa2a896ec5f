// The City scene builder(s).
using UnityEngine;

public static partial class Scenes {
	static void CityScene() {
		UI.Common();
		var props = UI.Obj("GlobalProperties", null, false).AddComponent<GlobalProperties>();
		props.groundMaterial = UI.Mat("GroundMat");
		props.metalGroundMaterial = UI.Mat("MetalGroundMat");
		props.brownGreeneryTint = new Color(0.6f, 0.45f, 0.25f);
		props.treeFallingSound = AudioClip.Create("TreeFalling", 44100, 1, 44100, false);
		props.gameObject.SetActive(true);

		var lightGo = UI.Obj("Main Light");
		var light = lightGo.AddComponent<Light>();

		// The main camera, looking down on the city, with the compass rose it keeps in front of it.
		var camGo = UI.Obj("Main Camera", null, false);
		camGo.tag = "MainCamera";
		camGo.AddComponent<Camera>().farClipPlane = 10000;
		var cam = camGo.AddComponent<CityCamControl>();
		var rose = Prefabs.Blank(PrimitiveType.Quad, Vector3.one * 3);
		rose.name = "Compass Rose";
		cam.compassRose = rose.transform;
		camGo.SetActive(true);

		var pointers = UI.Obj("Event Pointers");
		UI.Rect(pointers, 1280, 720);
		var coords = UI.Obj("Coordinates", null, false);
		var printer = coords.AddComponent<ScreenPrinter>();
		Object.FindObjectOfType<CommandConsole>().coordinatePrinter = coords;

		// The city's globals: the colony, its physics and the city with its managers.
		var go = UI.Obj("ManageSceneGlobals", null, false);
		var manage = go.AddComponent<ManageSceneGlobals>();
		manage.paletteSkin = Skins.instance.palette;
		manage.readoutSkin = Skins.instance.readout;
		go.AddComponent<PhysicsSim>();
		var city = go.AddComponent<CityGlobals>();
		city.eventPointerContainer = pointers.GetComponent<RectTransform>();
		city.coordinatePrinter = printer;
		city.mainLight = light;
		go.AddComponent<CityDwellerManager>();
		go.AddComponent<GreeneryTweaker>().treeMaterial = Skins.instance.treeMats[0];
		go.AddComponent<FireManager>();
		go.AddComponent<CrimeManager>();
		go.SetActive(true);

		// The city palette, one tab for each kind of tool; the build tab opens the building bar.
		var popup = UI.Obj("BuildPopup", null, false).AddComponent<BuildPopup>();
		var pal = NewPalette("City", new Rect(0, 560, 1000, 160));
		var build = AddTab<BuildPalette>(pal, 0, "Build");
		build.buildPopup = popup;
		popup.buildingChosen.AddListener(build.Deselect);
		AddTab<LandscapePalette>(pal, 1, "Landscape");
		AddTab<ZonePalette>(pal, 2, "Zone");
		AddTab<TransportPalette>(pal, 3, "Transport");
		AddTab<OpsPalette>(pal, 4, "Ops");
		pal.gameObject.SetActive(true);

		// The view strip, to go back out or into another part.
		var manPal = NewPalette("Manage", new Rect(-600, 0, 600, 100));
		manPal.gameObject.name = "ManagePalette";
		AddTab<ManagePalette>(manPal, 0, "Manage");
		manPal.gameObject.SetActive(true);

		AdvisorPalette(120);

		var squawker = UI.Obj("SquawkerUI").AddComponent<SquawkerUI>();
		squawker.skin = Skins.instance.palette;
		squawker.xposition = 1115;

		var music = UI.Obj("Music Player", null, false);
		music.AddComponent<AudioSource>();
		music.AddComponent<VolumeAdjuster>().soundType = VolumeAdjuster.SoundType.Music;
		music.AddComponent<CityMusic>().songs = new[] { AudioClip.Create("CitySong", 0, 1, 44100, false) };
		music.SetActive(true);
	}

	// An inactive palette window; the caller adds its tabs and activates it.
	static Palette NewPalette(string title, Rect bounds) {
		var go = UI.Obj(title + " Palette", null, false);
		var pal = go.AddComponent<Palette>();
		pal.title = title;
		pal.position = bounds.position;
		pal.size = bounds.size;
		pal.skin = Skins.instance.palette;
		return pal;
	}

	// The advisor, docked on the right at this height; it reads the tips when it wakes.
	static void AdvisorPalette(float y) {
		var advisor = NewPalette("Advisor", new Rect(-300, y, 300, 160));
		advisor.dockOnRight = true;
		AddTab<Advisor>(advisor, 0, "Advisor");
		advisor.gameObject.SetActive(true);
	}

	static T AddTab<T>(Palette pal, int index, string name) where T : PaletteContent {
		var tab = pal.gameObject.AddComponent<T>();
		tab.tabIndex = index;
		tab.tabName = name;
		return tab;
	}
}
