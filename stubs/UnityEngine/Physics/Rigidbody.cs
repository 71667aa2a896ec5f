// Stand-in for the Unity engine's Rigidbody (the engine is not available here): it keeps its velocities and moves its transform by them each frame; no gravity or collision response.
using System;

namespace UnityEngine {
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	[Flags]
	public enum RigidbodyConstraints {
		None = 0,
		FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
		FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
		FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
	}

	public class Rigidbody : Component {
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public float mass = 1f;
		public float drag = 0f;
		public float angularDrag = 0.05f;
		public float maxAngularVelocity = 7f;
		public bool isKinematic;
		public RigidbodyConstraints constraints;
		Vector3 inertia;
		bool inertiaSet;
		[NonSerialized] Vector3? movePosition;
		[NonSerialized] Quaternion? moveRotation;

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

		// The diagonal inertia tensor: from the object's collider (a solid sphere or box) unless set.
		public Vector3 inertiaTensor {
			get { return inertiaSet ? inertia : ComputeInertia(); }
			set { inertia = value; inertiaSet = true; }
		}
		Vector3 ComputeInertia() {
			Collider c = go.GetComponent<Collider>();
			Vector3 s = Geom.Abs(transform.lossyScale);
			if (c is SphereCollider sc) {
				float r = sc.radius * Geom.MaxAbs(s);
				return Vector3.one * (0.4f * mass * r * r);
			}
			Vector3 size = Vector3.one;
			if (c is BoxCollider bc) size = Geom.Mul(Geom.Abs(bc.size), s);
			else if (c is CapsuleCollider cc) {
				float d = 2f * cc.radius;
				size = Geom.Mul(cc.direction == 0 ? new Vector3(cc.height, d, d) : cc.direction == 2 ? new Vector3(d, d, cc.height) : new Vector3(d, cc.height, d), s);
			} else if (c is CharacterController ch) size = Geom.Mul(new Vector3(2f * ch.radius, ch.height, 2f * ch.radius), s);
			else if (c != null) {
				Bounds b = c.bounds;
				size = b.size;
			}
			float k = mass / 12f;
			return new Vector3(k * (size.y * size.y + size.z * size.z), k * (size.x * size.x + size.z * size.z), k * (size.x * size.x + size.y * size.y));
		}

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) {
			if (isKinematic) return;
			velocity += DeltaV(force, mode, mass);
		}

		// The torque works about the body's own axes through the diagonal inertia tensor.
		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) {
			if (isKinematic) return;
			Quaternion rot = transform.rotation;
			Vector3 local = Quaternion.Inverse(rot) * torque;
			Vector3 i = inertiaTensor;
			bool byMass = mode == ForceMode.Force || mode == ForceMode.Impulse;
			if (byMass) local = new Vector3(Div(local.x, i.x), Div(local.y, i.y), Div(local.z, i.z));
			angularVelocity += rot * DeltaV(local, mode, 1f);
		}
		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

		// Distance and direction are taken from the closest point on the body's collider, or from its
		// centre without an enabled collider or with the explosion inside it. The push points from
		// the explosion (lowered by upwardsModifier) to that point and falls off linearly to nothing
		// at the radius; a radius of 0 pushes at full force anywhere.
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force) {
			if (isKinematic) return;
			Collider c = go.GetComponent<Collider>();
			Vector3 point = c != null && c.enabled ? c.ClosestPointTo(explosionPosition) : explosionPosition;
			if (point == explosionPosition) point = transform.position;
			float dist = Vector3.Distance(point, explosionPosition);
			if (explosionRadius > 0f && dist > explosionRadius) return;
			float f = explosionRadius > 0f ? explosionForce * (1f - dist / explosionRadius) : explosionForce;
			Vector3 dir = (point - (explosionPosition - Vector3.up * upwardsModifier)).normalized;
			AddForce(dir * f, mode);
		}

		static Vector3 DeltaV(Vector3 f, ForceMode mode, float mass) {
			float dt = Time.fixedDeltaTime;
			switch (mode) {
			case ForceMode.Impulse: return mass > 0f ? f / mass : Vector3.zero;
			case ForceMode.VelocityChange: return f;
			case ForceMode.Acceleration: return f * dt;
			default: return mass > 0f ? f * (dt / mass) : Vector3.zero;
			}
		}

		// Takes effect at the next physics step, after this frame's Updates.
		public void MovePosition(Vector3 position) { movePosition = position; }
		public void MoveRotation(Quaternion rot) { moveRotation = rot; }

		// One physics step: pending moves, then drag, constraints and the velocities.
		internal void Step(float dt) {
			Transform t = transform;
			if (movePosition.HasValue) { t.position = movePosition.Value; movePosition = null; }
			if (moveRotation.HasValue) { t.rotation = moveRotation.Value; moveRotation = null; }
			if (isKinematic) return;
			velocity *= Mathf.Clamp01(1f - drag * dt);
			angularVelocity *= Mathf.Clamp01(1f - angularDrag * dt);
			if (angularVelocity.magnitude > maxAngularVelocity) angularVelocity = angularVelocity.normalized * maxAngularVelocity;
			var k = constraints;
			if ((k & RigidbodyConstraints.FreezePositionX) != 0) velocity.x = 0f;
			if ((k & RigidbodyConstraints.FreezePositionY) != 0) velocity.y = 0f;
			if ((k & RigidbodyConstraints.FreezePositionZ) != 0) velocity.z = 0f;
			if ((k & RigidbodyConstraints.FreezeRotationX) != 0) angularVelocity.x = 0f;
			if ((k & RigidbodyConstraints.FreezeRotationY) != 0) angularVelocity.y = 0f;
			if ((k & RigidbodyConstraints.FreezeRotationZ) != 0) angularVelocity.z = 0f;
			if (velocity != Vector3.zero) t.position += velocity * dt;
			float w = angularVelocity.magnitude;
			if (w > 0f) t.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, angularVelocity / w) * t.rotation;
		}
	}

	// What a collision message passes: the other collider as seen by the receiver.
	public class Collision {
		internal Collider m_Collider;

		public GameObject gameObject { get { return m_Collider != null ? m_Collider.gameObject : null; } }
	}
}
