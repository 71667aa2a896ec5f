// Stand-in for Vectrosity (not available here): vector lines that keep their points, colour and settings and draw nothing.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity {
	public enum LineType { Continuous, Discrete, Points }
	public enum Visibility { Dynamic, Static, Always, None }
	public enum Brightness { Fog, None }

	// A line of 2D (screen) or 3D (world) points.
	public class VectorLine {
		public string name;
		public Color color = Color.white;
		public LineType lineType;
		public float lineWidth;
		public Texture texture;
		public bool is2D;
		public bool destroyed;
		public int drawCount;				// how many times Draw or Draw3D was called
		public float lifetime = -1f;		// SetLine3D's time; negative means until destroyed
		public GameObject owner;			// set by VectorManager.ObjectSetup
		public Visibility visibility = Visibility.Dynamic;
		public Brightness brightness = Brightness.None;

		List<Vector2> pts2;
		List<Vector3> pts3;

		public VectorLine(string name, List<Vector2> points, float width) : this(name, points, null, width, LineType.Discrete) { }
		public VectorLine(string name, List<Vector3> points, float width) : this(name, points, null, width, LineType.Discrete) { }
		public VectorLine(string name, List<Vector2> points, Texture texture, float width, LineType lineType) {
			Setup(name, texture, width, lineType);
			is2D = true;
			pts2 = points ?? new List<Vector2>();
			// An empty list made with a capacity is filled with zero points up to that capacity.
			if (pts2.Count == 0) while (pts2.Count < pts2.Capacity) pts2.Add(Vector2.zero);
		}
		public VectorLine(string name, List<Vector3> points, Texture texture, float width, LineType lineType) {
			Setup(name, texture, width, lineType);
			pts3 = points ?? new List<Vector3>();
			if (pts3.Count == 0) while (pts3.Count < pts3.Capacity) pts3.Add(Vector3.zero);
		}

		void Setup(string name, Texture texture, float width, LineType lineType) {
			this.name = name;
			this.texture = texture;
			this.lineWidth = width;
			this.lineType = lineType;
		}

		public List<Vector2> points2 {
			get {
				if (!is2D) Debug.LogError("VectorLine " + name + " uses Vector3 points, not Vector2");
				return pts2;
			}
			set { pts2 = value ?? new List<Vector2>(); is2D = true; pts3 = null; }
		}
		public List<Vector3> points3 {
			get {
				if (is2D) Debug.LogError("VectorLine " + name + " uses Vector2 points, not Vector3");
				return pts3;
			}
			set { pts3 = value ?? new List<Vector3>(); is2D = false; pts2 = null; }
		}
		public int pointCount { get { return is2D ? pts2.Count : pts3.Count; } }

		// Drawing is only counted.
		public void Draw() { drawCount++; }
		public void Draw3D() { drawCount++; }

		public void SetColor(Color c) { color = c; }

		// The four sides of the rectangle: 8 points for a discrete line, 5 for a continuous one.
		public void MakeRect(Rect rect) {
			var corners = new[] {
				new Vector2(rect.xMin, rect.yMin), new Vector2(rect.xMax, rect.yMin),
				new Vector2(rect.xMax, rect.yMax), new Vector2(rect.xMin, rect.yMax)
			};
			var p = new List<Vector2>();
			if (lineType == LineType.Continuous) {
				p.AddRange(corners);
				p.Add(corners[0]);
			} else {
				for (int i = 0; i < 4; i++) { p.Add(corners[i]); p.Add(corners[(i + 1) % 4]); }
			}
			if (pointCount < p.Count) {
				Debug.LogError("VectorLine.MakeRect: the line needs at least " + p.Count + " points");
				return;
			}
			for (int i = 0; i < p.Count; i++) {
				if (is2D) pts2[i] = p[i];
				else pts3[i] = p[i];
			}
		}

		// A circle around origin in the plane facing upVector, using every point of the line: a
		// continuous line closes on its first point, a discrete one has two points a segment.
		public void MakeCircle(Vector3 origin, Vector3 upVector, float radius) {
			int count = pointCount;
			int segments = lineType == LineType.Continuous ? count - 1 : lineType == LineType.Discrete ? count / 2 : count;
			if (segments < 1) {
				Debug.LogError("VectorLine.MakeCircle: the line has too few points");
				return;
			}
			Vector3 up = upVector.sqrMagnitude > 0f ? upVector.normalized : Vector3.up;
			Vector3 u = Vector3.Cross(up, Mathf.Abs(up.y) < 0.99f ? Vector3.up : Vector3.right).normalized;
			Vector3 v = Vector3.Cross(up, u);
			Func<int, Vector3> at = i => {
				float a = 2f * Mathf.PI * i / segments;
				return origin + (u * Mathf.Cos(a) + v * Mathf.Sin(a)) * radius;
			};
			for (int i = 0; i < segments; i++) {
				if (lineType == LineType.Discrete) {
					Set(2 * i, at(i));
					Set(2 * i + 1, at(i + 1));
				} else {
					Set(i, at(i));
				}
			}
			if (lineType == LineType.Continuous) Set(segments, at(segments));
		}

		void Set(int i, Vector3 p) {
			if (is2D) pts2[i] = new Vector2(p.x, p.y);
			else pts3[i] = p;
		}

		// A discrete 3D line through the given points, shown for time seconds.
		public static VectorLine SetLine3D(Color color, float time, params Vector3[] points) {
			var line = new VectorLine("Line3D", new List<Vector3>(points ?? new Vector3[0]), 1f);
			line.color = color;
			line.lifetime = time;
			line.Draw3D();
			return line;
		}

		public static void Destroy(ref VectorLine line) {
			if (line != null) line.destroyed = true;
			line = null;
		}

		public static string Version() { return "Vectrosity stand-in (records lines, draws nothing)"; }
	}

	public static class VectorManager {
		// Ties a 3D line to an object; only recorded.
		public static void ObjectSetup(GameObject go, VectorLine line, Visibility visibility, Brightness brightness) {
			if (line == null) return;
			line.owner = go;
			line.visibility = visibility;
			line.brightness = brightness;
		}
	}
}
