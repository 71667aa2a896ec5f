// Stand-in for the Unity engine's IMGUI events (the engine is not available here): Event, the OnGUI passes of a frame and the record of what they drew.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine {
	public enum EventType {
		MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8,
		DragUpdated = 9, DragPerform = 10, Ignore = 11, Used = 12, ValidateCommand = 13, ExecuteCommand = 14, DragExited = 15, ContextClick = 16,
		mouseDown = 0, mouseUp = 1, mouseMove = 2, mouseDrag = 3, keyDown = 4, keyUp = 5, scrollWheel = 6, repaint = 7, layout = 8, used = 12,
	}

	public enum FocusType { Native = 0, Keyboard = 1, Passive = 2 }

	public class Event {
		public EventType type;
		public Vector2 delta;
		public int button, clickCount;
		public KeyCode keyCode;
		public char character;
		internal Vector2 screenMouse;	// pixels from the top left of the screen

		public static Event current;
		internal static readonly Event none = new Event { type = EventType.Ignore };

		public Event() { }
		public Event(Event other) {
			type = other.type; delta = other.delta; button = other.button; clickCount = other.clickCount;
			keyCode = other.keyCode; character = other.character; screenMouse = other.screenMouse;
		}

		// In the coordinates of the current GUI group and matrix, as Unity gives it.
		public Vector2 mousePosition {
			get { return GUI.ScreenToLocal(screenMouse); }
			set { screenMouse = GUI.LocalToScreen(value); }
		}
		public bool isKey { get { return type == EventType.KeyDown || type == EventType.KeyUp; } }
		public bool isMouse { get { return type == EventType.MouseDown || type == EventType.MouseUp || type == EventType.MouseMove || type == EventType.MouseDrag; } }
		public void Use() { type = EventType.Used; }
		public override string ToString() { return type + (isKey ? " " + keyCode + " '" + character + "'" : isMouse ? " " + screenMouse : ""); }
	}

	// One control drawn in the Repaint pass, its rectangle in screen pixels from the top left.
	public struct DrawnControl {
		public string kind;
		public Rect rect;
		public string text;
		public override string ToString() {
			var c = CultureInfo.InvariantCulture;
			return kind + " (" + rect.x.ToString("0.#", c) + ", " + rect.y.ToString("0.#", c) + ", " + rect.width.ToString("0.#", c) + ", " + rect.height.ToString("0.#", c) + ") \"" + text + "\"";
		}
	}

	// What the last frame's Repaint pass drew, for the host's `screen` command.
	public static class ScreenRecord {
		public static readonly List<DrawnControl> controls = new List<DrawnControl>();
	}

	// Runs the OnGUI passes of each frame: Layout, one pass per input event, then Repaint.
	// Repaint and Layout go from the highest GUI.depth (drawn first, beneath) to the lowest; the
	// input events go to the lowest depth (on top) first, and stop once a script uses them.
	public static class GUIFrame {
		static bool installed;
		static readonly Dictionary<MonoBehaviour, int> depths = new Dictionary<MonoBehaviour, int>();
		static readonly Dictionary<MonoBehaviour, int> ordinals = new Dictionary<MonoBehaviour, int>();
		static int lastOrdinal;

		public static void Install() {
			if (installed) return;
			installed = true;
			Input.Install();
			Engine.onGUIFrame += Run;
		}

		internal static int DepthOf(MonoBehaviour mb) { return mb != null && depths.TryGetValue(mb, out var d) ? d : 0; }
		internal static void SetDepth(MonoBehaviour mb, int d) { if (mb != null) depths[mb] = d; }
		// A number per script, the high bits of its control ids, so ids stay apart and stable.
		internal static int OrdinalOf(MonoBehaviour mb) {
			if (mb == null) return 0;
			if (!ordinals.TryGetValue(mb, out var o)) ordinals[mb] = o = ++lastOrdinal;
			return o;
		}

		static void Run(List<MonoBehaviour> list) {
			foreach (var gone in depths.Keys.Where(k => !k).ToList()) depths.Remove(gone);
			foreach (var gone in ordinals.Keys.Where(k => !k).ToList()) ordinals.Remove(gone);
			var bottomFirst = list.OrderByDescending(DepthOf).ToList();
			var topFirst = list.OrderBy(DepthOf).ToList();
			var events = Input.pending.ToList();
			Input.pending.Clear();
			try {
				Pass(new Event { type = EventType.Layout, screenMouse = Input.GUIMouse() }, bottomFirst);
				foreach (var e in events) Pass(e, topFirst);
				ScreenRecord.controls.Clear();
				Pass(new Event { type = EventType.Repaint, screenMouse = Input.GUIMouse() }, bottomFirst);
			} finally {
				Event.current = null;
			}
		}

		static void Pass(Event e, List<MonoBehaviour> order) {
			foreach (var mb in order) {
				if (!mb || !mb.isActiveAndEnabled) continue;
				if (e.type == EventType.Layout && !mb.useGUILayout) continue;
				Event.current = e;
				GUI.Begin(mb);
				try { Engine.Call(mb, "OnGUI"); } finally { GUI.End(); }
				if (e.type == EventType.Used) break;
			}
		}
	}
}
