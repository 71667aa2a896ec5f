/*
 * Prints lines of text on screen in a box. LocalPrint shows a line on this printer; the static
 * Print goes to the first active printer and does nothing when there is none.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScreenPrinter : MonoBehaviour {
	public Rect area = new Rect(10, 10, 600, 100);
	public int maxLines = 4;

	static List<ScreenPrinter> printers = new List<ScreenPrinter>();
	List<string> lines = new List<string>();

	void OnEnable() {
		printers.Add(this);
	}

	void OnDisable() {
		printers.Remove(this);
	}

	public void LocalPrint(string s) {
		lines.Add(s);
		if (lines.Count > maxLines) {
			lines.RemoveAt(0);
		}
	}

	public static void Print(string s) {
		if (printers.Count > 0) {
			printers[0].LocalPrint(s);
		}
	}

	void OnGUI() {
		if (lines.Count > 0) {
			GUI.Label(area, string.Join("\n", lines.ToArray()));
		}
	}
}
