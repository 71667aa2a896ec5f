// Stand-in for the Unity engine's physics step (the engine is not available here): after each frame's Updates it moves Rigidbodies and sends OnTriggerEnter/OnCollisionEnter when moving colliders start to touch others.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine {
	public static class PhysicsStep {
		// Pairs already touching, so Enter goes out only when they start to overlap.
		static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>(PairComparer.Instance);

		// Installed when the assembly loads.
#pragma warning disable CA2255
		[ModuleInitializer]
		internal static void Init() { Install(); }
#pragma warning restore CA2255

		// Hooks the step into the frame loop, unless it is there already.
		public static void Install() {
			Action step = Step;
			if (Engine.afterUpdate != null && Array.IndexOf(Engine.afterUpdate.GetInvocationList(), step) >= 0) return;
			Engine.afterUpdate += step;
		}

		internal static void Step() {
			List<GameObject> objects = Physics.SceneObjects();
			foreach (var go in objects)
				foreach (var rb in go.GetComponents<Rigidbody>()) rb.Step(Time.fixedDeltaTime);

			// The moving colliders: those under a Rigidbody, and CharacterControllers that moved.
			var all = new List<Collider>();
			var moving = new List<int>();
			foreach (var go in objects)
				foreach (var c in go.GetComponents<Collider>()) {
					if (!c.enabled) continue;
					if (c is CharacterController cc) {
						Vector3 p = cc.transform.position;
						if (cc.contactPosition.HasValue && cc.contactPosition.Value != p) moving.Add(all.Count);
						cc.contactPosition = p;
					} else if (c.attachedRigidbody != null) moving.Add(all.Count);
					all.Add(c);
				}

			touching.RemoveWhere(k => !Live(k.Item1) || !Live(k.Item2));
			if (moving.Count == 0) return;
			var bounds = all.Select(c => c.bounds).ToArray();
			var seen = new HashSet<(Collider, Collider)>(PairComparer.Instance);
			var enters = new List<(Collider, Collider)>();
			foreach (int i in moving) {
				Collider a = all[i];
				Rigidbody ra = a.attachedRigidbody;
				for (int j = 0; j < all.Count; j++) {
					Collider b = all[j];
					if (i == j || a.gameObject == b.gameObject) continue;
					if (ra != null && ra == b.attachedRigidbody) continue;
					var key = Key(a, b);
					if (!seen.Add(key) || !Reacts(a, b)) continue;
					if (Geom.BoundsOverlap(bounds[i], bounds[j]) && Touching(a, b)) { if (touching.Add(key)) enters.Add((a, b)); }
					else touching.Remove(key);
				}
			}

			// Both sides of a pair hear of it, even if the first one's handler turns its collider off.
			foreach (var (a, b) in enters) {
				if (!Live(a) || !Live(b)) continue;
				if (a.isTrigger || b.isTrigger) {
					Send(a, "OnTriggerEnter", b);
					Send(b, "OnTriggerEnter", a);
				} else {
					Send(a, "OnCollisionEnter", MakeCollision(b));
					Send(b, "OnCollisionEnter", MakeCollision(a));
				}
			}
		}

		// Pairs compare by reference (a destroyed Object equals null, and so every other destroyed one).
		sealed class PairComparer : IEqualityComparer<(Collider, Collider)> {
			public static readonly PairComparer Instance = new PairComparer();
			public bool Equals((Collider, Collider) x, (Collider, Collider) y) { return ReferenceEquals(x.Item1, y.Item1) && ReferenceEquals(x.Item2, y.Item2); }
			public int GetHashCode((Collider, Collider) p) { return p.Item1.GetInstanceID() * 31 + p.Item2.GetInstanceID(); }
		}

		static bool Live(Collider c) { return c && c.enabled && c.gameObject.activeInHierarchy; }
		static (Collider, Collider) Key(Collider a, Collider b) {
			return a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);
		}

		// As in Unity: a trigger message when either is a trigger (one of them moves, so has a
		// Rigidbody or is a CharacterController); a collision message only if one of them has a
		// non-kinematic Rigidbody.
		static bool Reacts(Collider a, Collider b) {
			if (a.isTrigger || b.isTrigger) return true;
			return Dynamic(a) || Dynamic(b);
		}
		static bool Dynamic(Collider c) {
			if (c is CharacterController) return false;
			Rigidbody rb = c.attachedRigidbody;
			return rb != null && !rb.isKinematic;
		}

		// Plain overlap, once their world bounds overlap: a mesh is tested against the other's
		// bounding sphere, a sphere against the other's shape; boxes and capsules by their bounds.
		static bool Touching(Collider a, Collider b) {
			bool am = a is MeshCollider, bm = b is MeshCollider;
			if (am && bm) return true;
			Vector3 c;
			float r;
			if (bm || (!am && a is SphereCollider)) { a.BoundingSphere(out c, out r); return b.OverlapsSphere(c, r); }
			if (am || b is SphereCollider) { b.BoundingSphere(out c, out r); return a.OverlapsSphere(c, r); }
			return true;
		}

		// The collision as the receiver sees it: the other collider.
		static Collision MakeCollision(Collider other) { return new Collision { m_Collider = other }; }

		// To every MonoBehaviour on the collider's object and on its Rigidbody's object, disabled
		// ones too, as Unity does.
		static void Send(Collider c, string message, object arg) {
			if (!c) return;
			GameObject go = c.gameObject;
			Rigidbody rb = c.attachedRigidbody;
			var targets = new List<GameObject> { go };
			if (rb != null && rb.gameObject != go) targets.Add(rb.gameObject);
			foreach (var t in targets) {
				if (!t || !t.activeInHierarchy) continue;
				foreach (var mb in t.GetComponents<MonoBehaviour>())
					if (mb) Engine.Call(mb, message, arg);
			}
		}
	}
}
