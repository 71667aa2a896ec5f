using UnityEngine;
using System.Linq;
using System.Collections.Generic;

/*
 * Palette for the Manage scene, with internal/external view toggle and file operations.
 */
public class ManagePalette : PaletteContent {

	private SelectFileDialog selectFileDialog;
	private ManageSceneGlobals manageSceneGlobals;

	struct ViewButton {		// Helper object for the internal-view buttons on this palette

		public string label;		// A few chars, suitable for a button label
		public string help;			// A slightly longer string, shown as the button's tooltip
		public int partIndex;		// Index of hab part to examine, or -1 for external view, or 0..n-1 for n internal direct views
		public int subpartIndex;

		public ViewButton(string label, string help, int partIndex, int subpartIndex = 0) {
			this.label = label;
			this.help = help;
			this.partIndex = partIndex;
			this.subpartIndex = subpartIndex;
		}
	}

	// Buttons are distinguished by list index; the selected index is re-derived from
	// SceneChangeData whenever a colony is loaded.
	List<ViewButton> viewButtons;
	int selViewIdx;

	void Start() {
		manageSceneGlobals = GameObject.Find("ManageSceneGlobals").GetComponent<ManageSceneGlobals>();

		viewButtons = new List<ViewButton>();
		viewButtons.Add(new ViewButton("Out", "External View", -1));
		selViewIdx = SceneChangeData.Find().partIndex + 1;
	}

	void Update() {
		if (this.Announcements("ColonyLoaded").Count > 0) {
			SceneChangeData scd = SceneChangeData.Find();
			if (Application.loadedLevelName == "ManageScene") {
				scd.partIndex = -1;		// restore clobbered value (see SwitchToInternal)
			}
			Debug.Log("Got a ColonyLoaded announcement when partIndex=" + scd.partIndex + " and partSubpart=" + scd.partSubpart);
			viewButtons = new List<ViewButton>();
			viewButtons.Add(new ViewButton("Out", "External View", -1));
			int i = 0;
			foreach (HabPart part in manageSceneGlobals.colony.LivableParts()) {
				if (part is HabPartBarbell) {
					for (int j = 0; j < ((HabPartBarbell)part).numBells; j++) {
						string label = "In" + (i + 1) + (char)('a' + j);
						viewButtons.Add(new ViewButton(label, "Internal View (Hab Part " + label + ")", i, j));
					}
				} else {
					viewButtons.Add(new ViewButton("In" + (i + 1), "Internal View (Hab Part " + (i+1) + ")", i));
				}
				i++;
			}
			for (int k = 0; k < viewButtons.Count; k++) {
				if (viewButtons[k].partIndex == scd.partIndex) {
					if (viewButtons[k].subpartIndex == scd.partSubpart) {
						selViewIdx = k;
						break;
					}
				}
			}

			if (viewButtons.Count > 1 && this.selViewIdx < 1) {
				Advisor.NeedToKnow("manageGoIn", 1);
			}
		}
	}

	public override void DoContent() {

		Rect r = new Rect(0, 0f, 80, size.y - 18f);		// left-hand rect for file button
		if (GUIUtils.Button(r, "Files...", "Load a colony, or delete a colony file", new Vector2(0f, -60f))) {
			ShowFileDialog();
		}

		if (viewButtons != null) {
			r.x = r.xMax + 20;		// section for internal-inspection buttons, which we don't know until we load a colony
			r.width = 60 + 60 * viewButtons.Count;
			float rightEdge = size.x - r.x;
			if (r.width > rightEdge) {		// make internal view switches wrap around if necessary
				r.width = rightEdge;
			}
			int selected = GUIUtils.ToggleStrip(r, viewButtons.Select(o => o.label).ToArray(), viewButtons.Select(o => o.help).ToArray(), selViewIdx, new Vector2(0f, -60f));
			if (selected != selViewIdx) {
				selViewIdx = selected;
				if (selViewIdx == 0) {
					SwitchToExternalView();
				} else {
					SwitchToInternalView(selViewIdx);
				}
			}
		}

		// Handle a response from ShowFileDialog
		string colonyPath;
		if (selectFileDialog != null && selectFileDialog.Present(out colonyPath)) {
			if (!string.IsNullOrEmpty(colonyPath)) {
				SceneChangeData.Find().colonyPath = colonyPath;
				SwitchToExternalView();
			}
			selectFileDialog = null;
		}
	}

	// Pop up a file dialog box to allow loading a saved colony file
	public void ShowFileDialog() {
		GUI.FocusControl(string.Empty);
		selectFileDialog = new SelectFileDialog(FileUtils.ColoniesFolder(), FileUtils.FilterForColonyFiles(), new ColonyFilePreviewPanel());
	}

	// Switch to the default scene that shows the whole colony from the outside
	void SwitchToExternalView() {
		string nextScene = "ManageScene";
		manageSceneGlobals.SceneChange();		// save the colony before leaving
		SceneChangeData.Find().partIndex = -1;
		Application.LoadLevel(nextScene);
	}

	// Switch to the per-part view where you can walk through one or more habitat parts, to the 
	// part at viewButtons[buttonIdx].partIndex, for the internal sub-part identified by subpartIndex
	void SwitchToInternalView(int buttonIdx) {		// pass in a "Direct access" index in range 0..n-1 for n parts
		Advisor.Demonstrated("manageGoIn");

		string nextScene = "CityScene";
		manageSceneGlobals.SceneChange();		// save the colony before leaving
		SceneChangeData.Find().partIndex = viewButtons[buttonIdx].partIndex;
		SceneChangeData.Find().partSubpart = viewButtons[buttonIdx].subpartIndex;
		Application.LoadLevel(nextScene);
	}
}
