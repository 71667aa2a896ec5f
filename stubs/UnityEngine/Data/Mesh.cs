// Stand-in for the Unity engine's Mesh (the engine is not available here): vertex channels, sub-meshes, bounds, normals and Unity's unit primitives.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public sealed class Mesh : Object {
		Vector3[] verts = new Vector3[0];
		Vector3[] norms = new Vector3[0];
		Vector4[] tans = new Vector4[0];
		Vector2[] uvs = new Vector2[0];
		List<int[]> subMeshes = new List<int[]> { new int[0] };
		Bounds box;

		public Mesh() { }

		public int vertexCount { get { return verts.Length; } }
		// More adds empty sub-meshes, fewer drops the last ones.
		public int subMeshCount {
			get { return subMeshes.Count; }
			set {
				while (subMeshes.Count < value) subMeshes.Add(new int[0]);
				if (subMeshes.Count > value) subMeshes.RemoveRange(value, subMeshes.Count - value);
			}
		}
		public Bounds bounds { get { return box; } set { box = value; } }

		// Getters return copies, as Unity's do.
		public Vector3[] vertices {
			get { return (Vector3[])verts.Clone(); }
			set {
				value = value ?? new Vector3[0];
				if (MaxIndex() >= value.Length) {
					Debug.LogError("Mesh.vertices is too small. The supplied vertex array has less vertices than are referenced by the triangles array.");
					return;
				}
				// Other channels follow the new vertex count.
				if (value.Length != verts.Length) {
					if (norms.Length > 0) Array.Resize(ref norms, value.Length);
					if (tans.Length > 0) Array.Resize(ref tans, value.Length);
					if (uvs.Length > 0) Array.Resize(ref uvs, value.Length);
				}
				verts = (Vector3[])value.Clone();
			}
		}
		public Vector3[] normals { get { return (Vector3[])norms.Clone(); } set { SetChannel(ref norms, value, "normals"); } }
		public Vector4[] tangents { get { return (Vector4[])tans.Clone(); } set { SetChannel(ref tans, value, "tangents"); } }
		public Vector2[] uv { get { return (Vector2[])uvs.Clone(); } set { SetChannel(ref uvs, value, "uv"); } }

		// An empty array or null removes a channel; any other size must match the vertex count.
		void SetChannel<T>(ref T[] channel, T[] value, string what) {
			if (value == null || value.Length == 0) { channel = new T[0]; return; }
			if (value.Length != verts.Length) {
				Debug.LogError("Mesh." + what + " is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
				return;
			}
			channel = (T[])value.Clone();
		}

		// All sub-meshes' triangles, in order.
		public int[] triangles {
			get {
				var all = new List<int>();
				foreach (var s in subMeshes) all.AddRange(s);
				return all.ToArray();
			}
			set {
				if (!CheckTriangles(value)) return;
				subMeshes = new List<int[]> { value == null ? new int[0] : (int[])value.Clone() };
				RecalculateBounds();
			}
		}
		public int[] GetTriangles(int submesh) {
			if (submesh < 0 || submesh >= subMeshes.Count) {
				Debug.LogError("Failed getting triangles. Submesh index is out of bounds.");
				return new int[0];
			}
			return (int[])subMeshes[submesh].Clone();
		}
		public void SetTriangles(int[] tris, int submesh) {
			if (submesh < 0 || submesh >= subMeshes.Count) {
				Debug.LogError("Failed setting triangles. Submesh index is out of bounds.");
				return;
			}
			if (!CheckTriangles(tris)) return;
			subMeshes[submesh] = tris == null ? new int[0] : (int[])tris.Clone();
			RecalculateBounds();
		}

		bool CheckTriangles(int[] tris) {
			if (tris == null) return true;
			if (tris.Length % 3 != 0) {
				Debug.LogError("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3.");
				return false;
			}
			foreach (int i in tris)
				if (i < 0 || i >= verts.Length) {
					Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices.");
					return false;
				}
			return true;
		}
		int MaxIndex() {
			int max = -1;
			foreach (var s in subMeshes) foreach (int i in s) if (i > max) max = i;
			return max;
		}

		public void Clear() {
			verts = new Vector3[0]; norms = new Vector3[0]; tans = new Vector4[0]; uvs = new Vector2[0];
			subMeshes = new List<int[]> { new int[0] };
			box = new Bounds();
		}

		public void RecalculateBounds() {
			if (verts.Length == 0) { box = new Bounds(); return; }
			Vector3 min = verts[0], max = verts[0];
			foreach (var v in verts) {
				min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
				max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
			}
			box = new Bounds((min + max) * 0.5f, max - min);
		}

		// Each vertex gets the normalized sum of the area-weighted normals of the triangles using it
		// (vertices are not merged by position, as in Unity). Clockwise triangles face the viewer.
		public void RecalculateNormals() {
			var sum = new Vector3[verts.Length];
			foreach (var s in subMeshes)
				for (int t = 0; t + 2 < s.Length; t += 3) {
					Vector3 a = verts[s[t]], b = verts[s[t + 1]], c = verts[s[t + 2]];
					Vector3 n = Vector3.Cross(b - a, c - a);
					sum[s[t]] += n; sum[s[t + 1]] += n; sum[s[t + 2]] += n;
				}
			for (int i = 0; i < sum.Length; i++) sum[i] = sum[i].normalized;
			norms = sum;
		}

		// Unity's built-in primitive meshes, each a new mesh.
		internal static Mesh Primitive(PrimitiveType type) {
			var b = new Builder();
			switch (type) {
			case PrimitiveType.Cube: b.Cube(); break;
			case PrimitiveType.Sphere: b.Capsule(0.5f, 0f, 24, 16); break;
			case PrimitiveType.Capsule: b.Capsule(0.5f, 0.5f, 24, 16); break;
			case PrimitiveType.Cylinder: b.Cylinder(0.5f, 2f, 20); break;
			case PrimitiveType.Plane: b.Grid(10f, 10); break;
			case PrimitiveType.Quad: b.Quad(); break;
			}
			Mesh m = b.Build();
			m.name = type.ToString();
			return m;
		}

		// Collects vertices (position, normal, uv) and triangles wound clockwise seen from their front, as Unity expects.
		class Builder {
			readonly List<Vector3> pos = new List<Vector3>(), nor = new List<Vector3>();
			readonly List<Vector2> tex = new List<Vector2>();
			readonly List<int> tri = new List<int>();

			int Add(Vector3 p, Vector3 n, Vector2 t) { pos.Add(p); nor.Add(n); tex.Add(t); return pos.Count - 1; }

			// A quad whose corners a-b-c-d run counter-clockwise seen from its front, as two clockwise triangles.
			void Face(int a, int b, int c, int d) { tri.AddRange(new[] { a, c, b, a, d, c }); }

			public void Quad() {
				int a = Add(new Vector3(-0.5f, -0.5f, 0f), new Vector3(0f, 0f, -1f), new Vector2(0f, 0f));
				int b = Add(new Vector3(0.5f, -0.5f, 0f), new Vector3(0f, 0f, -1f), new Vector2(1f, 0f));
				int c = Add(new Vector3(0.5f, 0.5f, 0f), new Vector3(0f, 0f, -1f), new Vector2(1f, 1f));
				int d = Add(new Vector3(-0.5f, 0.5f, 0f), new Vector3(0f, 0f, -1f), new Vector2(0f, 1f));
				// Seen from -z (the front) a-b-c-d runs counter-clockwise.
				Face(a, b, c, d);
			}

			public void Cube() {
				Vector3[] normals = { Vector3.forward, new Vector3(0f, 0f, -1f), Vector3.up, Vector3.down, Vector3.right, Vector3.left };
				foreach (var n in normals) {
					// Two axes spanning the face, with u × v pointing along -n so corners run counter-clockwise from outside.
					Vector3 u = Mathf.Abs(n.y) > 0.5f ? Vector3.right : Vector3.Cross(Vector3.up, n);
					Vector3 v = Vector3.Cross(u, n);
					Vector3 c = n * 0.5f;
					int a = Add(c - u * 0.5f - v * 0.5f, n, new Vector2(0f, 0f));
					int b = Add(c + u * 0.5f - v * 0.5f, n, new Vector2(1f, 0f));
					int d = Add(c + u * 0.5f + v * 0.5f, n, new Vector2(1f, 1f));
					int e = Add(c - u * 0.5f + v * 0.5f, n, new Vector2(0f, 1f));
					Face(a, b, d, e);
				}
			}

			// A sphere of the radius when half is 0, else a capsule whose hemispheres' centres lie at
			// ±half on the y axis. Rows run from the top pole down.
			public void Capsule(float radius, float half, int sides, int rows) {
				var rowStart = new List<int>();
				float height = 2f * (radius + half);
				for (int i = 0; i <= rows; i++) {
					float theta = Mathf.PI * i / rows;
					// The equator row is doubled for a capsule: once for each hemisphere.
					var offsets = new List<float>();
					if (half > 0f && i == rows / 2) { offsets.Add(half); offsets.Add(-half); }
					else offsets.Add(i < rows / 2 ? half : -half);
					foreach (float off in offsets) {
						rowStart.Add(pos.Count);
						for (int j = 0; j <= sides; j++) {
							float phi = 2f * Mathf.PI * j / sides;
							var n = new Vector3(Mathf.Sin(theta) * Mathf.Cos(phi), Mathf.Cos(theta), Mathf.Sin(theta) * Mathf.Sin(phi));
							Vector3 p = n * radius + new Vector3(0f, off, 0f);
							Add(p, n, new Vector2(1f - (float)j / sides, 0.5f + p.y / height));
						}
					}
				}
				for (int r = 0; r + 1 < rowStart.Count; r++)
					for (int j = 0; j < sides; j++) {
						int a = rowStart[r] + j, b = rowStart[r] + j + 1;
						int c = rowStart[r + 1] + j + 1, d = rowStart[r + 1] + j;
						// Rows run downwards and phi grows from +x towards +z, so a-d-c-b is counter-clockwise seen from outside.
						Face(a, d, c, b);
					}
			}

			public void Cylinder(float radius, float height, int sides) {
				float h = height * 0.5f;
				int top = pos.Count;
				for (int j = 0; j <= sides; j++) {
					float phi = 2f * Mathf.PI * j / sides;
					var n = new Vector3(Mathf.Cos(phi), 0f, Mathf.Sin(phi));
					Add(n * radius + new Vector3(0f, h, 0f), n, new Vector2(1f - (float)j / sides, 1f));
					Add(n * radius - new Vector3(0f, h, 0f), n, new Vector2(1f - (float)j / sides, 0f));
				}
				for (int j = 0; j < sides; j++) {
					int a = top + 2 * j, b = top + 2 * j + 2, c = top + 2 * j + 3, d = top + 2 * j + 1;
					Face(a, d, c, b);
				}
				// Caps: fans around a centre vertex.
				foreach (float y in new[] { h, -h }) {
					Vector3 n = y > 0f ? Vector3.up : Vector3.down;
					int centre = Add(new Vector3(0f, y, 0f), n, new Vector2(0.5f, 0.5f));
					int first = pos.Count;
					for (int j = 0; j <= sides; j++) {
						float phi = 2f * Mathf.PI * j / sides;
						Add(new Vector3(Mathf.Cos(phi) * radius, y, Mathf.Sin(phi) * radius), n, new Vector2(0.5f + 0.5f * Mathf.Cos(phi), 0.5f + 0.5f * Mathf.Sin(phi)));
					}
					for (int j = 0; j < sides; j++) {
						// phi grows from +x towards +z, counter-clockwise seen from above.
						if (y > 0f) tri.AddRange(new[] { centre, first + j + 1, first + j });
						else tri.AddRange(new[] { centre, first + j, first + j + 1 });
					}
				}
			}

			// A size × size grid in the xz plane facing up, cells × cells squares.
			public void Grid(float size, int cells) {
				int start = pos.Count;
				for (int z = 0; z <= cells; z++)
					for (int x = 0; x <= cells; x++) {
						float u = (float)x / cells, v = (float)z / cells;
						Add(new Vector3((u - 0.5f) * size, 0f, (v - 0.5f) * size), Vector3.up, new Vector2(1f - u, 1f - v));
					}
				for (int z = 0; z < cells; z++)
					for (int x = 0; x < cells; x++) {
						int a = start + z * (cells + 1) + x;
						// From above (+y, x right, z up the page) a, a+1, a+cells+2, a+cells+1 runs counter-clockwise.
						Face(a, a + 1, a + cells + 2, a + cells + 1);
					}
			}

			public Mesh Build() {
				var m = new Mesh();
				m.vertices = pos.ToArray();
				m.normals = nor.ToArray();
				m.uv = tex.ToArray();
				m.triangles = tri.ToArray();
				return m;
			}
		}
	}
}
