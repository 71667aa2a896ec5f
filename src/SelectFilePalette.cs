/*
 * Palette content listing the current game's saved colonies by name. The one chosen becomes the
 * static selectedPath, which outlives the scene, and a global "FilePathChange" announcement
 * carries its path to whoever loads colonies (ManageSceneGlobals). The list is reread from the
 * colonies folder every few seconds, so colonies saved or deleted meanwhile come and go.
 */
using System;
using UnityEngine;

public class SelectFilePalette : PaletteContent {
	public static string selectedPath;		// the colony file chosen last, here or by whoever loaded one

	const float rowHeight = 26;
	const float refreshInterval = 5;

	string[] paths;
	string[] names;
	int firstRow;
	float nextRefreshTime;

	public override void DoContent() {
		if (paths == null || Time.time >= nextRefreshTime) {
			ReadFolder();
		}
		if (paths.Length == 0) {
			GUI.Label(new Rect(0, 0, size.x, rowHeight), "No colonies yet.");
			return;
		}

		// Scroll with the wheel when there are more colonies than rows
		int visibleRows = Mathf.Max(1, Mathf.FloorToInt(size.y / rowHeight));
		Event e = Event.current;
		if (e.type == EventType.ScrollWheel && new Rect(0, 0, size.x, size.y).Contains(e.mousePosition)) {
			firstRow += e.delta.y > 0 ? 1 : -1;
			e.Use();
		}
		firstRow = Mathf.Clamp(firstRow, 0, Mathf.Max(0, paths.Length - visibleRows));

		int count = Mathf.Min(visibleRows, paths.Length - firstRow);
		string[] shown = new string[count];
		Array.Copy(names, firstRow, shown, 0, count);
		int selected = Array.IndexOf(paths, selectedPath) - firstRow;
		int picked = GUI.SelectionGrid(new Rect(0, 0, size.x, count * rowHeight), selected, shown, 1);
		if (picked >= 0 && picked < count && picked != selected) {
			selectedPath = paths[firstRow + picked];
			this.Announce("FilePathChange", AnnouncementScope.Global, selectedPath);
		}
	}

	public override void OpenedByUser() {
		paths = null;		// reread the folder now
	}

	// List the colony files, sorted by name
	void ReadFolder() {
		paths = FileUtils.AllColonyFiles();
		names = new string[paths.Length];
		for (int i = 0; i < paths.Length; i++) {
			names[i] = FileUtils.ColonyNameForPath(paths[i]);
		}
		Array.Sort(names, paths, StringComparer.OrdinalIgnoreCase);
		nextRefreshTime = Time.time + refreshInterval;
	}
}
