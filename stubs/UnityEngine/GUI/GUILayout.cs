// Stand-in for the Unity engine's GUILayout (the engine is not available here): a simple vertical and horizontal layout computed in the Layout pass.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	/// <summary>
	/// Imitates GUILayout with vertical and horizontal groups, labels, spaces and the ExpandWidth
	/// option. The Layout pass records the entries each script asks for, and those entries are then
	/// sized and placed. The later passes of the frame read the placed rectangles back in the same
	/// call order.
	/// </summary>
	public sealed class GUILayoutOption {
		internal enum Kind { ExpandWidth }
		internal readonly Kind kind;
		internal readonly float value;
		internal GUILayoutOption(Kind kind, float value) { this.kind = kind; this.value = value; }
	}

	public static class GUILayout {
		public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption(GUILayoutOption.Kind.ExpandWidth, expand ? 1f : 0f); }

		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { Label(new GUIContent(text), style, options); }
		public static void Label(GUIContent content, GUIStyle style, params GUILayoutOption[] options) {
			GUI.Label(GUILayoutUtility.GetRect(content, style, options), content, style);
		}

		public static void Space(float pixels) { GUILayoutUtility.Space(pixels, false); }
		public static void FlexibleSpace() { GUILayoutUtility.Space(0f, true); }

		public static void BeginVertical(params GUILayoutOption[] options) { GUILayoutUtility.BeginGroup(true, options); }
		public static void EndVertical() { GUILayoutUtility.EndGroup(); }
		public static void BeginHorizontal(params GUILayoutOption[] options) { GUILayoutUtility.BeginGroup(false, options); }
		public static void EndHorizontal() { GUILayoutUtility.EndGroup(); }
	}

	// The Layout pass records a tree of entries per script (one root per window); after
	// it the tree is measured and placed, and the later passes of the frame read the same entries
	// back in the same order. Margins add up; FlexibleSpace takes the spare room first.
	public static class GUILayoutUtility {
		internal class Entry {
			public float minW, prefW, maxW = float.MaxValue, minH, prefH, maxH = float.MaxValue;
			public bool fixW, fixH, expandHSet;
			public float stretchW, stretchH;
			public RectOffset margin = new RectOffset();
			public GUIStyle style;
			public GUIContent content;
			public Rect rect;
		}
		internal class Group : Entry {
			public bool vertical, isRoot;
			public int cursor;
			public RectOffset padding = new RectOffset();
			public readonly List<Entry> children = new List<Entry>();
		}
		class Cache { public readonly List<Group> roots = new List<Group>(); public int next; }

		static readonly Dictionary<MonoBehaviour, Cache> caches = new Dictionary<MonoBehaviour, Cache>();
		static readonly List<Group> stack = new List<Group>();
		static Cache cache = new Cache();
		static bool layout;
		static readonly Rect dummy = new Rect(0f, 0f, 1f, 1f);

		internal static void Begin(MonoBehaviour mb, bool isLayout) {
			layout = isLayout;
			stack.Clear();
			if (layout) {
				foreach (var gone in caches.Keys.Where(k => !k).ToList()) caches.Remove(gone);
				cache = new Cache();
				if (mb != null) caches[mb] = cache;
			} else if (mb == null || !caches.TryGetValue(mb, out cache)) cache = new Cache();
			cache.next = 0;
			BeginRoot(new Rect(0f, 0f, Screen.width, Screen.height));
		}
		internal static void End() {
			stack.Clear();
			if (layout) foreach (var root in cache.roots) Compute(root);
			layout = false;
		}

		internal static void BeginRoot(Rect area) {
			Group g = layout || cache.next >= cache.roots.Count ? new Group { vertical = true, isRoot = true, rect = area } : cache.roots[cache.next];
			if (layout) cache.roots.Add(g);
			cache.next++;
			g.cursor = 0;
			stack.Add(g);
		}
		internal static void EndRoot() {
			while (stack.Count > 1) {
				Group g = stack[stack.Count - 1];
				stack.RemoveAt(stack.Count - 1);
				if (g.isRoot) return;
			}
		}
		static Group Current {
			get {
				if (stack.Count == 0) BeginRoot(new Rect(0f, 0f, Screen.width, Screen.height));
				return stack[stack.Count - 1];
			}
		}

		// The Layout pass adds the entry; the later passes take the one recorded at this place.
		static T Next<T>(Func<T> make) where T : Entry {
			Group g = Current;
			if (layout) { T e = make(); g.children.Add(e); return e; }
			Entry found = g.cursor < g.children.Count ? g.children[g.cursor] : null;
			g.cursor++;
			if (found != null && found.GetType() == typeof(T)) return (T)found;
			// Unity instead throws an argument error when a later pass asks for more layout
			// controls than the Layout pass recorded.
			T stray = make();	// a call the Layout pass did not make: it gets no room
			stray.rect = new Rect(g.rect.x, g.rect.y, 0f, 0f);
			return stray;
		}

		public static Rect GetRect(GUIContent content, GUIStyle style, params GUILayoutOption[] options) {
			style = style ?? GUIStyle.none;
			content = content ?? GUIContent.none;
			Entry e = Next(() => {
				var n = new Entry { style = style, content = content, margin = style.margin, fixW = style.fixedWidth > 0f, fixH = style.fixedHeight > 0f };
				n.stretchW = style.stretchWidth && !n.fixW ? 1f : 0f;
				n.stretchH = style.stretchHeight && !n.fixH ? 1f : 0f;
				style.CalcMinMaxWidth(content, out n.minW, out n.prefW);
				if (n.fixH) n.prefH = n.minH = style.fixedHeight;
				Apply(n, options);
				return n;
			});
			return layout ? dummy : e.rect;
		}

		internal static void Space(float pixels, bool flexible) {
			Group g = Current;
			Next(() => {
				var e = new Entry { fixW = true, fixH = true };
				if (flexible) { if (g.vertical) e.stretchH = 10000f; else e.stretchW = 10000f; }
				else if (g.vertical) e.prefH = e.minH = pixels;
				else e.prefW = e.minW = e.maxW = pixels;
				return e;
			});
		}

		internal static void BeginGroup(bool vertical, GUILayoutOption[] options) {
			Group g = Next(() => {
				var n = new Group { vertical = vertical, stretchW = 1f };
				Apply(n, options);
				return n;
			});
			g.cursor = 0;
			stack.Add(g);
		}
		internal static void EndGroup() {
			if (stack.Count > 0 && !stack[stack.Count - 1].isRoot) stack.RemoveAt(stack.Count - 1);
			else Debug.LogError("GUILayout: EndVertical/EndHorizontal without a matching Begin");
		}

		static void Apply(Entry e, GUILayoutOption[] options) {
			if (options == null) return;
			foreach (var o in options) {
				switch (o.kind) {
				case GUILayoutOption.Kind.ExpandWidth: e.stretchW = o.value; break;
				}
			}
		}

		// --- Measuring and placing: widths first, then heights (wrapped text needs its width) ---
		static void Compute(Group root) {
			Rect area = root.rect;
			CalcWidth(root);
			SetX(root, area.x, area.width);
			CalcHeight(root);
			SetY(root, area.y, area.height);
		}

		static void CalcWidth(Entry e) {
			if (!(e is Group g)) return;
			foreach (var c in g.children) CalcWidth(c);
			if (g.fixW) return;
			float min = 0f, pref = 0f;
			foreach (var c in g.children) {
				float m = c.margin.horizontal;
				if (g.vertical) { min = Math.Max(min, c.minW + m); pref = Math.Max(pref, c.prefW + m); }
				else { min += c.minW + m; pref += c.prefW + m; }
			}
			g.minW = Math.Min(min + g.padding.horizontal, g.maxW);
			g.prefW = Math.Max(g.minW, Math.Min(pref + g.padding.horizontal, g.maxW));
		}

		static void SetX(Entry e, float x, float width) {
			e.rect.x = x;
			e.rect.width = width;
			if (!(e is Group g)) return;
			float ix = x + g.padding.left, iw = width - g.padding.horizontal;
			if (g.vertical) {
				foreach (var c in g.children) {
					float avail = iw - c.margin.horizontal;
					float w = c.stretchW > 0f ? avail : Math.Min(c.prefW, avail);
					SetX(c, ix + c.margin.left, Math.Min(Math.Max(w, c.minW), c.maxW));
				}
				return;
			}
			float total = 0f, weights = 0f, shrinkable = 0f;
			foreach (var c in g.children) { total += c.prefW + c.margin.horizontal; weights += c.stretchW; shrinkable += c.prefW - c.minW; }
			float extra = iw - total, cx = ix;
			foreach (var c in g.children) {
				float w = c.prefW;
				if (extra > 0f && weights > 0f) w = Math.Min(w + extra * c.stretchW / weights, Math.Max(c.maxW, w));
				else if (extra < 0f && shrinkable > 0f) w -= (c.prefW - c.minW) * Math.Min(1f, -extra / shrinkable);
				SetX(c, cx + c.margin.left, w);
				cx += w + c.margin.horizontal;
			}
		}

		static void CalcHeight(Entry e) {
			if (!(e is Group g)) {
				if (!e.fixH && e.style != null) e.prefH = Math.Min(Math.Max(e.style.CalcHeight(e.content, e.rect.width), e.minH), e.maxH);
				return;
			}
			foreach (var c in g.children) CalcHeight(c);
			if (!g.expandHSet) g.stretchH = g.children.Any(c => c.stretchH > 0f) ? 1f : 0f;
			if (g.fixH) return;
			float h = 0f;
			foreach (var c in g.children) h = g.vertical ? h + c.prefH + c.margin.vertical : Math.Max(h, c.prefH + c.margin.vertical);
			g.prefH = Math.Min(Math.Max(h + g.padding.vertical, g.minH), g.maxH);
		}

		static void SetY(Entry e, float y, float height) {
			e.rect.y = y;
			e.rect.height = height;
			if (!(e is Group g)) return;
			float iy = y + g.padding.top, ih = height - g.padding.vertical;
			if (!g.vertical) {
				foreach (var c in g.children) SetY(c, iy + c.margin.top, c.stretchH > 0f ? Math.Max(ih - c.margin.vertical, c.prefH) : c.prefH);
				return;
			}
			float total = 0f, weights = 0f;
			foreach (var c in g.children) { total += c.prefH + c.margin.vertical; weights += c.stretchH; }
			float extra = ih - total, cy = iy;
			foreach (var c in g.children) {
				float h = c.prefH + (extra > 0f && weights > 0f ? extra * c.stretchH / weights : 0f);
				SetY(c, cy + c.margin.top, h);
				cy += h + c.margin.vertical;
			}
		}
	}
}
