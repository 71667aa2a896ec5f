using System;
using System.Collections.Generic;
using UnityEngine;

// Simulate the spinning and rolling around of a colony.
public class PhysicsSim : MonoBehaviour {
	public class PhysicsPart {
		public List<HabPart> habParts;	// The virtual parts that are rigidly attached to together here.
		public float mass;				// The total mass of the physics part.
		public Vector3 I;				// The vector of principal moments of inertia for this part.
		public Matrix4x4 inertiaM;		// The diagonal matrix of principal moments of inertia.
		public Matrix4x4 inertiaMInverse;
		public Vector3 originalLocalPos;	// Original center of mass in the coordinates of the LivableColony.
		public Vector3 currentLocalPos;		// Current center of mass in the coordinates of the LivableColony.
		public Vector3 angularMomentum;		// angular momentum, in radians/sec for each of I.
		public Quaternion rotation;		// the current orientation of the part.
		public float energy;			// moving energy of the part.

		public PhysicsPart() {
			habParts = new List<HabPart>();
			I = Vector3.zero;
			originalLocalPos = currentLocalPos = Vector3.zero;
			angularMomentum = Vector3.zero;
			rotation = Quaternion.identity;
		}

		// Add a HabPart, recompute PhysicsPart parameters
		public void AddHabPart(HabPart part) {
			float partMass = part.Mass();
			originalLocalPos = (originalLocalPos * mass + part.designPos * partMass) / (mass + partMass);
			currentLocalPos = originalLocalPos;	// will be adjusted after reattachment of all parts
			mass += partMass;
			I += part.MomentsOfInertia();

			inertiaM = Matrix4x4.Scale(I);
			inertiaMInverse = inertiaM.inverse;

			// set the angular momentum, initally just the habpart spin is specified.
			if (part.spinRPM != 0f) {
				angularMomentum.y = part.spinRPM * 360f / 60f * I.y;
			}

			habParts.Add(part);
		}

		// Apply a rotation to the current orientation.
		public void Rotate(Quaternion q) {
			rotation = q * rotation;
			float r = Mathf.Sqrt(rotation.w*rotation.w+rotation.x*rotation.x+rotation.y*rotation.y+rotation.z*rotation.z);
			rotation.w /= r;
			rotation.x /= r;
			rotation.y /= r;
			rotation.z /= r;
		}

		// Compute the working angular velocity of a part,
		// ignoring energy gained or lost elsewhere elsewhere.
		public Vector3 VelocityAtRotation(Quaternion q) {
			Matrix4x4 A = Matrix4x4.TRS(Vector3.zero, q, Vector3.one);
			Matrix4x4 partInertiaMInverse = A * inertiaMInverse * A.inverse;
			return partInertiaMInverse.MultiplyPoint3x4(angularMomentum);
		}

		// Compute the current working energy of a part, assuming that it's rotated at
		// orientation q with angular velocity w.
		public float EnergyAtRotationAndVelocity(Quaternion q, Vector3 w) {
			Matrix4x4 A = Matrix4x4.TRS(Vector3.zero, q, Vector3.one);
			Matrix4x4 partInertiaM = A * inertiaM * A.inverse;

			return 0.5f * (partInertiaM[0,0] * w.x * w.x + partInertiaM[1,1] * w.y * w.y + partInertiaM[2,2] * w.z * w.z
				+ 2*partInertiaM[0,1] * w.x * w.y + 2*partInertiaM[1,2] * w.y * w.z + 2*partInertiaM[0,2] * w.x * w.z);
		}

		// Remove some amount of energy from the part.
		public void ApplyEnergyLoss() {
			float lowestEnergy = energy;
			Quaternion lowestEnergyQ = rotation;
			bool anyTrial = false;

			for (int trial = 0; trial < 1; trial++) {

				// add a random angular adjustment to the current rotation, get the energy, keep the rotation iff it's better.
				Vector3 a = Vector3.Cross(Vector3.up, rotation * Vector3.up);
				if (a.sqrMagnitude < 0.0001f) {
					a = UnityEngine.Random.onUnitSphere;	// avoid divisions by near-zero magnitudes in Quaternion.AngleAxis
				}
				Quaternion adjustment = Quaternion.AngleAxis(UnityEngine.Random.onUnitSphere.x * 0.1f, a) * rotation;
				float trialEnergy = EnergyAtRotationAndVelocity(adjustment, VelocityAtRotation(adjustment));
				if (trialEnergy < lowestEnergy) {
					lowestEnergy = trialEnergy;
					lowestEnergyQ = adjustment;
					anyTrial = true;
				}
			}

			if( anyTrial ) {
				rotation = lowestEnergyQ;
			}
		}
	}

