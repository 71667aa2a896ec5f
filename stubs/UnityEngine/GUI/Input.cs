// Stand-in for the Unity engine's Input, KeyCode and Screen (the engine is not available here): the host feeds keys, mouse and text.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public static class Screen {
		/// <summary>
		/// This stub gives a fixed 1280 by 720, whereas Unity reports the size of the real window
		/// or screen. SetMousePosition and GUIMouse flip y with this fixed height.
		/// </summary>
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
	}

	// Keys, mouse buttons (Mouse0.. in the same sets), named axes from the default Input Manager.
	// Whatever the host feeds between frames belongs to the next frame; the "Down"/"Up" states last
	// that one frame. A key pressed during a frame counts as held in it.
	public static class Input {
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		static Vector2 mouse = new Vector2(640f, 360f), mouseDelta;
		static float scroll;
		internal static readonly List<Event> pending = new List<Event>();
		static readonly Dictionary<string, float> smoothed = new Dictionary<string, float>();
		static bool installed;

		class Axis { public KeyCode[] neg, pos; public bool smooth; }
		static readonly Dictionary<string, Axis> axes = new Dictionary<string, Axis> {
			{ "Horizontal", new Axis { neg = new[] { KeyCode.A, KeyCode.LeftArrow }, pos = new[] { KeyCode.D, KeyCode.RightArrow }, smooth = true } },
			{ "Vertical", new Axis { neg = new[] { KeyCode.S, KeyCode.DownArrow }, pos = new[] { KeyCode.W, KeyCode.UpArrow }, smooth = true } },
			{ "Fire1", new Axis { neg = new KeyCode[0], pos = new[] { KeyCode.LeftControl, KeyCode.Mouse0 } } },
			{ "Fire2", new Axis { neg = new KeyCode[0], pos = new[] { KeyCode.LeftAlt, KeyCode.Mouse1 } } },
			{ "Fire3", new Axis { neg = new KeyCode[0], pos = new[] { KeyCode.LeftShift, KeyCode.Mouse2 } } },
			{ "Jump", new Axis { neg = new KeyCode[0], pos = new[] { KeyCode.Space } } },
			{ "Submit", new Axis { neg = new KeyCode[0], pos = new[] { KeyCode.Return, KeyCode.KeypadEnter } } },
			{ "Cancel", new Axis { neg = new KeyCode[0], pos = new[] { KeyCode.Escape } } },
		};

		static Input() { Install(); }
		internal static void Install() {
			if (installed) return;
			installed = true;
			Engine.beforeUpdate += Smooth;
			Engine.endOfFrame += EndFrame;
		}

		// --- What the host calls ---
		public static void SetKey(KeyCode key, bool isDown) {
			if (key >= KeyCode.Mouse0 && key <= KeyCode.Mouse6) { SetMouseButton(key - KeyCode.Mouse0, isDown); return; }
			if (isDown) {
				if (!held.Add(key)) return;
				down.Add(key);
				char c = CharOf(key);
				Queue(new Event { type = EventType.KeyDown, keyCode = key, character = c == '\b' ? '\0' : c });
			} else if (held.Remove(key)) {
				up.Add(key);
				Queue(new Event { type = EventType.KeyUp, keyCode = key });
			}
		}
		public static void SetMouseButton(int button, bool isDown) {
			KeyCode key = KeyCode.Mouse0 + button;
			if (isDown) {
				if (!held.Add(key)) return;
				down.Add(key);
				Queue(new Event { type = EventType.MouseDown, button = button, clickCount = 1 });
			} else if (held.Remove(key)) {
				up.Add(key);
				Queue(new Event { type = EventType.MouseUp, button = button, clickCount = 1 });
			}
		}
		// x, y in pixels from the top left; Unity's mousePosition counts y from the bottom.
		public static void SetMousePosition(float x, float yFromTop) {
			var p = new Vector2(x, Screen.height - yFromTop);
			Vector2 d = p - mouse;
			if (d.x == 0f && d.y == 0f) return;
			mouseDelta += d;
			mouse = p;
			int b = Enumerable.Range(0, 7).FirstOrDefault(i => held.Contains(KeyCode.Mouse0 + i), -1);
			if (b >= 0) Queue(new Event { type = EventType.MouseDrag, button = b, delta = new Vector2(d.x, -d.y) });
		}
		// Characters typed this frame: one KeyDown event each.
		public static void TypeText(string text) {
			foreach (char c in text ?? "") {
				Queue(new Event { type = EventType.KeyDown, character = c == '\b' ? '\0' : c, keyCode = KeyOf(c) });
			}
		}
		// Wheel notches, positive away from the user: "Mouse ScrollWheel" 0.1 a notch, Event.delta.y -3.
		public static void Scroll(float delta) {
			scroll += delta;
			Queue(new Event { type = EventType.ScrollWheel, delta = new Vector2(0f, -3f * delta) });
		}

		static void Queue(Event e) {
			e.screenMouse = GUIMouse();
			pending.Add(e);
		}
		internal static Vector2 GUIMouse() { return new Vector2(mouse.x, Screen.height - mouse.y); }

		static void Smooth() {
			foreach (var pair in axes) {
				if (!pair.Value.smooth) continue;
				float raw = Raw(pair.Value), v = smoothed.TryGetValue(pair.Key, out var s) ? s : 0f;
				if (raw != 0f && v * raw < 0f) v = 0f;	// snap
				smoothed[pair.Key] = Mathf.MoveTowards(v, raw, 3f * Time.deltaTime);
			}
		}
		static void EndFrame() {
			down.Clear(); up.Clear(); pending.Clear();
			scroll = 0f;
			mouseDelta = Vector2.zero;
		}

		// --- What the game calls ---
		public static bool GetKey(KeyCode key) { return held.Contains(key) || down.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static Vector3 mousePosition { get { return new Vector3(mouse.x, mouse.y, 0f); } }

		static float Raw(Axis a) { return (a.pos.Any(GetKey) ? 1f : 0f) - (a.neg.Any(GetKey) ? 1f : 0f); }
		public static float GetAxisRaw(string name) {
			switch (name) {
			case "Mouse X": return mouseDelta.x * 0.1f;
			case "Mouse Y": return mouseDelta.y * 0.1f;
			case "Mouse ScrollWheel": return scroll * 0.1f;
			}
			// A name that is in neither the switch nor the axis table gives 0 here, and through
			// GetAxis as well. Unity throws an ArgumentException for an axis that is not set up.
			return axes.TryGetValue(name, out var a) ? Raw(a) : 0f;
		}
		public static float GetAxis(string name) {
			if (axes.TryGetValue(name, out var a) && a.smooth) return smoothed.TryGetValue(name, out var v) ? v : 0f;
			return GetAxisRaw(name);
		}
		/// <summary>
		/// GetButton and GetButtonDown give false for a name missing from the axis table. Unity
		/// throws an ArgumentException for a button that is not set up.
		/// </summary>
		public static bool GetButton(string name) { return axes.TryGetValue(name, out var a) && a.pos.Concat(a.neg).Any(GetKey); }
		public static bool GetButtonDown(string name) { return axes.TryGetValue(name, out var a) && a.pos.Concat(a.neg).Any(GetKeyDown); }

		// --- Keys and characters ---
		static char CharOf(KeyCode k) {
			bool shift = held.Contains(KeyCode.LeftShift) || held.Contains(KeyCode.RightShift);
			if (k >= KeyCode.A && k <= KeyCode.Z) return (char)((shift ? 'A' : 'a') + (k - KeyCode.A));
			if (k >= KeyCode.Alpha0 && k <= KeyCode.Alpha9) return (char)('0' + (k - KeyCode.Alpha0));
			if (k >= KeyCode.Keypad0 && k <= KeyCode.Keypad9) return (char)('0' + (k - KeyCode.Keypad0));
			switch (k) {
			case KeyCode.Return: case KeyCode.KeypadEnter: return '\n';
			case KeyCode.Backspace: return '\b';
			case KeyCode.Tab: return '\t';
			case KeyCode.KeypadPeriod: return '.';
			}
			return k >= KeyCode.Space && k <= KeyCode.BackQuote ? (char)k : '\0';
		}
		static KeyCode KeyOf(char c) {
			if (c >= 'a' && c <= 'z') return KeyCode.A + (c - 'a');
			if (c >= 'A' && c <= 'Z') return KeyCode.A + (c - 'A');
			if (c == '\n' || c == '\r') return KeyCode.Return;
			if (c == '\b') return KeyCode.Backspace;
			if (c == '\t') return KeyCode.Tab;
			return c >= ' ' && c <= '~' ? (KeyCode)c : KeyCode.None;
		}
	}

	public enum KeyCode {
		None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Percent = 37, Ampersand = 38, Quote = 39, LeftParen = 40, RightParen = 41,
		Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
		Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
		Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
		LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
		A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
		N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
		LeftCurlyBracket = 123, Pipe = 124, RightCurlyBracket = 125, Tilde = 126, Delete = 127,
		Keypad0 = 256, Keypad1 = 257, Keypad2 = 258, Keypad3 = 259, Keypad4 = 260, Keypad5 = 261, Keypad6 = 262, Keypad7 = 263, Keypad8 = 264, Keypad9 = 265,
		KeypadPeriod = 266, KeypadDivide = 267, KeypadMultiply = 268, KeypadMinus = 269, KeypadPlus = 270, KeypadEnter = 271, KeypadEquals = 272,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
		F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293, F13 = 294, F14 = 295, F15 = 296,
		Numlock = 300, CapsLock = 301, ScrollLock = 302, RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
		RightCommand = 309, RightApple = 309, LeftCommand = 310, LeftApple = 310, LeftWindows = 311, RightWindows = 312, AltGr = 313,
		Help = 315, Print = 316, SysReq = 317, Break = 318, Menu = 319,
		Mouse0 = 323, Mouse1 = 324, Mouse2 = 325, Mouse3 = 326, Mouse4 = 327, Mouse5 = 328, Mouse6 = 329,
		JoystickButton0 = 330, JoystickButton1 = 331, JoystickButton2 = 332, JoystickButton3 = 333, JoystickButton4 = 334, JoystickButton5 = 335,
		JoystickButton6 = 336, JoystickButton7 = 337, JoystickButton8 = 338, JoystickButton9 = 339, JoystickButton10 = 340, JoystickButton11 = 341,
		JoystickButton12 = 342, JoystickButton13 = 343, JoystickButton14 = 344, JoystickButton15 = 345, JoystickButton16 = 346, JoystickButton17 = 347,
		JoystickButton18 = 348, JoystickButton19 = 349,
	}
}
