/*
 * Works out how much of a part's window band, the radii from minRadius to maxRadius about the
 * habitat's axis, gets sunlight. The parts above or below it are applied nearest first: each one
 * lights (a mirror) or shades (anything solid) the radii it covers, and only the first to cover a
 * slice of radius decides it. A slice no part covers is left open to the stars. Portions are
 * shares of the band's annulus area, as the light comes along the axis. A band of no width is
 * taken as the single radius it sits at, so nothing divides by zero.
 */
using UnityEngine;
using System.Collections.Generic;

public class LightCalc {
	float minRadius, maxRadius;

	// Slices already decided, within the band and not overlapping.
	struct Slice {
		public float r0, r1;
		public bool lit;
	}
	List<Slice> decided = new List<Slice>();
	bool pointDecided, pointLit;	// for a band of no width

	public LightCalc(float minRadius, float maxRadius) {
		this.minRadius = Mathf.Min(minRadius, maxRadius);
		this.maxRadius = Mathf.Max(minRadius, maxRadius);
	}

	public void ApplyShadow(float r0, float r1) {
		Apply(r0, r1, false);
	}

	public void ApplyLight(float r0, float r1) {
		Apply(r0, r1, true);
	}

	// Marks the undecided parts of [r0, r1] inside the band as lit or shaded.
	void Apply(float r0, float r1, bool lit) {
		float lo = Mathf.Max(Mathf.Min(r0, r1), minRadius);
		float hi = Mathf.Min(Mathf.Max(r0, r1), maxRadius);
		if (lo > hi)
			return;
		if (minRadius == maxRadius) {
			if (!pointDecided) {
				pointDecided = true;
				pointLit = lit;
			}
			return;
		}
		// Cut the earlier slices out of [lo, hi], walking them in order of radius.
		List<Slice> earlier = new List<Slice>(decided);
		earlier.Sort((a, b) => a.r0.CompareTo(b.r0));
		float from = lo;
		foreach (Slice s in earlier) {
			if (s.r1 <= from || s.r0 >= hi)
				continue;
			if (s.r0 > from)
				decided.Add(new Slice { r0 = from, r1 = s.r0, lit = lit });
			from = Mathf.Max(from, s.r1);
		}
		if (from < hi)
			decided.Add(new Slice { r0 = from, r1 = hi, lit = lit });
	}

	// Share of the band's annulus area between r0 and r1.
	float Share(float r0, float r1) {
		return (r1 * r1 - r0 * r0) / (maxRadius * maxRadius - minRadius * minRadius);
	}

	/// <summary>
	/// The lit fraction of the band.
	/// </summary>
	public float PortionLight() {
		if (minRadius == maxRadius)
			return pointDecided && pointLit ? 1f : 0f;
		float portion = 0f;
		foreach (Slice s in decided)
			if (s.lit)
				portion += Share(s.r0, s.r1);
		return portion;
	}

	/// <summary>
	/// The fraction of the band no part covers, open to starlight.
	/// </summary>
	public float PortionStarlight() {
		if (minRadius == maxRadius)
			return pointDecided ? 0f : 1f;
		float covered = 0f;
		foreach (Slice s in decided)
			covered += Share(s.r0, s.r1);
		return Mathf.Max(0f, 1f - covered);
	}
}
