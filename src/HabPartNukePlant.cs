/*
 * Describes a fixed-size reactor built from a prefab. Its area, volume, mass and inertia derive
 * from the radius 10 and height 35 constants, while energy output and cost are flat figures.
 */
using UnityEngine;
using System.Collections.Generic;

public class HabPartNukePlant : HabExternalPart {

	const float radius = 10f;
	const float height = 35f;	// a cylinder plus 2 half-metas

	#region implementation

	public override string TypeName { get { return "Nuclear Plant"; } }

	protected override void CreateGeometry (Material mat) {
		GameObject prefab = Resources.Load<GameObject> ("Prefabs/NukePlant");
		GameObject model = GameObject.Instantiate (prefab);
		model.transform.parent = transform;
	}
	
	protected override List<Vector3> LocalAttachmentPoints () {
		List<Vector3> points = new List<Vector3>();
		// ±17.5 is half the height, placing the attachment points at the two axial ends.
		points.Add (new Vector3(0f, 17.5f, 0f));	// on axis +Y, the rings at the end of the cylinders
		points.Add (new Vector3(0f, -17.5f, 0f));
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
	/// Volume is π·100·35 ≈ 10,996, which times 5000 gives a mass of about 54,977,871.
	/// </summary>
	public override float Mass () {
		return Volume() * 5000f;
	}


	public override double BaseCost () {
		return 1000000000f;		// 1 billion for these we ignore shielding
	}
	
	/// <summary>
	/// Output is the same for any orbit passed, including null.
	/// </summary>
	public override float EnergyProduction (Orbit orbit = null) { return 250000000f; }	// 250 MW

	public override bool ActsAsBearing () { return true; }

	public override Vector3 MomentsOfInertia () {
		return Geometry.CylinderI(radius, height, 8000f);
	}
	
	// override the operations budget
	public override DailyIncome IntrinsicIncome() {
		// Applies the same change as the fusion plant: upkeep lowered by 1000 and payroll by 4000
		// from the base budget.
		DailyIncome inc = base.IntrinsicIncome();
		inc.upkeep -= 1000;
		inc.payroll -= 4000;
		return inc;
	}

	#endregion
}