	private List<PhysicsPart> parts;
	private Vector3 overallCOM;	// the center of mass, in the coordinates of the LivableColony
	private float totalMass;	// total mass of all the parts
	private float nextPokeTime;	// the next time a poke should be effected
	private Vector3 avgUp;	// the current average of all the part's "up" vectors.

	public Vector3 centerOfMass {
		get {
			return overallCOM;
		}
	}

	// begin simulating the colony
	public void LoadColony(Colony colony) {
		parts = new List<PhysicsPart>();

		Dictionary<HabPart, PhysicsPart> habPartToPart = new Dictionary<HabPart, PhysicsPart>();

		// Make one physics part out of every set of HabParts that don't pivot with respect to each other
		foreach (HabPart habPart in colony.parts) {
			PhysicsPart part = null;
			if (!habPart.ActsAsBearing() || habPart.IsSkirt()) {
				foreach (AttachmentInfo attachment in habPart.Attachments()) {
					HabPart attachedPart = attachment.target;
					if (attachedPart == null || (attachedPart.ActsAsBearing() && !attachedPart.IsSkirt())) {
						continue;
					}
					if (habPartToPart.ContainsKey(attachedPart)) {
						part = habPartToPart[attachedPart];	// reuse the PhysicsPart from an attached HabPart
						break;
					}
				}
			}
			// If no other HabPart of this one meets the criteria, start a new PhysicsPart
			if (part == null) {
				part = new PhysicsPart();
				parts.Add(part);
			}

			part.AddHabPart(habPart);
			habPartToPart[habPart] = part;
		}

		// Locate the current center of mass from the design positions
		overallCOM = Vector3.zero;
		totalMass = 0;
		foreach(PhysicsPart part in parts) {
			totalMass += part.mass;
			overallCOM += part.originalLocalPos * part.mass;
		}
		if (totalMass > 0) {
			overallCOM /= totalMass;
		}
		Debug.Log("overallCOM: " + overallCOM);
	}

	// Adjust the parts so that they're back in their relative positions without disrupting the colony center of mass.
	// Each part's 'up' vector is rotated toward the mass-weighted average 'up', and the parts' positions are then
	// rotated about the colony center of mass to follow that average.
	private void ReattachParts() {
		Vector3 sumOfAllUps = Vector3.zero;
		foreach(PhysicsPart part in parts) {
			sumOfAllUps += part.rotation * Vector3.up * part.mass;
		}
		avgUp = sumOfAllUps / totalMass;

		foreach(PhysicsPart part in parts) {
			Vector3 newUp = part.rotation * Vector3.up;
			float a = Vector3.Angle(avgUp, newUp);
			Vector3 axis = Vector3.Cross(avgUp, newUp);
			if (a > 0.00001f) {
				Quaternion toAvgUp = Quaternion.AngleAxis(-a, axis);
				part.Rotate(toAvgUp);
			}
		}

		Quaternion rotation = Quaternion.FromToRotation(Vector3.up, avgUp);

		foreach(PhysicsPart part in parts) {
			part.currentLocalPos = overallCOM + rotation * (part.originalLocalPos - overallCOM);
		}
	}

	// Perform one simulation tick.
	void FixedUpdate() {
		if (parts == null) {
			return;		// There's nothing to update yet.
		}

		foreach (PhysicsPart part in parts) {
			Matrix4x4 A = Matrix4x4.TRS(Vector3.zero, part.rotation, Vector3.one);
			Matrix4x4 partInvI = A * part.inertiaMInverse * A.inverse;

			Vector3 localAngularVelocity = partInvI.MultiplyPoint3x4(part.angularMomentum);
			Vector3 axis = localAngularVelocity.normalized;
			float angle = localAngularVelocity.magnitude;
			Quaternion q = Quaternion.AngleAxis(angle * Time.deltaTime, axis);
			part.Rotate(q);

			part.energy = part.EnergyAtRotationAndVelocity(part.rotation, part.VelocityAtRotation(part.rotation));
			part.ApplyEnergyLoss();
		}

		ReattachParts();
	}


	// Put all the HabParts into their proper places/orientations
	void Update() {
		if (parts == null) {
			return;	// there are no physics parts yet
		}

		foreach(PhysicsPart part in parts) {
			foreach(HabPart habPart in part.habParts) {
				habPart.transform.rotation = part.rotation * habPart.designRotation;

				Vector3 diff = habPart.designPos - part.originalLocalPos;
				habPart.transform.position = part.currentLocalPos + part.rotation*(diff);
			}
		}
	}
}
