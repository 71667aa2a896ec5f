// The prefab builders: the objects the game loads from "Prefabs/..." or clones from Inspector
// fields, built outside the scene as Unity's prefab assets are. Models are blank placeholders.
using UnityEngine;

public static partial class Prefabs {
	public static void Register() {
		// HabPartMirror sizes the ring on the model's own DiscRingMesh
		Engine.RegisterAsset("Prefabs/Mirror", () => { var go = new GameObject("Mirror"); go.AddComponent<DiscRingMesh>(); return go; });
		Model("Prefabs/CommDish", PrimitiveType.Sphere, new Vector3(1, 1, 0.2f));	// the part scales it to its diameter
		Model("Prefabs/DockingPorts", PrimitiveType.Cylinder, new Vector3(100, 20, 100));
		Model("Prefabs/FusionPlant", PrimitiveType.Cylinder, new Vector3(8, 5, 8));
		Model("Prefabs/NukePlant", PrimitiveType.Cylinder, new Vector3(20, 17.5f, 20));
		Engine.RegisterAsset("Prefabs/SecondaryMirrors", () => {
			var go = new GameObject("SecondaryMirrors");
			var mirror = go.AddComponent<SecondaryMirror>();
			mirror.radius = 50f;
			mirror.height = 20f;
			return go;
		});
		RegisterColony();
		RegisterCity();
	}

	// A blank model: one primitive of the model's rough size under an empty root.
	static void Model(string path, PrimitiveType shape, Vector3 size) {
		Engine.RegisterAsset(path, () => {
			var root = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
			var body = GameObject.CreatePrimitive(shape);
			body.transform.SetParent(root.transform, false);
			body.transform.localScale = size;
			return root;
		});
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
