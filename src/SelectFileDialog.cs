/*
 * A modal dialog for choosing a file: it lists the files of a folder that match a filter by name,
 * shows the preview panel (if any) for the one selected, and can delete one after asking. Like
 * GUIMenu, it draws from an object of its own on top of every other GUI, so the groups of the
 * caller's OnGUI don't clip it. The caller keeps the dialog and calls Present in every GUI pass;
 * Present answers true once: with the chosen path, or with an empty one when cancelled.
 */
using System;
using System.IO;
using UnityEngine;

public class SelectFileDialog {
	const string holderName = "SelectFileDialog";
	const float margin = 16;
	const float titleHeight = 30;
	const float listWidth = 240;
	const float minListHeight = 240;
	const float rowHeight = 26;
	const float buttonWidth = 90;
	const float buttonHeight = 30;

	FilePreviewPanel previewPanel;
	string folder;
	string filter;
	string kind;				// what the files are, from the filter's extension: "colony", "design"

	string[] paths = new string[0];
	string[] names = new string[0];
	int selected = -1;
	int firstRow;				// first row shown in the list
	int visibleRows = 1;
	bool confirmingDelete;

	bool finished;
	bool reported;
	string chosenPath;

	public SelectFileDialog(string folder, string filter, FilePreviewPanel previewPanel) {
		this.folder = folder;
		this.filter = filter;
		this.previewPanel = previewPanel;
		kind = Path.GetExtension(filter).TrimStart('.');
		if (kind.Length == 0) {
			kind = "file";
		}
		ReadFolder();
		if (paths.Length > 0) {
			Select(0);
		}

		// One file dialog at a time: a new one replaces any still open
		GameObject old = GameObject.Find(holderName);
		if (old != null) {
			old.SetActive(false);
			UnityEngine.Object.Destroy(old);
		}
		GameObject holder = new GameObject();
		holder.name = holderName;
		holder.AddComponent<Drawer>().dialog = this;
	}

	// True once the user has chosen (path is the file) or cancelled (path is empty)
	public bool Present(out string path) {
		path = string.Empty;
		if (!finished || reported) {
			return false;
		}
		reported = true;
		path = chosenPath;
		return true;
	}

	// List the folder's matching files, sorted by name
	void ReadFolder() {
		paths = FileUtils.GetFiles(folder, filter);
		names = new string[paths.Length];
		for (int i = 0; i < paths.Length; i++) {
			names[i] = FileUtils.ColonyNameForPath(paths[i]);
		}
		Array.Sort(names, paths, StringComparer.OrdinalIgnoreCase);
	}

	void Select(int index) {
		selected = index;
		confirmingDelete = false;
		if (index < 0) {
			return;
		}
		// Keep the selected row in view
		if (index < firstRow) {
			firstRow = index;
		} else if (index >= firstRow + visibleRows) {
			firstRow = index - visibleRows + 1;
		}
		if (previewPanel != null) {
			previewPanel.PrepareFilePreview(paths[index]);
		}
	}

	void DeleteSelected() {
		Debug.Log("Deleting " + paths[selected]);
		FileUtils.Delete(paths[selected]);
		int was = selected;
		ReadFolder();
		firstRow = Mathf.Clamp(firstRow, 0, Mathf.Max(0, paths.Length - visibleRows));
		Select(Mathf.Min(was, paths.Length - 1));
	}

	void Finish(string path) {
		chosenPath = path;
		finished = true;
	}

