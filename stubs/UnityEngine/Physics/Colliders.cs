// Stand-in for the Unity engine's colliders (the engine is not available here): Box, Sphere, Capsule and Mesh shapes in world space for rays and overlaps.
using System;

namespace UnityEngine {
	public class Collider : Component {
		[SerializeField] bool enabledFlag = true;
		public bool isTrigger;

		// A disabled collider is skipped by queries and contacts (Collider is a Component in Unity, with its own enabled).
		public bool enabled { get { return enabledFlag; } set { enabledFlag = value; } }
		public Rigidbody attachedRigidbody { get { return go == null ? null : go.GetComponentInParent<Rigidbody>(); } }
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		// Casts against this collider only; the origin inside the shape gives no hit, as in Unity.
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) {
			hitInfo = default(RaycastHit);
			if (!enabledFlag || go == null || !go.activeInHierarchy) return false;
			return RaycastShape(ray, maxDistance, out hitInfo);
		}

		// The shape tests each collider gives: a ray with a normalized direction, the nearest point
		// on or inside the shape, and whether a sphere touches the shape.
		internal virtual bool RaycastShape(Ray ray, float maxDistance, out RaycastHit hit) { hit = default(RaycastHit); return false; }
		internal virtual Vector3 ClosestPointTo(Vector3 p) { return bounds.center; }
		internal virtual bool OverlapsSphere(Vector3 c, float r) { return (ClosestPointTo(c) - c).sqrMagnitude <= r * r; }
		// The sphere that stands for this collider in contacts.
		internal virtual void BoundingSphere(out Vector3 c, out float r) {
			Bounds b = bounds;
			c = b.center;
			r = Math.Max(b.extents.x, Math.Max(b.extents.y, b.extents.z));
		}

