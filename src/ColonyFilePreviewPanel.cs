/*
 * The file dialog's preview of a saved colony: reads the file's top-level values (name, orbit,
 * day, residents, visitors, funds and number of parts) without building the colony, and shows
 * them as lines of text.
 */
using System.Collections.Generic;
using GRFON;
using UnityEngine;

public class ColonyFilePreviewPanel : FilePreviewPanel {
	const float lineHeight = 24;

	List<string> lines = new List<string>();

	public Vector2 GetFilePreviewSize() {
		return new Vector2(280, 240);
	}

	public void PrepareFilePreview(string filepath) {
		lines.Clear();
		GrfonCollection data = null;
		var stream = FileUtils.ReadStreamForPath(filepath);
		if (stream != null) {
			try {
				data = new GrfonDeserializer(new GrfonStringInput(stream)).Parse();
			} finally {
				FileUtils.Dispose(stream);
			}
		}
		if (data == null) {
			lines.Add(FileUtils.ColonyNameForPath(filepath));
			lines.Add("(can't read this file)");
			return;
		}

		long cash;
		long.TryParse(data.GetString("cash", "0"), out cash);
		lines.Add(data.GetString("name", FileUtils.ColonyNameForPath(filepath)));
		lines.Add("Orbit: " + OrbitName(data.GetString("orbit", string.Empty)));
		lines.Add("Day: " + data.GetInt("simDays", 0));
		lines.Add("Residents: " + data.GetInt("residents", 0));
		lines.Add("Visitors: " + data.GetInt("visitors", 0));
		lines.Add("Funds: " + TextUtils.Dollars(cash));
		lines.Add("Parts: " + data.GetCollection("parts", true).ListCount);
	}

	public void DrawFilePreview(Rect bounds) {
		Rect r = new Rect(bounds.x + 10, bounds.y + 8, bounds.width - 20, lineHeight);
		foreach (string line in lines) {
			GUI.Label(r, line);
			r.y += lineHeight;
		}
	}

	// The orbit's long name, or what the file says when it names no known orbit
	static string OrbitName(string identifier) {
		Orbit orbit = string.IsNullOrEmpty(identifier) ? null : Orbit.Get(identifier);
		if (orbit == null) {
			return string.IsNullOrEmpty(identifier) ? "unknown" : identifier;
		}
		return orbit.longName;
	}
}
