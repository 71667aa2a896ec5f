// The Design scene builder(s).
using UnityEngine;

public static partial class Scenes {
	static void DesignScene() {
		UI.Common();

		// Looks at the design's origin from far enough away to see a habitat a few hundred metres across
		var camGo = UI.Obj("Main Camera");
		camGo.tag = "MainCamera";
		camGo.AddComponent<Camera>();
		camGo.transform.position = new Vector3(0, 50, -800);
		camGo.transform.LookAt(new Vector3(0, 50, 0));

		UI.Obj("HabDesigner").AddComponent<HabDesigner>();
		AdvisorPalette(560);		// below the analysis palette

		// The achievement pop-up, hidden until an achievement is unlocked
		var popGo = UI.Obj("AchievementDisplay", null, false);
		popGo.AddComponent<CanvasGroup>().alpha = 0f;
		var popText = UI.Label("AchievementText", popGo.transform);
		var xpText = UI.Label("AchievementXP", popGo.transform);
		var display = popGo.AddComponent<AchievementDisplay>();
		display.setText = new StringEvent();
		display.setText.AddListener(s => popText.text = s);
		display.setXPDisplay = new StringEvent();
		display.setXPDisplay.AddListener(s => xpText.text = s);
		popGo.SetActive(true);

		var loader = UI.Obj("DesignMenu").AddComponent<LoadScene>();
		UI.Button("BackButton", loader.transform, "Back", UI.Load(loader, "ModeSelectScene"));
	}
}
