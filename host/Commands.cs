// The host's typed commands: frames, the mouse and keys, uGUI presses and entries, the screen.
using System;
using System.Globalization;
using UnityEngine;

public static class Commands {
	/// <summary>
	/// Runs up to n frames and stops early once a quit is requested; an n of zero or less runs
	/// none.
	/// </summary>
	static void Frames(int n) { for (int i = 0; i < n && !Application.quitRequested; i++) Engine.Step(); }
	/// <summary>
	/// Parses with the invariant culture, so "1.5" reads the same on every locale; bad text throws
	/// a FormatException, which Run catches.
	/// </summary>
	static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	// Runs one command line; false ends the session.
	public static bool Run(string line) {
		// Splits on spaces and drops empty entries; rest is everything after the first word,
		// trimmed but with its inner spaces kept, e.g. "type hello world" gives "hello world".
		string[] w = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		string rest = line.Length > w[0].Length ? line.Substring(w[0].Length).Trim() : "";
		try {
			switch (w[0]) {
			case "frames": Frames(int.Parse(w[1])); break;
			// Turns seconds into whole frames, rounding up: "wait 0.5" with a deltaTime of 0.02
			// runs 25 frames.
			case "wait": Frames((int)Math.Ceiling(F(w[1]) / Time.deltaTime)); break;
			case "move": Input.SetMousePosition(F(w[1]), F(w[2])); Frames(1); break;
			case "down": Input.SetMousePosition(F(w[1]), F(w[2])); Input.SetMouseButton(0, true); Frames(1); break;
			case "up": Input.SetMousePosition(F(w[1]), F(w[2])); Input.SetMouseButton(0, false); Frames(1); break;
			case "click":
				// Button 1 is used only when a fourth word "right" follows the coordinates;
				// otherwise it is button 0.
				int b = w.Length > 3 && w[3] == "right" ? 1 : 0;
				Input.SetMousePosition(F(w[1]), F(w[2]));
				// Press and release land in separate frames, so the game sees the button held for
				// one frame and then released.
				Input.SetMouseButton(b, true); Frames(1);
				Input.SetMouseButton(b, false); Frames(1);
				break;
			case "key":
				var key = (KeyCode)Enum.Parse(typeof(KeyCode), w[1], true);
				Input.SetKey(key, true); Frames(1);
				Input.SetKey(key, false); Frames(1);
				break;
			case "type": Input.TypeText(rest); Frames(1); break;
			case "press":
				if (!UIDriver.Press(rest)) Console.WriteLine("(nothing to press named " + rest + ")");
				Frames(1);
				break;
			case "enter":
				// The field name ends at the first space; the value is everything after it, spaces
				// included, or empty when there is none.
				int sp = rest.IndexOf(' ');
				string name = sp < 0 ? rest : rest.Substring(0, sp);
				if (!UIDriver.Enter(name, sp < 0 ? "" : rest.Substring(sp + 1))) Console.WriteLine("(no input field named " + name + ")");
				Frames(1);
				break;
			case "screen": PrintScreen(); break;
			case "scene": Engine.LoadSceneNow(rest); Frames(1); break;
			case "quit": return false;
			default: Console.WriteLine("Unknown command: " + w[0]); break;
			}
		} catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException) {
			Console.WriteLine("Bad command: " + line + " (" + e.Message + ")");
		}
		return true;
	}

	static void PrintScreen() {
		Console.WriteLine("scene " + Application.loadedLevelName + ", frame " + Time.frameCount);
		// Each control's rect prints rounded to whole numbers, after the scene and frame line and
		// before the uGUI descriptions.
		foreach (var c in ScreenRecord.controls)
			Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "  {0} ({1:0},{2:0} {3:0}x{4:0}) {5}",
				c.kind, c.rect.x, c.rect.y, c.rect.width, c.rect.height, c.text));
		foreach (var d in UIDriver.Describe()) Console.WriteLine("  " + d);
	}
}