		internal RaycastHit MakeHit(Ray ray, float t, Vector3 normal) {
			return new RaycastHit { point = ray.origin + ray.direction * t, normal = normal, distance = t, m_Collider = this, triangleIndex = -1 };
		}
	}

	public class BoxCollider : Collider {
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		public override Bounds bounds { get { return Geom.TransformedBox(transform.localToWorldMatrix, center - size * 0.5f, center + size * 0.5f); } }

		internal override bool RaycastShape(Ray ray, float maxDistance, out RaycastHit hit) {
			hit = default(RaycastHit);
			Matrix4x4 w2l = transform.worldToLocalMatrix;
			Vector3 o = w2l.MultiplyPoint3x4(ray.origin), d = w2l.MultiplyVector(ray.direction);
			Vector3 half = Geom.Abs(size) * 0.5f;
			if (!Geom.RayBox(o, d, center - half, center + half, out float tmin, out _, out Vector3 n)) return false;
			if (tmin < 0f || tmin > maxDistance) return false;
			hit = MakeHit(ray, tmin, Geom.NormalToWorld(w2l, n));
			return true;
		}
		internal override Vector3 ClosestPointTo(Vector3 p) {
			Transform t = transform;
			Vector3 half = Geom.Abs(size) * 0.5f;
			Vector3 l = t.InverseTransformPoint(p) - center;
			l = new Vector3(Mathf.Clamp(l.x, -half.x, half.x), Mathf.Clamp(l.y, -half.y, half.y), Mathf.Clamp(l.z, -half.z, half.z));
			return t.TransformPoint(l + center);
		}
	}

	public class SphereCollider : Collider {
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;

		// The world sphere: the radius scales by the largest axis of the object's scale, as in Unity.
		internal void WorldSphere(out Vector3 c, out float r) {
			c = transform.TransformPoint(center);
			r = Math.Abs(radius) * Geom.MaxAbs(transform.lossyScale);
		}
		public override Bounds bounds { get { WorldSphere(out var c, out var r); return new Bounds(c, Vector3.one * (2f * r)); } }

		internal override bool RaycastShape(Ray ray, float maxDistance, out RaycastHit hit) {
			hit = default(RaycastHit);
			WorldSphere(out var c, out var r);
			if (!Geom.RaySphere(ray.origin, ray.direction, c, r, out float t) || t > maxDistance) return false;
			Vector3 p = ray.origin + ray.direction * t;
			hit = MakeHit(ray, t, (p - c).normalized);
			return true;
		}
		internal override Vector3 ClosestPointTo(Vector3 p) {
			WorldSphere(out var c, out var r);
			Vector3 d = p - c;
			return d.magnitude <= r ? p : c + d.normalized * r;
		}
		internal override void BoundingSphere(out Vector3 c, out float r) { WorldSphere(out c, out r); }
	}

	public class CapsuleCollider : Collider {
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		public float height = 2f;
		// The axis: 0 is X, 1 is Y, 2 is Z.
		public int direction = 1;

		public override Bounds bounds { get { Segment(out var a, out var b, out var r); return Geom.CapsuleBounds(a, b, r); } }

		// The capsule's axis segment and radius in world space.
		internal virtual void Segment(out Vector3 a, out Vector3 b, out float r) {
			Transform t = transform;
			Vector3 s = Geom.Abs(t.lossyScale);
			Vector3 axis = direction == 0 ? Vector3.right : direction == 2 ? Vector3.forward : Vector3.up;
			float sAxis = direction == 0 ? s.x : direction == 2 ? s.z : s.y;
			float sSide = direction == 0 ? Math.Max(s.y, s.z) : direction == 2 ? Math.Max(s.x, s.y) : Math.Max(s.x, s.z);
			r = Math.Abs(radius) * sSide;
			float half = Math.Max(0f, Math.Abs(height) * sAxis * 0.5f - r);
			Vector3 c = t.TransformPoint(center);
			Vector3 w = (t.rotation * axis).normalized;
			a = c - w * half;
			b = c + w * half;
		}

		internal override bool RaycastShape(Ray ray, float maxDistance, out RaycastHit hit) {
			hit = default(RaycastHit);
			Segment(out var a, out var b, out var r);
			if (!Geom.RayCapsule(ray.origin, ray.direction, a, b, r, out float t) || t > maxDistance) return false;
			Vector3 p = ray.origin + ray.direction * t;
			hit = MakeHit(ray, t, (p - Geom.ClosestOnSegment(p, a, b)).normalized);
			return true;
		}
		internal override Vector3 ClosestPointTo(Vector3 p) {
			Segment(out var a, out var b, out var r);
			Vector3 q = Geom.ClosestOnSegment(p, a, b);
			Vector3 d = p - q;
			return d.magnitude <= r ? p : q + d.normalized * r;
		}
	}

	public class MeshCollider : Collider {
		Mesh mesh;
		bool meshSet;
		public bool convex;
		[NonSerialized] Baked baked;

		// Without an explicit mesh the collider takes its MeshFilter's mesh, as Unity does when it is
		// added. As in Unity, the shape is taken from the mesh when it is assigned: later edits to
		// the mesh count only once sharedMesh is assigned again.
		public Mesh sharedMesh {
			get {
				if (!meshSet && go != null) {
					MeshFilter mf = go.GetComponent<MeshFilter>();
					if (mf != null && mf.sharedMesh != null) sharedMesh = mf.sharedMesh;
				}
				return mesh;
			}
			set {
				mesh = value;
				meshSet = true;
				baked = value == null ? null : new Baked(value);
			}
		}
		internal override void OnObjectActivated() { _ = sharedMesh; }

		// The mesh's triangles in its own space, in runs of consecutive triangles with their boxes.
		sealed class Baked {
			public const int Run = 32;
			public readonly Vector3[] v;
			public readonly int[] tris;
			public readonly Vector2[] uv;
			public readonly Vector3 lo, hi;
			public readonly Vector3[] runLo, runHi;

			public Baked(Mesh m) {
				v = m.vertices;
				uv = m.uv;
				int[] t = m.triangles;
				int n = 0;
				foreach (int i in t) if (i >= 0 && i < v.Length) n++;
				tris = n == t.Length ? t : Array.FindAll(t, i => i >= 0 && i < v.Length);
				tris = tris.Length % 3 == 0 ? tris : tris[..(tris.Length - tris.Length % 3)];
				if (v.Length > 0) Geom.MinMax(v, out lo, out hi);
				int runs = (tris.Length / 3 + Run - 1) / Run;
				runLo = new Vector3[runs]; runHi = new Vector3[runs];
				for (int r = 0; r < runs; r++) {
					Vector3 a = v[tris[r * Run * 3]], b = a;
					for (int i = r * Run * 3; i < Math.Min(tris.Length, (r + 1) * Run * 3); i++) {
						Vector3 p = v[tris[i]];
						a = new Vector3(Math.Min(a.x, p.x), Math.Min(a.y, p.y), Math.Min(a.z, p.z));
						b = new Vector3(Math.Max(b.x, p.x), Math.Max(b.y, p.y), Math.Max(b.z, p.z));
					}
					runLo[r] = a; runHi[r] = b;
				}
			}
			public bool Empty { get { return v.Length == 0 || tris.Length == 0; } }
		}
		Baked Shape() {
			if (baked == null && sharedMesh != null) baked = new Baked(mesh);
			return baked;
		}

		public override Bounds bounds {
			get {
				Baked b = Shape();
				if (b == null || b.v.Length == 0) return base.bounds;
				return Geom.TransformedBox(transform.localToWorldMatrix, b.lo, b.hi);
			}
		}

		// A ray against the mesh's triangles, front faces only (Unity's queries skip back faces),
		// worked in the mesh's space, which keeps the distance along the world ray.
		internal override bool RaycastShape(Ray ray, float maxDistance, out RaycastHit hit) {
			hit = default(RaycastHit);
			Baked m = Shape();
			if (m == null || m.Empty) return false;
			Vector3[] v = m.v;
			int[] tris = m.tris;
			Matrix4x4 w2l = transform.worldToLocalMatrix;
			Vector3 o = w2l.MultiplyPoint3x4(ray.origin), d = w2l.MultiplyVector(ray.direction);
			Vector3 pad = (m.hi - m.lo) * 1e-4f + Vector3.one * 1e-5f;
			if (!Geom.RayBox(o, d, m.lo - pad, m.hi + pad, out float t0, out float t1, out _) || t1 < 0f || t0 > maxDistance) return false;
			float best = maxDistance;
			int bestTri = -1;
			float bu = 0f, bv = 0f;
			for (int r = 0; r < m.runLo.Length; r++) {
				if (!Geom.RayBox(o, d, m.runLo[r] - pad, m.runHi[r] + pad, out t0, out t1, out _) || t1 < 0f || t0 > best) continue;
				int end = Math.Min(tris.Length, (r + 1) * Baked.Run * 3);
				for (int i = r * Baked.Run * 3; i < end; i += 3) {
					if (Geom.RayTriangle(o, d, v[tris[i]], v[tris[i + 1]], v[tris[i + 2]], out float t, out float u, out float w) && t <= best) {
						best = t; bestTri = i / 3; bu = u; bv = w;
					}
				}
			}
			if (bestTri < 0) return false;
			int k = bestTri * 3;
			Vector3 va = v[tris[k]], vb = v[tris[k + 1]], vc = v[tris[k + 2]];
			hit = MakeHit(ray, best, Geom.NormalToWorld(w2l, Vector3.Cross(vb - va, vc - va)));
			hit.triangleIndex = bestTri;
			hit.barycentricCoordinate = new Vector3(1f - bu - bv, bu, bv);
			Vector2[] uv = m.uv;
			if (uv != null && uv.Length == v.Length)
				hit.textureCoord = uv[tris[k]] * (1f - bu - bv) + uv[tris[k + 1]] * bu + uv[tris[k + 2]] * bv;
			return true;
		}

		// The nearest point on the mesh's surface.
		internal override Vector3 ClosestPointTo(Vector3 p) {
			ClosestOnSurface(p, float.PositiveInfinity, out Vector3 q);
			return q;
		}
		internal override bool OverlapsSphere(Vector3 c, float r) {
			Bounds b = bounds;
			Vector3 lo = b.min, hi = b.max;
			Vector3 inBox = new Vector3(Mathf.Clamp(c.x, lo.x, hi.x), Mathf.Clamp(c.y, lo.y, hi.y), Mathf.Clamp(c.z, lo.z, hi.z));
			if ((inBox - c).sqrMagnitude > r * r) return false;
			return ClosestOnSurface(c, r, out _);
		}
		// Finds the nearest surface point within maxDist of p; false if none is that near. Works in
		// the mesh's space when the scale is uniform, skipping runs whose box is too far.
		bool ClosestOnSurface(Vector3 p, float maxDist, out Vector3 q) {
			Transform t = transform;
			q = t.position;
			Baked m = Shape();
			if (m == null || m.Empty) return false;
			Vector3[] v = m.v;
			int[] tris = m.tris;
			Vector3 s = Geom.Abs(t.lossyScale);
			bool local = Math.Abs(s.x - s.y) <= 1e-5f * s.x && Math.Abs(s.x - s.z) <= 1e-5f * s.x && s.x > 0f;
			float scale = local ? s.x : 1f;
			Vector3 lp = local ? t.InverseTransformPoint(p) : p;
			Vector3[] runLo = m.runLo, runHi = m.runHi;
			if (!local) {
				Matrix4x4 l2w = t.localToWorldMatrix;
				var w = new Vector3[v.Length];
				for (int i = 0; i < v.Length; i++) w[i] = l2w.MultiplyPoint3x4(v[i]);
				v = w;
				runLo = new Vector3[m.runLo.Length]; runHi = new Vector3[m.runLo.Length];
				for (int r = 0; r < runLo.Length; r++) {
					Bounds rb = Geom.TransformedBox(l2w, m.runLo[r], m.runHi[r]);
					runLo[r] = rb.min; runHi[r] = rb.max;
				}
			}
			float reach = maxDist / scale, best = reach * reach;
			bool found = false;
			Vector3 bestPoint = lp;
			for (int r = 0; r < runLo.Length; r++) {
				if (Far(lp, runLo[r], runHi[r], reach)) continue;
				int end = Math.Min(tris.Length, (r + 1) * Baked.Run * 3);
				for (int i = r * Baked.Run * 3; i < end; i += 3) {
					Vector3 x = Geom.ClosestOnTriangle(lp, v[tris[i]], v[tris[i + 1]], v[tris[i + 2]]);
					float d2 = (x - lp).sqrMagnitude;
					if (d2 <= best) { best = d2; reach = (float)Math.Sqrt(d2); bestPoint = x; found = true; }
				}
			}
			if (found) q = local ? t.TransformPoint(bestPoint) : bestPoint;
			return found;
		}
		static bool Far(Vector3 p, Vector3 lo, Vector3 hi, float reach) {
			return p.x < lo.x - reach || p.x > hi.x + reach || p.y < lo.y - reach || p.y > hi.y + reach || p.z < lo.z - reach || p.z > hi.z + reach;
		}
	}
}

namespace UnityEngine {
	// 2D physics is not simulated: the game only reads this collider's radius.
	public class CircleCollider2D : Behaviour {
		public float radius = 0.5f;
	}
}
