/*
 * Gives a small-body object its look and spin from an integer seed. Configure draws from one
 * seeded System.Random in a fixed order: two discarded values, then the material and mesh pair,
 * then the deformer offsets and stretch, then the spin axis and rate. The same seed always
 * rebuilds the same asteroid.
 */
using UnityEngine;
using System;

[RequireComponent (typeof(AsteroidDeformer))]		// to randomize the shape
public class SmallBodyBuilder : MonoBehaviour {
	public Material[] materials;
	public Mesh[] meshes;
	public Orbit orbit;
	public int seed;

	void Start () {
		Configure(orbit, seed);
	}

	void Update () {
	
	}

	public void Configure(Orbit orbit, int seed) {
		this.orbit = orbit;
		this.seed = seed;

		// Every value below depends on how many draws came before it, so adding, removing or
		// reordering a draw changes every asteroid built from an existing seed.
		System.Random r = new System.Random(seed);

		r.NextDouble(); //used to get the predictable asteroid info, but local version needs it too.
		r.NextDouble(); //used to get the predictable asteroid info, but local version needs it too.
		
		// The materials and meshes arrays share one index, so meshes must have at least as many
		// entries as materials.
		int whichType = r.Next(materials.Length);
		GetComponent<Renderer>().material = materials[whichType];
		GetComponent<MeshFilter>().mesh = meshes[whichType];
		
		AsteroidDeformer ad = GetComponent<AsteroidDeformer>();
		ad.xoffset = r.Next(10000);
		ad.yoffset = r.Next(10000);
		// yStretch falls between 0.9 and 1.7.
		ad.yStretch = 0.9f + (float)r.NextDouble() * 0.8f;
		ad.Deform();
		
		// axisX lies between 0.5 and 1.5, so the axis never has zero length before Normalize. The
		// spin rate lies between -15 and 15 degrees per second.
		float axisX = (float)r.NextDouble() + 0.5f; // can't be zero, or we get NaNs
		float axisY = (float)r.NextDouble() - 0.5f;
		Vector3 axis = new Vector3(axisX, axisY, 0);
		axis.Normalize();
		float degreesPerSecond = (float)r.NextDouble() * 30 - 15;
		
		RotateSteady rotate = GetComponent<RotateSteady>();
		if (rotate != null) {
			rotate.axis = axis;
			rotate.turnRate = degreesPerSecond;
		}
	}
}