	// Draw the dialog centred on the screen and handle its input; called from the Drawer's OnGUI
	void Draw() {
		GUI.skin = Skins.instance.dialog;
		GUI.depth = -100;

		Vector2 previewSize = previewPanel != null ? previewPanel.GetFilePreviewSize() : Vector2.zero;
		float listHeight = Mathf.Max(minListHeight, previewSize.y);
		float width = margin + listWidth + margin + (previewPanel != null ? previewSize.x + margin : 0);
		width = Mathf.Max(width, 2 * margin + 3 * buttonWidth + 20);		// room for the three buttons
		float height = margin + titleHeight + listHeight + margin + buttonHeight + margin;
		Rect bounds = new Rect((Screen.width - width) / 2, (Screen.height - height) / 2, width, height);

		GUI.BeginGroup(bounds);
		GUI.Box(new Rect(0, 0, width, height), string.Empty);
		GUI.Label(new Rect(margin, margin, width - 2 * margin, titleHeight), "Choose a " + kind);

		Rect listRect = new Rect(margin, margin + titleHeight, listWidth, listHeight);
		DrawList(listRect);

		if (previewPanel != null) {
			Rect previewRect = new Rect(listRect.xMax + margin, listRect.y, previewSize.x, previewSize.y);
			GUI.Box(previewRect, string.Empty);
			if (selected >= 0) {
				previewPanel.DrawFilePreview(previewRect);
			}
		}

		DrawButtons(new Rect(margin, height - margin - buttonHeight, width - 2 * margin, buttonHeight));
		GUI.EndGroup();
	}

	void DrawList(Rect listRect) {
		GUI.Box(listRect, string.Empty);
		Rect inner = new Rect(listRect.x + 4, listRect.y + 4, listRect.width - 8, listRect.height - 8);
		if (paths.Length == 0) {
			GUI.Label(inner, "No " + kind + " files yet.");
			return;
		}

		visibleRows = Mathf.Max(1, Mathf.FloorToInt(inner.height / rowHeight));
		int maxFirstRow = Mathf.Max(0, paths.Length - visibleRows);

		// Scroll with the wheel, or with the slider when the list is longer than the box
		Event e = Event.current;
		if (e.type == EventType.ScrollWheel && listRect.Contains(e.mousePosition)) {
			firstRow += e.delta.y > 0 ? 1 : -1;
			e.Use();
		}
		if (maxFirstRow > 0) {
			Rect sliderRect = new Rect(inner.xMax - 12, inner.y, 12, inner.height);
			firstRow = Mathf.RoundToInt(GUI.VerticalSlider(sliderRect, firstRow, 0, maxFirstRow));
			inner.width -= 16;
		}
		firstRow = Mathf.Clamp(firstRow, 0, maxFirstRow);

		int count = Mathf.Min(visibleRows, paths.Length - firstRow);
		string[] shown = new string[count];
		Array.Copy(names, firstRow, shown, 0, count);
		Rect rowsRect = new Rect(inner.x, inner.y, inner.width, count * rowHeight);
		int picked = GUI.SelectionGrid(rowsRect, selected - firstRow, shown, 1);
		if (picked >= 0 && picked < count && picked != selected - firstRow) {
			Select(firstRow + picked);
		}
	}

	void DrawButtons(Rect row) {
		Rect leftRect = new Rect(row.x, row.y, buttonWidth, row.height);
		Rect rightRect = new Rect(row.xMax - buttonWidth, row.y, buttonWidth, row.height);
		Rect nextRect = new Rect(rightRect.x - buttonWidth - 10, row.y, buttonWidth, row.height);

		if (confirmingDelete) {
			// Ask before deleting
			GUI.Label(new Rect(row.x, row.y, nextRect.x - row.x - 10, row.height), "Delete " + names[selected] + " for good?");
			if (GUI.Button(nextRect, "Keep")) {
				confirmingDelete = false;
			}
			if (GUI.Button(rightRect, "Delete")) {
				DeleteSelected();
			}
			return;
		}

		if (selected >= 0 && GUI.Button(leftRect, "Delete...")) {
			confirmingDelete = true;
		}
		if (GUI.Button(nextRect, "Cancel")) {
			Finish(string.Empty);
		}
		if (selected >= 0 && GUI.Button(rightRect, "Open")) {
			Finish(paths[selected]);
		}
	}

	// Draws its dialog on top of the other GUI and keeps the mouse from what lies beneath it
	class Drawer : MonoBehaviour {
		public SelectFileDialog dialog;

		void OnGUI() {
			if (dialog == null) {
				return;
			}
			dialog.Draw();
			if (Event.current.isMouse || Event.current.type == EventType.ScrollWheel) {
				Event.current.Use();
			}
			if (dialog.finished) {
				Destroy(gameObject);
				dialog = null;
			}
		}
	}
}
