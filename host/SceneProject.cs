// The Project scene builder: the project map with its node and line prototypes, the details panel
// with the buy button, and the way back to the mode select screen.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes {
	static void ProjectScene() {
		UI.Common();
		ColonyCamera();
		var mapGo = UI.Obj("ProjectMap", null, false);
		UI.Rect(mapGo, 300, 200);
		var map = mapGo.AddComponent<ProjectMap>();
		map.colors = new ProjectMap.Colors {
			newOrbit = Color.cyan, newPart = Color.green, lowerCost = Color.yellow, newBuilding = new Color(1, 0.5f, 0), other = Color.gray
		};

		// A node: background, title, border and done mark, clickable to select it.
		var node = UI.Obj("NodePrototype", mapGo.transform);
		node.AddComponent<Image>();
		UI.Rect(node, 180, 60);
		node.AddComponent<CanvasGroup>();
		node.AddComponent<Button>().onClick.AddListener(node.SelectOnMap);
		UI.Label("Title", node.transform);
		UI.Obj("Border", node.transform).AddComponent<Image>();
		UI.Label("DoneIndicator", node.transform, "Done");
		map.nodeUIPrototype = node;

		// The lines get a parent of their own: ClearLines destroys every active child of it.
		var lines = UI.Obj("Lines", mapGo.transform);
		UI.Rect(lines, 0, 0);
		map.hLinePrototype = UI.Rect(Graphic("HLine", lines.transform), 0, 4);
		map.vLinePrototype = UI.Rect(Graphic("VLine", lines.transform), 4, 0);
		map.arrowheadPrototype = UI.Rect(Graphic("Arrowhead", lines.transform), 12, 12);

		var details = UI.Obj("ProjectDetails");
		map.projNameText = UI.Label("ProjNameText", details.transform);
		map.descriptionText = UI.Label("DescriptionText", details.transform);
		map.requirementsText = UI.Label("RequirementsText", details.transform);
		map.availXPText = UI.Label("AvailXPText", details.transform, "{0} XP available");
		map.buyButton = UI.Button("BuyButton", details.transform, "Do It!", map.BuySelected).gameObject.AddComponent<SpriteTextButton>();

		var loader = details.AddComponent<LoadScene>();
		UI.Button("BackButton", details.transform, "Back", UI.Load(loader, "ModeSelectScene"));
		mapGo.SetActive(true);
	}

	static GameObject Graphic(string name, Transform parent) {
		var go = UI.Obj(name, parent);
		go.AddComponent<Image>();
		return go;
	}

	// The node button's call, ProjectMap.SelectNode with the node's own object. The node is the
	// call's target, so each clone of the prototype calls with itself, as Unity remaps the argument.
	static void SelectOnMap(this GameObject display) {
		display.GetComponentInParent<ProjectMap>().SelectNode(display);
	}
}
