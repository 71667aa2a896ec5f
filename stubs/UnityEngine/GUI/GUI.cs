// Stand-in for the Unity engine's immediate-mode GUI (the engine is not available here): controls hit-tested against the mouse, groups, windows, focus, and a record of what is drawn.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine {
	/// <summary>
	/// Imitates Unity's immediate-mode GUI without rendering anything: controls are hit-tested
	/// against the mouse, and what the Repaint pass would draw goes into ScreenRecord as a kind, a
	/// screen rectangle and a text. The colour fields are reset for each OnGUI call, but nothing
	/// here reads them. GUIUtility.GetControlID hands out ids from a counter kept per script.
	/// </summary>
	public static class GUI {
		public delegate void WindowFunction(int id);

		// A group's origin and its clip rectangle, both before GUI.matrix is applied.
		struct Clip { public Vector2 origin; public Rect rect; }
		static readonly Rect everything = new Rect(-1e7f, -1e7f, 2e7f, 2e7f);
		static readonly List<Clip> clips = new List<Clip>();
		static MonoBehaviour owner;
		static GUISkin currentSkin, defaultSkin;
		static Matrix4x4 guiMatrix = Matrix4x4.identity, inverse = Matrix4x4.identity;
		static int depthValue, idBase, idCount;
		static string nextName, pendingFocus;
		static readonly Dictionary<int, string> names = new Dictionary<int, string>();

		public static bool changed;
		public static bool enabled = true;
		public static Color color = Color.white, backgroundColor = Color.white, contentColor = Color.white;

		public static GUISkin skin {
			get {
				if (currentSkin) return currentSkin;
				if (!defaultSkin) defaultSkin = new GUISkin { name = "GameSkin" };
				return defaultSkin;
			}
			set { currentSkin = value; }
		}
		public static int depth {
			get { return depthValue; }
			set { depthValue = value; GUIFrame.SetDepth(owner, value); }
		}
		public static Matrix4x4 matrix {
			get { return guiMatrix; }
			set { guiMatrix = value; inverse = value.inverse; }
		}

		// The start and end of one OnGUI call: Unity resets the skin, matrix, colours and flags.
		internal static void Begin(MonoBehaviour mb) {
			owner = mb;
			currentSkin = null;
			matrix = Matrix4x4.identity;
			changed = false; enabled = true;
			color = backgroundColor = contentColor = Color.white;
			depthValue = GUIFrame.DepthOf(mb);
			clips.Clear();
			clips.Add(new Clip { origin = Vector2.zero, rect = everything });
			idBase = GUIFrame.OrdinalOf(mb) << 16;
			idCount = 0;
			nextName = null;
			GUILayoutUtility.Begin(mb, Event.current != null && Event.current.type == EventType.Layout);
		}
		internal static void End() {
			GUILayoutUtility.End();
			clips.Clear();
			owner = null;
		}

		// --- Coordinates ---
		static Clip Top { get { return clips.Count > 0 ? clips[clips.Count - 1] : new Clip { rect = everything }; } }
		static Vector2 Unmatrix(Vector2 p) { Vector3 v = inverse.MultiplyPoint3x4(new Vector3(p.x, p.y, 0f)); return new Vector2(v.x, v.y); }
		static Vector2 Matrix(Vector2 p) { Vector3 v = guiMatrix.MultiplyPoint3x4(new Vector3(p.x, p.y, 0f)); return new Vector2(v.x, v.y); }
		internal static Vector2 ScreenToLocal(Vector2 screen) { return Unmatrix(screen) - Top.origin; }
		internal static Vector2 LocalToScreen(Vector2 local) { return Matrix(local + Top.origin); }

		// Whether the current event's mouse is inside r (local) and inside every enclosing group.
		internal static bool Hit(Rect r) {
			if (Event.current == null) return false;
			Vector2 p = Unmatrix(Event.current.screenMouse);
			Clip c = Top;
			return c.rect.Contains(p) && r.Contains(p - c.origin);
		}

		// Adds a control to the screen record in the Repaint pass, unless its group clips it away.
		internal static void Record(string kind, Rect r, string text) {
			if (Event.current == null || Event.current.type != EventType.Repaint) return;
			Clip c = Top;
			var a = new Rect(r.x + c.origin.x, r.y + c.origin.y, r.width, r.height);
			if (a.xMin >= c.rect.xMax || a.xMax <= c.rect.xMin || a.yMin >= c.rect.yMax || a.yMax <= c.rect.yMin) return;
			float x0 = float.MaxValue, y0 = float.MaxValue, x1 = float.MinValue, y1 = float.MinValue;
			foreach (var corner in new[] { a.min, a.max, new Vector2(a.xMin, a.yMax), new Vector2(a.xMax, a.yMin) }) {
				Vector2 p = Matrix(corner);
				x0 = Math.Min(x0, p.x); y0 = Math.Min(y0, p.y); x1 = Math.Max(x1, p.x); y1 = Math.Max(y1, p.y);
			}
			ScreenRecord.controls.Add(new DrawnControl { kind = kind, rect = new Rect(x0, y0, x1 - x0, y1 - y0), text = text ?? "" });
		}
		static string TextOf(GUIContent c, GUIStyle s) {
			if (c == null) return "";
			string t = s != null ? s.Visible(c.text) : c.text ?? "";
			return t.Length == 0 && c.image != null ? "[" + c.image.name + "]" : t;
		}
		static GUIContent C(string text) { return new GUIContent(text); }
		static GUIContent[] C(string[] texts) { return texts.Select(t => new GUIContent(t)).ToArray(); }
		static Event Current { get { return Event.current ?? Event.none; } }

		// --- Control ids and keyboard focus ---
		internal static int NextID() {
			int id = idBase + ++idCount;
			if (nextName != null) {
				foreach (var stale in names.Where(p => p.Value == nextName && p.Key != id).Select(p => p.Key).ToList()) names.Remove(stale);
				names[id] = nextName;
				if (pendingFocus == nextName) { GUIUtility.keyboardControl = id; pendingFocus = null; }
				nextName = null;
			}
			return id;
		}
		public static void SetNextControlName(string name) { nextName = name; }
		public static string GetNameOfFocusedControl() { return names.TryGetValue(GUIUtility.keyboardControl, out var n) ? n : ""; }
		public static void FocusControl(string name) {
			pendingFocus = null;
			if (string.IsNullOrEmpty(name)) { GUIUtility.keyboardControl = 0; return; }
			int id = names.FirstOrDefault(p => p.Value == name).Key;
			if (id != 0) GUIUtility.keyboardControl = id; else pendingFocus = name;
		}

		// A press inside makes the control hot; the release returns whether it is still inside.
		static bool DoButton(int id, Rect r) {
			Event e = Current;
			switch (e.type) {
			case EventType.MouseDown:
				if (enabled && Hit(r)) { GUIUtility.hotControl = id; e.Use(); }
				break;
			case EventType.MouseDrag:
				if (GUIUtility.hotControl == id) e.Use();
				break;
			case EventType.MouseUp:
				if (GUIUtility.hotControl == id) { GUIUtility.hotControl = 0; e.Use(); return Hit(r); }
				break;
			}
			return false;
		}

		// --- Drawing only ---
		public static void Label(Rect position, string text) { Label(position, C(text), skin.label); }
		public static void Label(Rect position, GUIContent content) { Label(position, content, skin.label); }
		public static void Label(Rect position, string text, GUIStyle style) { Label(position, C(text), style); }
		public static void Label(Rect position, GUIContent content, GUIStyle style) { Record("Label", position, TextOf(content, style ?? skin.label)); }

		public static void Box(Rect position, string text) { Box(position, C(text), skin.box); }
		public static void Box(Rect position, string text, GUIStyle style) { Box(position, C(text), style); }
		public static void Box(Rect position, GUIContent content, GUIStyle style) { Record("Box", position, TextOf(content, style ?? skin.box)); }

		public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords) { DrawTextureWithTexCoords(position, image, texCoords, true); }
		/// <summary>
		/// The texture coordinates and alphaBlend are ignored in this stub, and only the image's
		/// name is recorded, where Unity draws that part of the texture.
		/// </summary>
		public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords, bool alphaBlend) {
			Record("Texture", position, image ? image.name : "");
		}

		// --- Buttons and toggles ---
		public static bool Button(Rect position, string text) { return Button(position, C(text), skin.button); }
		public static bool Button(Rect position, string text, GUIStyle style) { return Button(position, C(text), style); }
		public static bool Button(Rect position, GUIContent content, GUIStyle style) {
			bool clicked = DoButton(GUIUtility.GetControlID(FocusType.Passive), position);
			Record("Button", position, TextOf(content, style ?? skin.button));
			return clicked;
		}

		public static bool Toggle(Rect position, bool value, string text, GUIStyle style) { return Toggle(position, value, C(text), style); }
		public static bool Toggle(Rect position, bool value, GUIContent content, GUIStyle style) {
			if (DoButton(GUIUtility.GetControlID(FocusType.Passive), position)) { value = !value; changed = true; }
			Record("Toggle", position, (value ? "[x] " : "[ ] ") + TextOf(content, style ?? skin.toggle));
			return value;
		}

		// Cells left to right, then down; the release over a cell chooses it.
		public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount) { return Grid(position, selected, C(texts), xCount, skin.button, "SelectionGrid"); }
		public static int SelectionGrid(Rect position, int selected, GUIContent[] content, int xCount, GUIStyle style) { return Grid(position, selected, content, xCount, style, "SelectionGrid"); }
		static int Grid(Rect r, int selected, GUIContent[] items, int xCount, GUIStyle style, string kind) {
			int id = GUIUtility.GetControlID(FocusType.Passive);
			style = style ?? skin.button;
			int n = items == null ? 0 : items.Length;
			if (n == 0) return selected;
			xCount = Math.Max(1, xCount);
			int rows = (n + xCount - 1) / xCount;
			float sx = Math.Max(style.margin.left, style.margin.right), sy = Math.Max(style.margin.top, style.margin.bottom);
			float w = (r.width - sx * (xCount - 1)) / xCount, h = (r.height - sy * (rows - 1)) / rows;
			Func<int, Rect> cell = i => new Rect(r.x + (i % xCount) * (w + sx), r.y + (i / xCount) * (h + sy), w, h);
			int under = Enumerable.Range(0, n).FirstOrDefault(i => Hit(cell(i)), -1);
			Event e = Current;
			switch (e.type) {
			case EventType.MouseDown:
				if (enabled && under >= 0) { GUIUtility.hotControl = id; e.Use(); }
				break;
			case EventType.MouseDrag:
				if (GUIUtility.hotControl == id) e.Use();
				break;
			case EventType.MouseUp:
				if (GUIUtility.hotControl != id) break;
				GUIUtility.hotControl = 0;
				e.Use();
				changed = true;	// Unity flags a release even on the chosen cell
				if (under >= 0) selected = under;
				break;
			case EventType.Repaint:
				for (int i = 0; i < n; i++) Record(kind, cell(i), (i == selected ? "[x] " : "[ ] ") + TextOf(items[i], style));
				break;
			}
			return selected;
		}

		// --- Sliders: a press or drag sets the value from the mouse along the track ---
		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) {
			return HorizontalSlider(position, value, leftValue, rightValue, skin.horizontalSlider, skin.horizontalSliderThumb);
		}
		/// <summary>
		/// The slider style is ignored in this stub, while Unity draws the track with it; only the
		/// thumb's fixed width decides the thumb size here.
		/// </summary>
		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue, GUIStyle slider, GUIStyle thumb) {
			return Slider(position, value, leftValue, rightValue, thumb, true);
		}
		public static float VerticalSlider(Rect position, float value, float topValue, float bottomValue) {
			return VerticalSlider(position, value, topValue, bottomValue, skin.verticalSlider, skin.verticalSliderThumb);
		}
		/// <summary>
		/// The slider style is ignored in this stub, while Unity draws the track with it; only the
		/// thumb's fixed height decides the thumb size here.
		/// </summary>
		public static float VerticalSlider(Rect position, float value, float topValue, float bottomValue, GUIStyle slider, GUIStyle thumb) {
			return Slider(position, value, topValue, bottomValue, thumb, false);
		}
		static float Slider(Rect r, float value, float start, float end, GUIStyle thumb, bool horizontal) {
			int id = GUIUtility.GetControlID(FocusType.Passive);
			Event e = Current;
			bool follow = false;
			switch (e.type) {
			case EventType.MouseDown:
				if (enabled && Hit(r)) { GUIUtility.hotControl = id; e.Use(); follow = true; }
				break;
			case EventType.MouseDrag:
				if (GUIUtility.hotControl == id) { e.Use(); follow = true; }
				break;
			case EventType.MouseUp:
				if (GUIUtility.hotControl == id) { GUIUtility.hotControl = 0; e.Use(); }
				break;
			}
			if (follow) {
				Vector2 p = e.mousePosition;
				float size = thumb == null ? 10f : horizontal ? (thumb.fixedWidth > 0f ? thumb.fixedWidth : 10f) : (thumb.fixedHeight > 0f ? thumb.fixedHeight : 10f);
				float length = (horizontal ? r.width : r.height) - size;
				float f = length > 0f ? Mathf.Clamp01(((horizontal ? p.x - r.x : p.y - r.y) - size / 2f) / length) : 0f;
				float v = start + f * (end - start);
				if (v != value) { value = v; changed = true; }
			}
			Record(horizontal ? "HorizontalSlider" : "VerticalSlider", r, value.ToString("0.###", CultureInfo.InvariantCulture));
			return value;
		}

		// --- Text editing: a click focuses the field; typed characters and Backspace edit it ---
		public static string TextField(Rect position, string text) { return DoText(position, text); }
		/// <summary>
		/// The style is ignored in this stub, while Unity draws and measures the field with it.
		/// </summary>
		public static string TextField(Rect position, string text, GUIStyle style) { return DoText(position, text); }
		static string DoText(Rect r, string text) {
			int id = GUIUtility.GetControlID(FocusType.Keyboard);
			text = text ?? "";
			Event e = Current;
			switch (e.type) {
			case EventType.MouseDown:
				if (enabled && Hit(r)) { GUIUtility.keyboardControl = id; GUIUtility.hotControl = id; e.Use(); }
				break;
			case EventType.MouseDrag:
				if (GUIUtility.hotControl == id) e.Use();
				break;
			case EventType.MouseUp:
				if (GUIUtility.hotControl == id) { GUIUtility.hotControl = 0; e.Use(); }
				break;
			case EventType.KeyDown:
				if (!enabled || GUIUtility.keyboardControl != id) break;
				// The stub keeps no cursor or selection, so Backspace always removes the last
				// character and typed characters are always appended, unlike Unity's field.
				if (e.keyCode == KeyCode.Backspace) {
					if (text.Length > 0) { text = text.Substring(0, text.Length - 1); changed = true; }
					e.Use();
				} else if (e.character >= ' ') {
					// Return in a one-line field is left for the game's own code, as Unity does.
					text += e.character;
					changed = true;
					e.Use();
				}
				break;
			}
			Record("TextField", r, text);
			return text;
		}

		// --- Groups and windows ---
		public static void BeginGroup(Rect position) { BeginGroup(position, GUIContent.none, GUIStyle.none); }
		public static void BeginGroup(Rect position, GUIContent content, GUIStyle style) {
			if (style != null && style != GUIStyle.none) Box(position, content, style);
			Clip c = Top;
			Vector2 o = c.origin + position.position;
			float x0 = Math.Max(c.rect.xMin, o.x), y0 = Math.Max(c.rect.yMin, o.y);
			float x1 = Math.Min(c.rect.xMax, o.x + position.width), y1 = Math.Min(c.rect.yMax, o.y + position.height);
			clips.Add(new Clip { origin = o, rect = new Rect(x0, y0, Math.Max(0f, x1 - x0), Math.Max(0f, y1 - y0)) });
		}
		public static void EndGroup() {
			if (clips.Count > 1) clips.RemoveAt(clips.Count - 1);
			else Debug.LogError("GUI Error: You are popping more GUIClips than you pushed. Make sure they are balanced.");
		}

		// The window's function runs at once, inside a group at the window, with its own layout area.
		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text) { return Window(id, clientRect, func, C(text), skin.window); }
		public static Rect Window(int id, Rect clientRect, WindowFunction func, GUIContent content, GUIStyle style) {
			style = style ?? skin.window;
			Record("Window", clientRect, TextOf(content, style));
			int clipsBefore = clips.Count;
			BeginGroup(clientRect);
			GUILayoutUtility.BeginRoot(style.padding.Remove(new Rect(0f, 0f, clientRect.width, clientRect.height)));
			try {
				func?.Invoke(id);
			} finally {
				GUILayoutUtility.EndRoot();
				while (clips.Count > clipsBefore) clips.RemoveAt(clips.Count - 1);
			}
			return clientRect;
		}
	}

	public static class GUIUtility {
		public static int hotControl, keyboardControl;

		/// <summary>
		/// The focus type is ignored in this stub, while in Unity it decides whether the control
		/// can take keyboard focus.
		/// </summary>
		public static int GetControlID(FocusType focus) { return GUI.NextID(); }

		// Through the enclosing groups and GUI.matrix, to pixels from the top left of the screen.
		public static Vector2 GUIToScreenPoint(Vector2 guiPoint) { return GUI.LocalToScreen(guiPoint); }
	}

	// The old GUIText/GUITexture base: nothing of it is drawn here.
	public class GUIElement : Behaviour { }

	// Scene-view drawing: only the colour is kept.
	public static class Gizmos {
		public static Color color = Color.white;
		/// <summary>
		/// Draws nothing in this stub, where Unity draws a line in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 from, Vector3 to) { }
	}
}
