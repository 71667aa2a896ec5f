/*
 * The places a colony can be built. Each orbit knows the body it circles (none at a Lagrange
 * point), its distance from the sun and its launch cost. From these come the sunlight (the solar
 * constant falling with the square of the distance, less the share of time spent in the body's
 * shadow) and the radiation dose behind a shielding mass: high-energy cosmic rays that shielding
 * stops slowly, plus low-energy solar (and trapped belt) particles that it stops fast. A nearby
 * body hides part of the sky from both, and the Earth's magnetic field turns most of them away in
 * low Earth orbit. PositionSolarSystemBodies lays out the manage scene's sun and planets as seen
 * from the orbit, and gives its small bodies their looks from a seed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Orbit {
	public enum ID {
		LEO, HEO, L1, L4, L5, LLO, MercuryLow, MercuryHigh, VenusLow, VenusHigh,
	}

	public const double AU = 1.496e11;				// metres from the sun to the Earth
	public const float solarConstant = 1361f;		// W/m² of sunlight at 1 AU
	const float leoCostPerKg = 100f;				// dollars per kg to low Earth orbit (reusable launchers)
	const float leoDeltaV = 9400f;					// m/s from the ground to low Earth orbit
	const float exhaustVelocity = 4400f;			// m/s, hydrogen-oxygen engines
	const float cosmicRayDose = 50f;				// rem/yr from galactic cosmic rays in free space
	const float cosmicRayHalting = 1000f;			// kg/m² of shielding that cuts cosmic rays by e
	const float solarParticleDose = 100f;			// rem/yr from solar particles in free space at 1 AU
	const float solarParticleHalting = 50f;			// kg/m² of shielding that cuts solar particles by e
	const float defaultSceneDistance = 5000f;		// scene units, for a body left at the scene origin

	public ID identifier;
	public string shortName;
	public string longName;
	public float costPerKg;			// launch cost to this orbit, dollars per kg
	public double sunDistance;		// metres from the sun
	public float occlusion;			// fraction of the time spent in a planet's shadow

	string system;					// the planet whose neighbourhood this is
	string circles;					// the body circled, or null at a Lagrange point
	Vector3 place;					// km, in the frame of the planet's system (see bodies)
	float skyOpen = 1f;				// fraction of the sky not hidden by the body circled
	float cosmicRayShare;			// fraction of free-space cosmic rays that arrive
	float solarParticleShare;		// fraction of free-space solar particles at 1 AU that arrive

	// A body in a planet's system; position in km from the planet.
	class Body {
		public string name, system;
		public float radius;		// km
		public Vector3 position;	// km
		public Body(string name, string system, float radius, Vector3 position) {
			this.name = name; this.system = system; this.radius = radius; this.position = position;
		}
	}

	static readonly Body[] bodies = {
		new Body("Earth", "Earth", 6371f, Vector3.zero),
		new Body("Moon", "Earth", 1737.4f, new Vector3(384400f, 0, 0)),
		new Body("Mercury", "Mercury", 2439.7f, Vector3.zero),
		new Body("Venus", "Venus", 6051.8f, Vector3.zero),
	};

	static Dictionary<ID, Orbit> orbits;

	/// <param name="deltaV">m/s from the Earth's ground to this orbit.</param>
	/// <param name="magnetCosmic">Share of cosmic rays the planet's magnetic field lets in.</param>
	/// <param name="magnetParticles">Share of solar particles let in; above 1 where radiation belts add their own.</param>
	Orbit(ID id, string shortName, string longName, string system, string circles, Vector3 place,
	      double sunAUs, float deltaV, float magnetCosmic, float magnetParticles) {
		identifier = id;
		this.shortName = shortName;
		this.longName = longName;
		this.system = system;
		this.circles = circles;
		this.place = place;
		sunDistance = sunAUs * AU;
		// Rocket equation: each exhaust velocity of extra delta-v multiplies the mass launched by e.
		costPerKg = leoCostPerKg * Mathf.Exp((deltaV - leoDeltaV) / exhaustVelocity);

		Body body = circles == null ? null : Array.Find(bodies, b => b.name == circles);
		if (body != null) {
			// The body covers a cone of half-angle asin(R/r): in a circular orbit the colony is in its
			// shadow for that angle's share of half a turn, and it hides (1 - cos)/2 of the sky.
			float halfAngle = Mathf.Asin(body.radius / (place - body.position).magnitude);
			occlusion = halfAngle / Mathf.PI;
			skyOpen = (1f + Mathf.Cos(halfAngle)) / 2f;
		}
		cosmicRayShare = skyOpen * magnetCosmic;
		solarParticleShare = skyOpen * magnetParticles;
	}

	static Orbit() {
		Orbit[] all = {
			new Orbit(ID.LEO, "LEO", "Low Earth Orbit", "Earth", "Earth", new Vector3(0, 6771f, 0), 1.0, leoDeltaV, 0.1f, 0.01f),
			new Orbit(ID.HEO, "HEO", "High Earth Orbit", "Earth", "Earth", new Vector3(0, 42164f, 0), 1.0, 13300f, 1f, 3f),
			new Orbit(ID.L1, "L1", "Earth-Moon L1", "Earth", null, new Vector3(326400f, 0, 0), 1.0, 13170f, 1f, 1f),
			new Orbit(ID.L4, "L4", "Earth-Moon L4", "Earth", null, new Vector3(192200f, 0, 332900f), 1.0, 13370f, 1f, 1f),
			new Orbit(ID.L5, "L5", "Earth-Moon L5", "Earth", null, new Vector3(192200f, 0, -332900f), 1.0, 13370f, 1f, 1f),
			new Orbit(ID.LLO, "LLO", "Low Lunar Orbit", "Earth", "Moon", new Vector3(384400f, 1837.4f, 0), 1.0, 13500f, 1f, 1f),
			new Orbit(ID.MercuryLow, "Low Mercury", "Low Mercury Orbit", "Mercury", "Mercury", new Vector3(0, 2639.7f, 0), 0.387, 22500f, 1f, 1f),
			new Orbit(ID.MercuryHigh, "High Mercury", "High Mercury Orbit", "Mercury", "Mercury", new Vector3(0, 24397f, 0), 0.387, 21500f, 1f, 1f),
			new Orbit(ID.VenusLow, "Low Venus", "Low Venus Orbit", "Venus", "Venus", new Vector3(0, 6351.8f, 0), 0.723, 16200f, 1f, 1f),
			new Orbit(ID.VenusHigh, "High Venus", "High Venus Orbit", "Venus", "Venus", new Vector3(0, 60518f, 0), 0.723, 13700f, 1f, 1f),
		};
		orbits = new Dictionary<ID, Orbit>();
		foreach (Orbit o in all)
			orbits[o.identifier] = o;
	}

	public static Orbit Get(ID id) {
		Orbit orbit;
		return orbits.TryGetValue(id, out orbit) ? orbit : null;
	}

	/// <summary>
	/// By the ID's name, as saved; null for any other text.
	/// </summary>
	public static Orbit Get(string name) {
		foreach (ID id in Enum.GetValues(typeof(ID)))
			if (string.Equals(id.ToString(), name, StringComparison.OrdinalIgnoreCase))
				return Get(id);
		return null;
	}

	public override string ToString() {
		return longName;
	}

	public float AUs() {
		return (float)(sunDistance / AU);
	}

	public float SunOcclusion() {
		return occlusion;
	}

	/// <summary>
	/// Sunlight at this distance relative to the Earth's, while in the sun.
	/// </summary>
	public float PeakSunlight() {
		float aus = AUs();
		return 1f / (aus * aus);
	}

	/// <summary>
	/// W/m² averaged over the orbit, shadow included.
	/// </summary>
	public float AverageSunPower() {
		return solarConstant * PeakSunlight() * (1f - occlusion);
	}

	/// <summary>
	/// Galactic cosmic rays behind shieldKgPerM2, in rem per year.
	/// </summary>
	public float HighEnergyDosePerYear(float shieldKgPerM2) {
		return cosmicRayDose * cosmicRayShare * Mathf.Exp(-shieldKgPerM2 / cosmicRayHalting);
	}

	/// <summary>
	/// Solar (and trapped) particles behind shieldKgPerM2, in rem per year; they thin with the
	/// square of the distance from the sun.
	/// </summary>
	public float LowEnergyDosePerYear(float shieldKgPerM2) {
		return solarParticleDose * solarParticleShare * PeakSunlight() * Mathf.Exp(-shieldKgPerM2 / solarParticleHalting);
	}

	public float CalcDosePerYear(float shieldKgPerM2) {
		return HighEnergyDosePerYear(shieldKgPerM2) + LowEnergyDosePerYear(shieldKgPerM2);
	}

	/// <summary>
	/// The colony sits at the scene origin. The sun keeps its direction and scene distance and gets
	/// this orbit's real distance, from which SunDisplay sizes and lights it. Each planet or moon
	/// found by name keeps its scene distance, is turned towards where it lies from the orbit and
	/// scaled (as a unit-diameter sphere) to the angle it really covers; bodies of other planets'
	/// systems are hidden.
	/// </summary>
	public void PositionSolarSystemBodies() {
		SunDisplay sun = UnityEngine.Object.FindObjectOfType<SunDisplay>();
		if (sun != null) {
			if (sun.transform.position == Vector3.zero)
				sun.transform.position = new Vector3(1f, 0.2f, 0.4f).normalized * defaultSceneDistance;
			sun.distance = sunDistance;
			sun.UpdateDisplay();
		}

		foreach (Body body in bodies) {
			GameObject go = GameObject.Find(body.name);
			if (go == null)
				continue;
			bool shown = body.system == system;
			foreach (Renderer r in go.GetComponentsInChildren<Renderer>())
				r.enabled = shown;
			if (!shown)
				continue;
			Vector3 toBody = body.position - place;		// km
			float sceneDistance = go.transform.position.magnitude;
			if (sceneDistance == 0)
				sceneDistance = defaultSceneDistance;
			go.transform.position = toBody.normalized * sceneDistance;
			go.transform.localScale = Vector3.one * (2f * body.radius * sceneDistance / toBody.magnitude);
		}
	}

	/// <summary>
	/// As above, then each small body in the scene is built from the seed (the next one from seed + 1,
	/// and so on), so a colony always sees the same ones.
	/// </summary>
	public void PositionSolarSystemBodies(int seed) {
		PositionSolarSystemBodies();
		SmallBodyBuilder[] smallBodies = UnityEngine.Object.FindObjectsOfType<SmallBodyBuilder>();
		for (int i = 0; i < smallBodies.Length; i++)
			smallBodies[i].Configure(this, unchecked(seed + i));
	}
}
