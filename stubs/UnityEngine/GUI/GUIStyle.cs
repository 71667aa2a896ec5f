// Stand-in for the Unity engine's IMGUI styles (the engine is not available here): GUIStyle with sizes from the text length, GUISkin, GUIContent.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace UnityEngine {
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
	public enum ImagePosition { ImageLeft, ImageAbove, ImageOnly, TextOnly }
	public enum TextClipping { Overflow, Clip }
	public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

	public class Font : Object {
		public int fontSize;
		public Font() { }
		public Font(string name) { this.name = name; }
	}

	public class RectOffset {
		public int left { get; set; }
		public int right { get; set; }
		public int top { get; set; }
		public int bottom { get; set; }
		public RectOffset() { }
		public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
		public int horizontal { get { return left + right; } }
		public int vertical { get { return top + bottom; } }
		public Rect Add(Rect r) { return new Rect(r.x - left, r.y - top, r.width + horizontal, r.height + vertical); }
		public Rect Remove(Rect r) { return new Rect(r.x + left, r.y + top, r.width - horizontal, r.height - vertical); }
		internal RectOffset Copy() { return new RectOffset(left, right, top, bottom); }
		public override string ToString() { return "RectOffset (l:" + left + " r:" + right + " t:" + top + " b:" + bottom + ")"; }
	}

	public class GUIStyleState {
		public Texture2D background;
		public Color textColor = Color.black;
		internal GUIStyleState Copy() { return new GUIStyleState { background = background, textColor = textColor }; }
	}

	public class GUIContent {
		public string text = "";
		public Texture image;
		public string tooltip = "";
		public static readonly GUIContent none = new GUIContent("");

		public GUIContent() { }
		public GUIContent(string text) { this.text = text ?? ""; }
		public GUIContent(string text, Texture image) : this(text) { this.image = image; }
		public GUIContent(string text, string tooltip) : this(text) { this.tooltip = tooltip ?? ""; }
		public GUIContent(string text, Texture image, string tooltip) : this(text, image) { this.tooltip = tooltip ?? ""; }
		public GUIContent(Texture image) { this.image = image; }
		public GUIContent(Texture image, string tooltip) : this(image) { this.tooltip = tooltip ?? ""; }
		public GUIContent(GUIContent src) { text = src.text; image = src.image; tooltip = src.tooltip; }
	}

	// Text is measured at an average 7 px a character and 18 px a line for the default 13 px font,
	// scaled by fontSize, plus the padding; fixedWidth/fixedHeight win where set.
	public class GUIStyle {
		public string name = "";
		public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState(), focused = new GUIStyleState();
		public GUIStyleState onNormal = new GUIStyleState(), onHover = new GUIStyleState(), onActive = new GUIStyleState(), onFocused = new GUIStyleState();
		public RectOffset border = new RectOffset(), margin = new RectOffset(), padding = new RectOffset(), overflow = new RectOffset();
		public Font font;
		public int fontSize;
		public FontStyle fontStyle;
		public TextAnchor alignment;
		public bool wordWrap, richText;
		public TextClipping clipping;
		public ImagePosition imagePosition;
		public Vector2 contentOffset;
		public float fixedWidth, fixedHeight;
		public bool stretchWidth = true, stretchHeight;

		static GUIStyle noneStyle;
		public static GUIStyle none { get { return noneStyle ?? (noneStyle = new GUIStyle { name = "none" }); } }

		public GUIStyle() { }
		public GUIStyle(GUIStyle other) {
			name = other.name; font = other.font; fontSize = other.fontSize; fontStyle = other.fontStyle; alignment = other.alignment;
			wordWrap = other.wordWrap; richText = other.richText; clipping = other.clipping; imagePosition = other.imagePosition;
			contentOffset = other.contentOffset; fixedWidth = other.fixedWidth; fixedHeight = other.fixedHeight;
			stretchWidth = other.stretchWidth; stretchHeight = other.stretchHeight;
			normal = other.normal.Copy(); hover = other.hover.Copy(); active = other.active.Copy(); focused = other.focused.Copy();
			onNormal = other.onNormal.Copy(); onHover = other.onHover.Copy(); onActive = other.onActive.Copy(); onFocused = other.onFocused.Copy();
			border = other.border.Copy(); margin = other.margin.Copy(); padding = other.padding.Copy(); overflow = other.overflow.Copy();
		}
		public static implicit operator GUIStyle(string str) { return GUI.skin.GetStyle(str); }

		float Size { get { return fontSize > 0 ? fontSize : font != null && font.fontSize > 0 ? font.fontSize : 13f; } }
		float CharWidth { get { return Size * 7f / 13f; } }
		public float lineHeight { get { return Mathf.Round(Size * 18f / 13f); } }

		static readonly Regex tags = new Regex("</?(b|i|size|color|material|quad)(=[^>]*)?>");
		internal string Visible(string text) { return text == null ? "" : richText ? tags.Replace(text, "") : text; }

		Vector2 ImageSize(GUIContent c) {
			if (c?.image == null || imagePosition == ImagePosition.TextOnly) return Vector2.zero;
			return new Vector2(c.image.width, c.image.height);
		}
		bool HasText(GUIContent c) { return c != null && imagePosition != ImagePosition.ImageOnly && !string.IsNullOrEmpty(c.text); }

		public Vector2 CalcSize(GUIContent content) {
			string[] lines = HasText(content) ? Visible(content.text).Split('\n') : new string[0];
			// Every character counts as the same width, so a 10-character line at the default size
			// 13 is ceil(10 × 7) = 70 px wide before padding is added. Unity measures the glyphs
			// of the actual font instead.
			var size = new Vector2(Mathf.Ceil(lines.Select(l => l.Length).DefaultIfEmpty(0).Max() * CharWidth), lines.Length * lineHeight);
			Vector2 img = ImageSize(content);
			if (imagePosition == ImagePosition.ImageAbove) size = new Vector2(Mathf.Max(size.x, img.x), size.y + img.y);
			else size = new Vector2(size.x + img.x, Mathf.Max(size.y, img.y));
			if (size.y == 0f && img.y == 0f) size.y = lineHeight;	// an empty label is one line high
			size += new Vector2(padding.horizontal, padding.vertical);
			if (fixedWidth > 0f) size.x = fixedWidth;
			if (fixedHeight > 0f) size.y = fixedHeight;
			return size;
		}

		// With wordWrap the text is broken at spaces to fit the width.
		public float CalcHeight(GUIContent content, float width) {
			if (fixedHeight > 0f) return fixedHeight;
			if (!wordWrap || !HasText(content)) return CalcSize(content).y;
			Vector2 img = ImageSize(content);
			float avail = width - padding.horizontal - (imagePosition == ImagePosition.ImageLeft ? img.x : 0f);
			// Wrapping counts characters, not pixels. At width 100 with no padding and no image at
			// size 13, each line holds (int)(100 / 7) = 14 characters, and a word longer than that
			// is split across lines. Unity breaks lines by measured glyph widths instead.
			int perLine = Math.Max(1, (int)(avail / CharWidth));
			int lines = 0;
			foreach (string para in Visible(content.text).Split('\n')) {
				int len = 0;
				lines++;
				foreach (string word in para.Split(' ')) {
					int w = word.Length;
					if (len > 0 && len + 1 + w > perLine) { lines++; len = 0; }
					else if (len > 0) len++;
					while (w > perLine) { lines++; w -= perLine; }
					len += w;
				}
			}
			float h = lines * lineHeight;
			h = imagePosition == ImagePosition.ImageAbove ? h + img.y : Mathf.Max(h, img.y);
			return h + padding.vertical;
		}
		public void CalcMinMaxWidth(GUIContent content, out float minWidth, out float maxWidth) {
			maxWidth = CalcSize(content).x;
			minWidth = wordWrap && fixedWidth <= 0f ? Mathf.Min(maxWidth, 32f + padding.horizontal) : maxWidth;
		}

		public override string ToString() { return "GUIStyle '" + name + "'"; }
	}

	// The standard styles carry Unity-like paddings and margins; GetStyle and FindStyle give a blank
	// style of the asked name where the skin has none (the same one on each later call).
	public class GUISkin : Object {
		public Font font;
		public GUIStyle box, button, toggle, label, textField, textArea, window;
		public GUIStyle horizontalSlider, horizontalSliderThumb, verticalSlider, verticalSliderThumb;
		public GUIStyle horizontalScrollbar, horizontalScrollbarThumb, verticalScrollbar, verticalScrollbarThumb, scrollView;
		public GUIStyle[] customStyles = new GUIStyle[0];
		readonly Dictionary<string, GUIStyle> blanks = new Dictionary<string, GUIStyle>(StringComparer.OrdinalIgnoreCase);

		static GUIStyle Make(string name, RectOffset padding, RectOffset margin, TextAnchor align = TextAnchor.UpperLeft, bool wrap = false) {
			return new GUIStyle { name = name, padding = padding, margin = margin, alignment = align, wordWrap = wrap, richText = true };
		}
		public GUISkin() {
			box = Make("box", new RectOffset(4, 4, 4, 4), new RectOffset(4, 4, 4, 4), TextAnchor.UpperCenter, true);
			button = Make("button", new RectOffset(6, 6, 3, 3), new RectOffset(4, 4, 4, 4), TextAnchor.MiddleCenter);
			toggle = Make("toggle", new RectOffset(15, 0, 3, 0), new RectOffset(4, 4, 4, 4));
			label = Make("label", new RectOffset(2, 2, 1, 1), new RectOffset(4, 4, 2, 2), TextAnchor.UpperLeft, true);
			textField = Make("textfield", new RectOffset(3, 3, 1, 1), new RectOffset(4, 4, 2, 2));
			textField.clipping = TextClipping.Clip;
			textArea = Make("textarea", new RectOffset(3, 3, 1, 1), new RectOffset(4, 4, 2, 2), TextAnchor.UpperLeft, true);
			window = Make("window", new RectOffset(8, 8, 20, 8), new RectOffset(0, 0, 0, 0), TextAnchor.UpperCenter);
			horizontalSlider = Make("horizontalslider", new RectOffset(), new RectOffset(4, 4, 4, 4));
			horizontalSlider.fixedHeight = 12f;
			horizontalSliderThumb = Make("horizontalsliderthumb", new RectOffset(7, 7, 0, 0), new RectOffset());
			horizontalSliderThumb.fixedWidth = 10f; horizontalSliderThumb.fixedHeight = 12f;
			verticalSlider = Make("verticalslider", new RectOffset(), new RectOffset(4, 4, 4, 4));
			verticalSlider.fixedWidth = 12f; verticalSlider.stretchWidth = false; verticalSlider.stretchHeight = true;
			verticalSliderThumb = Make("verticalsliderthumb", new RectOffset(0, 0, 7, 7), new RectOffset());
			verticalSliderThumb.fixedWidth = 12f; verticalSliderThumb.fixedHeight = 10f;
			horizontalScrollbar = Make("horizontalscrollbar", new RectOffset(), new RectOffset(4, 4, 1, 4));
			horizontalScrollbar.fixedHeight = 15f;
			horizontalScrollbarThumb = Make("horizontalscrollbarthumb", new RectOffset(6, 6, 0, 0), new RectOffset());
			verticalScrollbar = Make("verticalscrollbar", new RectOffset(), new RectOffset(1, 4, 4, 4));
			verticalScrollbar.fixedWidth = 15f; verticalScrollbar.stretchWidth = false; verticalScrollbar.stretchHeight = true;
			verticalScrollbarThumb = Make("verticalscrollbarthumb", new RectOffset(0, 0, 6, 6), new RectOffset());
			scrollView = Make("scrollview", new RectOffset(), new RectOffset());
		}

		IEnumerable<GUIStyle> Styles() {
			return new[] { box, button, toggle, label, textField, textArea, window, horizontalSlider, horizontalSliderThumb, verticalSlider, verticalSliderThumb,
				horizontalScrollbar, horizontalScrollbarThumb, verticalScrollbar, verticalScrollbarThumb, scrollView }.Concat(customStyles ?? new GUIStyle[0]);
		}
		/// <summary>
		/// Unity's FindStyle returns null for a name the skin lacks. Here a miss never yields null,
		/// so code that checks for null to detect a missing style never sees one.
		/// </summary>
		public GUIStyle FindStyle(string styleName) {
			GUIStyle s = Styles().FirstOrDefault(st => st != null && string.Equals(st.name, styleName, StringComparison.OrdinalIgnoreCase));
			if (s != null) return s;
			styleName = styleName ?? "";
			if (!blanks.TryGetValue(styleName, out s)) blanks[styleName] = s = new GUIStyle { name = styleName };
			return s;
		}
		public GUIStyle GetStyle(string styleName) { return FindStyle(styleName); }
	}
}
