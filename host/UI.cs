// Builders for the objects a scene file would hold: uGUI controls wired to the methods their
// buttons call, and the art placeholders (skins, materials) the game's Skins object carries.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class UI {
	public static GameObject Obj(string name, Transform parent = null, bool active = true) {
		var go = new GameObject(name);
		if (parent != null) go.transform.SetParent(parent, false);
		go.SetActive(active);
		return go;
	}

	public static Text Label(string name, Transform parent, string text = "") {
		var t = Obj(name, parent).AddComponent<Text>();
		t.text = text;
		return t;
	}

	public static Button Button(string name, Transform parent, string label, UnityAction onClick) {
		var go = Obj(name, parent);
		var b = go.AddComponent<Button>();
		Label("Text", go.transform, label);
		if (onClick != null) b.onClick.AddListener(onClick);
		return b;
	}

	public static Toggle Toggle(string name, Transform parent, string label, bool isOn = false) {
		var go = Obj(name, parent);
		var t = go.AddComponent<Toggle>();
		t.isOn = isOn;
		Label("Label", go.transform, label);
		return t;
	}

	public static InputField Field(string name, Transform parent, UnityAction<string> onChange = null) {
		var f = Obj(name, parent).AddComponent<InputField>();
		if (onChange != null) f.onValueChanged.AddListener(onChange);
		return f;
	}

	public static RectTransform Rect(GameObject go, float width, float height) {
		var rt = go.GetComponent<RectTransform>() ?? go.AddComponent<RectTransform>();
		rt.sizeDelta = new Vector2(width, height);
		return rt;
	}

	// Loads a scene the way the game's buttons do, through a LoadScene component.
	public static UnityAction Load(LoadScene loader, string scene) { return () => loader.Load(scene); }

	// The scene's Skins object: blank skins and placeholder materials (art is not part of the code).
	public static Skins Skins() {
		var go = new GameObject("Skins");
		go.SetActive(false);
		var s = go.AddComponent<Skins>();
		s.dialog = new GUISkin { name = "dialog" };
		s.palette = new GUISkin { name = "palette" };
		// The info panels' text styles: explanations wrap to the panel's width
		s.palette.customStyles = new[] {
			new GUIStyle { name = "Info Panel Text", wordWrap = true, richText = true },
			new GUIStyle { name = "Centered Text", alignment = TextAnchor.UpperCenter },
			new GUIStyle { name = "Centered Underlined Text", alignment = TextAnchor.UpperCenter },
			new GUIStyle { name = "Right-Aligned Text", alignment = TextAnchor.UpperRight },
		};
		s.readout = new GUISkin { name = "readout" };
		s.cityOverlays = new GUISkin { name = "cityOverlays" };
		s.metalMat = Mat("Metal"); s.metalStripesMat = Mat("MetalStripes"); s.radiatorMat = Mat("Radiator");
		s.rectennaMat = Mat("Rectenna"); s.shieldMat = Mat("Shield"); s.solarPanelMat = Mat("SolarPanel");
		s.windowMat = Mat("Window");
		s.treeMats = new[] { Mat("Tree1"), Mat("Tree2") };
		go.SetActive(true);
		return s;
	}

	public static Material Mat(string name) { return new Material(Shader.Find("Standard")) { name = name }; }

	// The pieces most scenes share: skins, the quit button and the command console.
	public static void Common() {
		Skins();
		Obj("QuitButton").AddComponent<QuitButton>();
		Obj("CommandConsole").AddComponent<CommandConsole>();
	}
}
