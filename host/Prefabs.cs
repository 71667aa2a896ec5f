// The prefab builders: the objects the game loads from "Prefabs/..." or clones from Inspector
// fields, built outside the scene as Unity's prefab assets are. Models are blank placeholders.
using UnityEngine;

public static class Prefabs {
	public static void Register() {
	}

	public static GameObject AchievementEntry() {
		return Engine.BuildAsset(() => {
			var entry = UI.Obj("AchievementEntry");
			UI.Rect(entry, 400, 40);
			UI.Label("TitleText", entry.transform);
			UI.Label("DescriptionText", entry.transform);
			UI.Label("XPDateText", entry.transform);
			return entry;
		});
	}
}
