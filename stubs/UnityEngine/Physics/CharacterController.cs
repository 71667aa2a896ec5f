// Stand-in for the Unity engine's CharacterController (the engine is not available here): an upright capsule that moves as told and stands on the first collider below it.
using System;

namespace UnityEngine {
	[Flags]
	public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

	public class CharacterController : Collider {
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		public float height = 2f;
		public float stepOffset = 0.3f;
		[NonSerialized] bool grounded;
		[NonSerialized] CollisionFlags flags;
		[NonSerialized] internal Vector3? contactPosition;

		public bool isGrounded { get { return grounded; } }

		// The capsule stays upright whatever the object's rotation; the radius scales by the larger
		// horizontal scale and the height by the vertical one.
		internal void Capsule(out Vector3 c, out float r, out float half) {
			Vector3 s = Geom.Abs(transform.lossyScale);
			c = transform.TransformPoint(center);
			r = Math.Abs(radius) * Math.Max(s.x, s.z);
			half = Math.Max(Math.Abs(height) * s.y * 0.5f, r);
		}
		public override Bounds bounds { get { Capsule(out var c, out var r, out var half); return new Bounds(c, new Vector3(2f * r, 2f * half, 2f * r)); } }

		internal override bool RaycastShape(Ray ray, float maxDistance, out RaycastHit hit) {
			hit = default(RaycastHit);
			Capsule(out var c, out var r, out var half);
			Vector3 a = c - Vector3.up * (half - r), b = c + Vector3.up * (half - r);
			if (!Geom.RayCapsule(ray.origin, ray.direction, a, b, r, out float t) || t > maxDistance) return false;
			Vector3 p = ray.origin + ray.direction * t;
			hit = MakeHit(ray, t, (p - Geom.ClosestOnSegment(p, a, b)).normalized);
			return true;
		}
		internal override Vector3 ClosestPointTo(Vector3 p) {
			Capsule(out var c, out var r, out var half);
			Vector3 q = Geom.ClosestOnSegment(p, c - Vector3.up * (half - r), c + Vector3.up * (half - r));
			Vector3 d = p - q;
			return d.magnitude <= r ? p : q + d.normalized * r;
		}

		// Moves by motion. Sideways it goes freely; downward it stops on the first non-trigger
		// collider below the capsule's bottom, not its own or its children's (found by a ray that
		// starts stepOffset higher, so small steps are climbed), which makes it grounded.
		public CollisionFlags Move(Vector3 motion) {
			Transform t = transform;
			Vector3 start = t.position;
			Vector3 pos = start + new Vector3(motion.x, 0f, motion.z);
			flags = CollisionFlags.None;
			grounded = false;
			if (motion.y <= 0f) {
				Capsule(out var c, out _, out var half);
				float bottom = c.y - half;
				Vector3 from = new Vector3(c.x + motion.x, bottom + stepOffset, c.z + motion.z);
				if (Physics.RaycastFiltered(new Ray(from, Vector3.down), stepOffset - motion.y + GroundTolerance, Physics.AllLayers,
					col => !col.isTrigger && !col.transform.IsChildOf(t), out var hit)
					&& bottom + motion.y <= hit.point.y + GroundTolerance) {
					pos.y = start.y + (hit.point.y - bottom);
					grounded = true;
					flags = CollisionFlags.Below;
				} else pos.y = start.y + motion.y;
			} else pos.y = start.y + motion.y;
			t.position = pos;
			return flags;
		}
		const float GroundTolerance = 0.001f;
	}
}
