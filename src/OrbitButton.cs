/*
 * The orbit map's button for one orbit. Pressing it (its Button's onClick, or ChooseDesign from
 * the scene) opens a file dialog on the current game's Designs folder; once a design is chosen it
 * is loaded, and the BuildDialog gets this orbit, the design, its path and the design's name for
 * the colony, and is shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class OrbitButton : MonoBehaviour {
	public static BuildDialog buildDialog;		// the scene's build dialog, registered in its Awake

	public Orbit.ID orbit;

	static GameObject designHolder;				// holds the parts of the design shown in the dialog

	SelectFileDialog selectFileDialog;

	void Start() {
		Button button = GetComponent<Button>();
		if (button != null) {
			button.onClick.AddListener(ChooseDesign);
		}
	}

	// Ask which design to build in this orbit
	public void ChooseDesign() {
		selectFileDialog = new SelectFileDialog(FileUtils.DesignsFolder(), FileUtils.FilterForDesignFiles(), null);
	}

	void OnGUI() {
		string designPath;
		if (selectFileDialog != null && selectFileDialog.Present(out designPath)) {
			selectFileDialog = null;
			if (!string.IsNullOrEmpty(designPath)) {
				ShowBuildDialog(designPath);
			}
		}
	}

	// Load the design and hand it to the build dialog with this orbit
	void ShowBuildDialog(string designPath) {
		if (buildDialog == null) {
			Debug.LogError("OrbitButton: no BuildDialog in the scene");
			return;
		}
		var stream = FileUtils.ReadStreamForPath(designPath);
		if (stream == null) {
			Debug.LogError("Can't read design: " + designPath);
			return;
		}

		// The design's parts stay hidden under an inactive holder; only its figures are shown
		if (designHolder != null) {
			Destroy(designHolder);
		}
		designHolder = new GameObject();
		designHolder.name = "Design";
		designHolder.SetActive(false);
		HabDesign design = new HabDesign();
		try {
			design.ReadFromStream(stream, designHolder);
		} finally {
			FileUtils.Dispose(stream);
		}

		buildDialog.orbit = orbit;
		buildDialog.design = design;
		buildDialog.designPath = designPath;
		buildDialog.colonyName = design.name;
		buildDialog.visible = true;
		if (buildDialog.gameObject.activeSelf) {
			buildDialog.UpdateInfo();		// already showing: OnEnable won't run again
		} else {
			buildDialog.gameObject.SetActive(true);
		}
	}
}
