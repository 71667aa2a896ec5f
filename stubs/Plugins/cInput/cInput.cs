// Stand-in for cInput (not available here): named keys bound to a primary and secondary key, and axes made of two keys, read from UnityEngine.Input.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class cInput {
	class Binding { public string name, primary, secondary, defPrimary, defSecondary; }
	class Axis { public string name, negative, positive; }

	static readonly List<Binding> keys = new List<Binding>();
	static readonly List<Axis> axes = new List<Axis>();
	static readonly Dictionary<string, int> keyIndex = new Dictionary<string, int>();
	static readonly Dictionary<string, int> axisIndex = new Dictionary<string, int>();
	// Nothing to set up here: keys live in the tables above.
	public static void Init() { }

	// Registers a key under name with Unity KeyCode names ("LeftShift", "A") or "Mouse Wheel Up/Down";
	// returns its handle. An existing name keeps its current keys and takes the new defaults.
	public static int SetKey(string name, string primary, string secondary = "None") {
		Init();
		if (keyIndex.TryGetValue(name, out int h)) {
			keys[h].defPrimary = primary;
			keys[h].defSecondary = secondary;
			return h;
		}
		keys.Add(new Binding { name = name, primary = primary, secondary = secondary, defPrimary = primary, defSecondary = secondary });
		keyIndex[name] = keys.Count - 1;
		return keys.Count - 1;
	}

	// An axis from two registered key names: -1 while negative is held, 1 while positive is.
	public static int SetAxis(string name, string negative, string positive) {
		Init();
		if (!axisIndex.TryGetValue(name, out int h)) {
			axes.Add(new Axis());
			h = axes.Count - 1;
			axisIndex[name] = h;
		}
		axes[h].name = name;
		axes[h].negative = negative;
		axes[h].positive = positive;
		return h;
	}

	public static bool GetKey(int handle) {
		if (handle < 0 || handle >= keys.Count) {
			Debug.LogError("cInput.GetKey: no key with handle " + handle);
			return false;
		}
		return Held(keys[handle].primary) || Held(keys[handle].secondary);
	}
	public static bool GetKey(string name) {
		return keyIndex.TryGetValue(name, out int h) ? GetKey(h) : false;
	}

	public static float GetAxis(int handle) {
		if (handle < 0 || handle >= axes.Count) {
			Debug.LogError("cInput.GetAxis: no axis with handle " + handle);
			return 0f;
		}
		float v = 0f;
		if (GetKey(axes[handle].negative)) v -= 1f;
		if (GetKey(axes[handle].positive)) v += 1f;
		return v;
	}

	// Whether one key, by name, is held now.
	static bool Held(string keyName) {
		if (string.IsNullOrEmpty(keyName) || keyName == "None") return false;
		if (keyName == "Mouse Wheel Up") return Input.GetAxis("Mouse ScrollWheel") > 0f;
		if (keyName == "Mouse Wheel Down") return Input.GetAxis("Mouse ScrollWheel") < 0f;
		if (Enum.TryParse(keyName.Replace(" ", ""), true, out KeyCode code) && Enum.IsDefined(typeof(KeyCode), code)) return Input.GetKey(code);
		return false;
	}

	// Forgets customised keys (nothing is kept in PlayerPrefs here): every key goes back to its default.
	public static void Clear() { ResetInputs(); }

	// Every key back to the keys given by SetKey.
	public static void ResetInputs() {
		foreach (var k in keys) {
			k.primary = k.defPrimary;
			k.secondary = k.defSecondary;
		}
	}

	// The current keys as text, one "name=primary|secondary" a line, for LoadExternal.
	public static string externalInputs {
		get {
			var sb = new StringBuilder();
			foreach (var k in keys) sb.Append(k.name).Append('=').Append(k.primary).Append('|').Append(k.secondary).Append('\n');
			return sb.ToString();
		}
	}

	// Reads text written by externalInputs; unknown names are added as keys.
	public static void LoadExternal(string text) {
		Init();
		if (string.IsNullOrEmpty(text)) return;
		foreach (string raw in text.Split('\n')) {
			string line = raw.Trim('\r');
			int eq = line.LastIndexOf('=');
			if (eq <= 0) continue;
			string name = line.Substring(0, eq);
			string[] parts = line.Substring(eq + 1).Split('|');
			string primary = parts[0];
			string secondary = parts.Length > 1 ? parts[1] : "None";
			if (keyIndex.TryGetValue(name, out int h)) {
				keys[h].primary = primary;
				keys[h].secondary = secondary;
			} else {
				SetKey(name, primary, secondary);
			}
		}
	}
}
