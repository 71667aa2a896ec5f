// Stand-in for the Unity engine's Physics queries (the engine is not available here): Raycast, RaycastAll and OverlapSphere against the scene's enabled colliders.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public static class Physics {
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
		public const int AllLayers = ~0;

		// The nearest hit along the ray.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) {
			return RaycastFiltered(ray, maxDistance, layerMask, null, out hitInfo);
		}

		// Every collider the ray passes into, one hit each, nearest first.
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) {
			return RaycastAll(new Ray(origin, direction), maxDistance, layerMask);
		}
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) {
			var hits = new List<RaycastHit>();
			if (ray.direction == Vector3.zero) return hits.ToArray();
			foreach (var c in SceneColliders(layerMask))
				if (c.RaycastShape(ray, maxDistance, out var h)) hits.Add(h);
			return hits.OrderBy(h => h.distance).ToArray();
		}

		// Colliders whose shape touches or lies inside the sphere.
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers) {
			return SceneColliders(layerMask).Where(c => c.OverlapsSphere(position, radius)).ToArray();
		}

		internal static bool RaycastFiltered(Ray ray, float maxDistance, int layerMask, Func<Collider, bool> accept, out RaycastHit hitInfo) {
			hitInfo = default(RaycastHit);
			if (ray.direction == Vector3.zero) return false;
			bool found = false;
			foreach (var c in SceneColliders(layerMask)) {
				if (accept != null && !accept(c)) continue;
				if (c.RaycastShape(ray, maxDistance, out var h) && (!found || h.distance < hitInfo.distance)) {
					hitInfo = h;
					found = true;
				}
			}
			return found;
		}

		// The enabled colliders on active scene objects whose layer is in the mask.
		internal static List<Collider> SceneColliders(int layerMask) {
			var list = new List<Collider>();
			foreach (var go in SceneObjects())
				if ((layerMask & (1 << go.layer)) != 0)
					foreach (var c in go.GetComponents<Collider>()) if (c.enabled) list.Add(c);
			return list;
		}
		// The active scene objects, found by walking each root's tree so that the children of
		// cloned objects are included too.
		internal static List<GameObject> SceneObjects() {
			var list = new List<GameObject>();
			var roots = new HashSet<GameObject>();
			foreach (var go in Engine.AllObjects()) {
				GameObject root = go.transform.root.gameObject;
				if (roots.Add(root)) Collect(root, list);
			}
			return list;
		}
		static void Collect(GameObject go, List<GameObject> list) {
			if (go.destroyed || !go.activeSelf || go.isAsset) return;
			list.Add(go);
			foreach (Transform child in go.transform) Collect(child.gameObject, list);
		}
	}

	public struct RaycastHit {
		internal Collider m_Collider;
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public Vector3 barycentricCoordinate;
		// Mesh colliders only: the triangle hit and its interpolated uv; -1 and zero for other shapes.
		public int triangleIndex;
		public Vector2 textureCoord;

		public Collider collider { get { return m_Collider; } }
		// The Rigidbody's transform if the collider has one, else the collider's, as in Unity.
		public Transform transform {
			get {
				if (m_Collider == null) return null;
				Rigidbody rb = m_Collider.attachedRigidbody;
				return rb != null ? rb.transform : m_Collider.transform;
			}
		}
	}

	// Geometry shared by the colliders.
	internal static class Geom {
		public static Vector3 Abs(Vector3 v) { return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z)); }
		public static float MaxAbs(Vector3 v) { return Math.Max(Math.Abs(v.x), Math.Max(Math.Abs(v.y), Math.Abs(v.z))); }
		public static Vector3 Mul(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }

		public static void MinMax(Vector3[] v, out Vector3 lo, out Vector3 hi) {
			lo = hi = v[0];
			foreach (var p in v) {
				lo = new Vector3(Math.Min(lo.x, p.x), Math.Min(lo.y, p.y), Math.Min(lo.z, p.z));
				hi = new Vector3(Math.Max(hi.x, p.x), Math.Max(hi.y, p.y), Math.Max(hi.z, p.z));
			}
		}
		// The world AABB of a local box.
		public static Bounds TransformedBox(Matrix4x4 m, Vector3 lo, Vector3 hi) {
			var b = new Bounds(m.MultiplyPoint3x4(lo), Vector3.zero);
			for (int i = 1; i < 8; i++)
				b.Encapsulate(m.MultiplyPoint3x4(new Vector3((i & 1) != 0 ? hi.x : lo.x, (i & 2) != 0 ? hi.y : lo.y, (i & 4) != 0 ? hi.z : lo.z)));
			return b;
		}
		public static Bounds CapsuleBounds(Vector3 a, Vector3 b, float r) {
			var bo = new Bounds(a, Vector3.one * (2f * r));
			bo.Encapsulate(new Bounds(b, Vector3.one * (2f * r)));
			return bo;
		}
		public static bool BoundsOverlap(Bounds a, Bounds b) {
			Vector3 al = a.min, ah = a.max, bl = b.min, bh = b.max;
			return al.x <= bh.x && ah.x >= bl.x && al.y <= bh.y && ah.y >= bl.y && al.z <= bh.z && ah.z >= bl.z;
		}

		// A local-space normal to world space (the inverse transpose, given the world-to-local matrix).
		public static Vector3 NormalToWorld(Matrix4x4 w2l, Vector3 n) {
			return new Vector3(w2l.m00 * n.x + w2l.m10 * n.y + w2l.m20 * n.z,
				w2l.m01 * n.x + w2l.m11 * n.y + w2l.m21 * n.z,
				w2l.m02 * n.x + w2l.m12 * n.y + w2l.m22 * n.z).normalized;
		}

		// Slab test: entry and exit along the ray and the entry face's normal.
		public static bool RayBox(Vector3 o, Vector3 d, Vector3 lo, Vector3 hi, out float tmin, out float tmax, out Vector3 normal) {
			tmin = float.NegativeInfinity; tmax = float.PositiveInfinity;
			normal = Vector3.zero;
			float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, los = { lo.x, lo.y, lo.z }, his = { hi.x, hi.y, hi.z };
			for (int i = 0; i < 3; i++) {
				float oi = os[i], di = ds[i];
				if (Math.Abs(di) < 1e-12f) {
					if (oi < los[i] || oi > his[i]) return false;
					continue;
				}
				float t1 = (los[i] - oi) / di, t2 = (his[i] - oi) / di;
				float sign = -1f;
				if (t1 > t2) { float s = t1; t1 = t2; t2 = s; sign = 1f; }
				if (t1 > tmin) {
					tmin = t1;
					normal = new Vector3(i == 0 ? sign : 0f, i == 1 ? sign : 0f, i == 2 ? sign : 0f);
				}
				if (t2 < tmax) tmax = t2;
				if (tmin > tmax) return false;
			}
			return true;
		}

		// Entry distance into a sphere; false if the origin is inside or the sphere is behind.
		public static bool RaySphere(Vector3 o, Vector3 d, Vector3 c, float r, out float t) {
			t = 0f;
			Vector3 oc = o - c;
			float b = Vector3.Dot(oc, d), cc = oc.sqrMagnitude - r * r;
			if (cc < 0f) return false;
			float disc = b * b - cc;
			if (disc < 0f) return false;
			t = -b - (float)Math.Sqrt(disc);
			return t >= 0f;
		}

		public static Vector3 ClosestOnSegment(Vector3 p, Vector3 a, Vector3 b) {
			Vector3 ab = b - a;
			float len2 = ab.sqrMagnitude;
			if (len2 < 1e-12f) return a;
			return a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / len2);
		}

		// Entry distance into a capsule: its two end spheres and the cylinder between them.
		public static bool RayCapsule(Vector3 o, Vector3 d, Vector3 a, Vector3 b, float r, out float t) {
			t = float.PositiveInfinity;
			if ((o - ClosestOnSegment(o, a, b)).sqrMagnitude < r * r) return false;
			if (RaySphere(o, d, a, r, out float ta)) t = Math.Min(t, ta);
			if (RaySphere(o, d, b, r, out float tb)) t = Math.Min(t, tb);
			Vector3 ab = b - a;
			float len = ab.magnitude;
			if (len > 1e-6f) {
				Vector3 axis = ab / len;
				Vector3 oa = o - a;
				Vector3 dp = d - axis * Vector3.Dot(d, axis), op = oa - axis * Vector3.Dot(oa, axis);
				float qa = dp.sqrMagnitude, qb = 2f * Vector3.Dot(dp, op), qc = op.sqrMagnitude - r * r;
				float disc = qb * qb - 4f * qa * qc;
				if (qa > 1e-12f && disc >= 0f) {
					float tc = (-qb - (float)Math.Sqrt(disc)) / (2f * qa);
					float along = Vector3.Dot(oa + d * tc, axis);
					if (tc >= 0f && along >= 0f && along <= len) t = Math.Min(t, tc);
				}
			}
			return !float.IsPositiveInfinity(t);
		}

		// Möller-Trumbore against the front face only (Unity's clockwise winding, normal Cross(b-a, c-a)).
		public static bool RayTriangle(Vector3 o, Vector3 d, Vector3 a, Vector3 b, Vector3 c, out float t, out float u, out float v) {
			t = u = v = 0f;
			Vector3 e1 = b - a, e2 = c - a;
			Vector3 p = Vector3.Cross(d, e2);
			float det = Vector3.Dot(e1, p);
			if (det <= 0f) return false;
			float inv = 1f / det;
			Vector3 s = o - a;
			u = Vector3.Dot(s, p) * inv;
			if (u < 0f || u > 1f) return false;
			Vector3 q = Vector3.Cross(s, e1);
			v = Vector3.Dot(d, q) * inv;
			if (v < 0f || u + v > 1f) return false;
			t = Vector3.Dot(e2, q) * inv;
			return t >= 0f;
		}

		// The nearest point of a triangle to p (Ericson, Real-Time Collision Detection 5.1.5).
		public static Vector3 ClosestOnTriangle(Vector3 p, Vector3 a, Vector3 b, Vector3 c) {
			Vector3 ab = b - a, ac = c - a, ap = p - a;
			float d1 = Vector3.Dot(ab, ap), d2 = Vector3.Dot(ac, ap);
			if (d1 <= 0f && d2 <= 0f) return a;
			Vector3 bp = p - b;
			float d3 = Vector3.Dot(ab, bp), d4 = Vector3.Dot(ac, bp);
			if (d3 >= 0f && d4 <= d3) return b;
			float vc = d1 * d4 - d3 * d2;
			if (vc <= 0f && d1 >= 0f && d3 <= 0f) return a + ab * (d1 / (d1 - d3));
			Vector3 cp = p - c;
			float d5 = Vector3.Dot(ab, cp), d6 = Vector3.Dot(ac, cp);
			if (d6 >= 0f && d5 <= d6) return c;
			float vb = d5 * d2 - d1 * d6;
			if (vb <= 0f && d2 >= 0f && d6 <= 0f) return a + ac * (d2 / (d2 - d6));
			float va = d3 * d6 - d5 * d4;
			if (va <= 0f && d4 - d3 >= 0f && d5 - d6 >= 0f) return b + (c - b) * ((d4 - d3) / ((d4 - d3) + (d5 - d6)));
			float denom = va + vb + vc;
			if (Math.Abs(denom) < 1e-20f) return a;
			float vv = vb / denom, ww = vc / denom;
			return a + ab * vv + ac * ww;
		}
	}
}
