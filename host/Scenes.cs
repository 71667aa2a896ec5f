// The scene builders: each creates the objects a scene of the game holds, as the Unity editor's
// scene files would, sets their Inspector fields and wires their uGUI controls.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes {
	public static void Register() {
		Engine.RegisterScene("TitleScene", TitleScene);
		Engine.RegisterScene("MenuScene", MenuScene);
		Engine.RegisterScene("ModeSelectScene", ModeSelectScene);
		Engine.RegisterScene("ProjectScene", ProjectScene);
		Engine.RegisterScene("DesignScene", DesignScene);
		Engine.RegisterScene("OrbitScene", OrbitScene);
		Engine.RegisterScene("ManageScene", ManageScene);
		Engine.RegisterScene("CityScene", CityScene);
		Engine.RegisterScene("KitExample", KitExample);
		// Prefabs.Register runs only after all nine scene builders have been registered.
		Prefabs.Register();
	}

	static void TitleScene() {
		var theme = UI.Obj("Theme Song");
		var audio = theme.AddComponent<AudioSource>();
		audio.loop = true;
		// The theme's AudioSource loops, and its VolumeAdjuster files it under music volume.
		theme.AddComponent<VolumeAdjuster>().soundType = VolumeAdjuster.SoundType.Music;
		UI.Common();
		ColonyCamera();
		var go = UI.Obj("TitleScreen");
		// The TitleScreen object stays inactive while its fields and listener are set, so the
		// component's Awake and OnEnable run only at activation, with anyKeyPrompt and onAnyKey
		// already in place.
		go.SetActive(false);
		var title = go.AddComponent<TitleScreen>();
		title.anyKeyPrompt = UI.Label("AnyKeyPrompt", go.transform, "Press any key").gameObject;
		title.anyKeyPrompt.SetActive(false);
		// Any key loads MenuScene through a LoadScene component added to the same object.
		title.onAnyKey.AddListener(UI.Load(go.AddComponent<LoadScene>(), "MenuScene"));
		go.SetActive(true);
	}

	static void MenuScene() {
		UI.Common();
		ColonyCamera();
		var menuGo = UI.Obj("GameMenu");
		// As on the title screen, GameMenu is wired while inactive and activated only after both
		// dialogs are built.
		menuGo.SetActive(false);
		var menu = menuGo.AddComponent<GameMenu>();
		var resume = UI.Button("ResumeButton", menuGo.transform, "Resume", menu.ResumeLastGame);
		menu.curGameButton = resume.gameObject.AddComponent<SpriteTextButton>();
		menu.curGameNameText = UI.Label("CurGameName", menuGo.transform);

		// Passing false creates the dialog hidden and unparented; the New Game button below is
		// what shows it.
		var newGo = UI.Obj("NewGameDialog", null, false);
		var newDialog = newGo.AddComponent<NewGameDialog>();
		// Every edit of the name field calls TextChanged, ignoring the new text.
		newDialog.nameField = UI.Field("NameField", newGo.transform, s => newDialog.TextChanged());
		newDialog.startButton = UI.Button("StartButton", newGo.transform, "Start", newDialog.StartGame).gameObject.AddComponent<SpriteTextButton>();
		newDialog.sandboxModeToggle = UI.Toggle("SandboxToggle", newGo.transform, "Sandbox mode");
		UI.Button("NewGameButton", menuGo.transform, "New Game", () => newGo.SetActive(true));

		var loadGo = UI.Obj("LoadGameDialog", null, false);
		var loadDialog = loadGo.AddComponent<LoadGameDialog>();
		var content = UI.Obj("Content", loadGo.transform);
		// The content area is 300 wide and 0 high.
		loadDialog.content = UI.Rect(content, 300, 0);
		var group = content.AddComponent<ToggleGroup>();
		// The row toggle has an empty label and joins the ToggleGroup, so selecting a row switches
		// off the others and calls UpdateActionButton.
		var row = UI.Toggle("RowPrototype", content.transform, "");
		UI.Rect(row.gameObject, 300, 30);
		row.group = group;
		row.onValueChanged.AddListener(on => loadDialog.UpdateActionButton());
		loadDialog.rowPrototype = row.gameObject;
		loadDialog.actionButton = UI.Button("LoadButton", loadGo.transform, "Load", loadDialog.StartGame).gameObject;
		// The dialog is activated first, then Reload is called.
		UI.Button("LoadGameButton", menuGo.transform, "Load Game", () => { loadGo.SetActive(true); loadDialog.Reload(); });
		menuGo.SetActive(true);
	}

	static void ModeSelectScene() {
		UI.Common();
		ColonyCamera();
		var go = UI.Obj("ModeSelect");
		var loader = go.AddComponent<LoadScene>();
		UI.Button("DesignButton", go.transform, "Design", UI.Load(loader, "DesignScene"));
		UI.Button("BuildButton", go.transform, "Build", UI.Load(loader, "OrbitScene"));
		UI.Button("ManageButton", go.transform, "Manage", UI.Load(loader, "ManageScene"));
		UI.Button("ProjectsButton", go.transform, "Projects", UI.Load(loader, "ProjectScene"));
		UI.Button("MenuButton", go.transform, "Main Menu", UI.Load(loader, "MenuScene"));
		// The loop runs twice: true builds AchievedList, false builds AvailableList, each kept
		// inactive until its fields are set.
		foreach (bool achieved in new[] { true, false }) {
			var listGo = UI.Obj(achieved ? "AchievedList" : "AvailableList", go.transform, false);
			UI.Rect(listGo, 400, 0);
			var list = listGo.AddComponent<AchievementsList>();
			list.achieved = achieved;
			list.entryPrefab = Prefabs.AchievementEntry();
			// The footer label is parented to ModeSelect, not to the list object.
			list.footerText = UI.Label(achieved ? "AchievedFooter" : "AvailableFooter", go.transform);
			listGo.SetActive(true);
		}
	}
}
