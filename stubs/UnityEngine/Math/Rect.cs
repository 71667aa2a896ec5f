// Stand-in for the Unity engine's Rect (the engine is not available here): the members the game calls.
using System;
using System.Globalization;

namespace UnityEngine {
	public struct Rect : IEquatable<Rect> {
		float m_XMin, m_YMin, m_Width, m_Height;

		public Rect(float x, float y, float width, float height) { m_XMin = x; m_YMin = y; m_Width = width; m_Height = height; }
		public Rect(Vector2 position, Vector2 size) { m_XMin = position.x; m_YMin = position.y; m_Width = size.x; m_Height = size.y; }

		public void Set(float x, float y, float width, float height) { m_XMin = x; m_YMin = y; m_Width = width; m_Height = height; }

		public float x { get => m_XMin; set => m_XMin = value; }
		public float y { get => m_YMin; set => m_YMin = value; }
		public float width { get => m_Width; set => m_Width = value; }
		public float height { get => m_Height; set => m_Height = value; }

		public Vector2 position {
			get => new Vector2(m_XMin, m_YMin);
			set { m_XMin = value.x; m_YMin = value.y; }
		}
		public Vector2 size {
			get => new Vector2(m_Width, m_Height);
			set { m_Width = value.x; m_Height = value.y; }
		}
		public Vector2 center => new Vector2(m_XMin + m_Width / 2f, m_YMin + m_Height / 2f);
		// Setting min moves the lower corner and keeps the upper one fixed.
		public Vector2 min {
			get => new Vector2(xMin, yMin);
			set { xMin = value.x; yMin = value.y; }
		}
		/// <summary>
		/// max is read-only here, while Unity's Rect.max also has a setter that moves xMax and
		/// yMax.
		/// </summary>
		public Vector2 max => new Vector2(xMax, yMax);

		public float xMin {
			get => m_XMin;
			set { float oldxmax = xMax; m_XMin = value; m_Width = oldxmax - m_XMin; }
		}
		public float yMin {
			get => m_YMin;
			set { float oldymax = yMax; m_YMin = value; m_Height = oldymax - m_YMin; }
		}
		public float xMax {
			get => m_XMin + m_Width;
			set => m_Width = value - m_XMin;
		}
		public float yMax {
			get => m_YMin + m_Height;
			set => m_Height = value - m_YMin;
		}

		// Min edges inclusive, max edges exclusive.
		public bool Contains(Vector2 point) {
			return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
		}

		public bool Equals(Rect other) =>
			m_XMin.Equals(other.m_XMin) && m_YMin.Equals(other.m_YMin) && m_Width.Equals(other.m_Width) && m_Height.Equals(other.m_Height);
		public override bool Equals(object other) => other is Rect r && Equals(r);
		public override int GetHashCode() => x.GetHashCode() ^ (width.GetHashCode() << 2) ^ (y.GetHashCode() >> 2) ^ (height.GetHashCode() >> 1);

		public override string ToString() => ToString("F2");
		public string ToString(string format) {
			if (string.IsNullOrEmpty(format)) format = "F2";
			var c = CultureInfo.InvariantCulture;
			return "(x:" + m_XMin.ToString(format, c) + ", y:" + m_YMin.ToString(format, c) + ", width:" + m_Width.ToString(format, c) + ", height:" + m_Height.ToString(format, c) + ")";
		}
	}
}
