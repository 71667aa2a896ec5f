/*
 * Describes a fixed-size power plant built from a prefab. Every figure it reports is a flat
 * constant or derives from the radius 4 and height 10 constants, and it has no controls or save
 * data of its own.
 */
using UnityEngine;
using System.Collections.Generic;

public class HabPartFusionPlant : HabExternalPart {
	const float radius = 4f;
	const float height = 10f;	// a cylinder plus 2 half-spheres

	#region implementation

	public override string TypeName { get { return "Fusion Plant"; } }

	protected override void CreateGeometry (Material mat) {
		GameObject prefab = Resources.Load<GameObject> ("Prefabs/FusionPlant");
		GameObject model = GameObject.Instantiate (prefab);
		model.transform.parent = transform;
	}
	
	protected override List<Vector3> LocalAttachmentPoints () {
		List<Vector3> points = new List<Vector3>();
		// ±5 is half the height, placing the points at the two axial ends.
		points.Add (new Vector3(0f, 5f, 0f));	// on axis +Y, the ring at the end of the cylinder
		points.Add (new Vector3(0f, -5f, 0f));
		return points;
	}
	
	public override float SurfaceArea () {
		return Geometry.CylinderArea(radius, height);
	}


	public override float LivableArea (float maxSlope=45f, float minG=0.5f, float maxG=1.1f) { return 0f; }
	
	public override float Volume () {
		return Geometry.CylinderVolume (radius, height);
	}
	
	public override float PressureShellThickness () {
		return Materials.Get(shellMaterial).PressureShellThickness(atmospheres, radius);
	}

	/// <summary>
	/// Volume is π·16·10 ≈ 502.7, so mass is about 502,655.
	/// </summary>
	public override float Mass () {
		return Volume() * 1000f;
	}

	public override double BaseCost () {
		return 100000000f;
	}
	
	public override float EnergyProduction (Orbit orbit = null) { return 250000000f; }	// 250 MW

	public override bool ActsAsBearing () { return true; }

	/// <summary>
	/// Inertia uses the constant dimensions with a density of 8000.
	/// </summary>
	public override Vector3 MomentsOfInertia () {
		return Geometry.CylinderI(radius, height, 8000f);
	}

	// override the operations budget
	public override DailyIncome IntrinsicIncome() {
		// Starts from the base budget, then lowers upkeep by 1000 and payroll by 4000.
		DailyIncome inc = base.IntrinsicIncome();
		inc.upkeep -= 1000;
		inc.payroll -= 4000;
		return inc;
	}

	#endregion

}
