using UnityEngine;
using System.Collections.Generic;

public class HabPartDocks : HabExternalPart {

	const float radius = 50f;
	const float height = 40f;

	#region implementation

	public override string TypeName { get { return "Docking Ports"; } }

	protected override void CreateGeometry (Material mat) {
		GameObject prefab = Resources.Load<GameObject> ("Prefabs/DockingPorts");
		GameObject model = GameObject.Instantiate (prefab);
		model.transform.parent = transform;
	}
	
	protected override List<Vector3> LocalAttachmentPoints () {
		List<Vector3> points = new List<Vector3>();
		points.Add (new Vector3(0f, height * 0.5f, 0f));	// on axis +Y
		points.Add (new Vector3(0f, -height * 0.5f, 0f));	// on axis -Y
		return points;
	}
	
	public override float SurfaceArea () {
		return Geometry.CylinderArea(radius, height);
	}
	
	public override double BaseCost () {
		return 10000000f;			// arbitrary
	}

	public override float LivableArea (float maxSlope=45f, float minG=0.5f, float maxG=1.1f) { return 0f; }
	
	public override float Volume () {
		return Geometry.CylinderVolume (radius, height);
	}
	
	public override float PressureShellThickness () {
		return Materials.Get(shellMaterial).PressureShellThickness(atmospheres, radius);
	}

	public override float Mass () {
		return ShellMass() + AirMass() + 100000f;
	}
	
	public override bool ActsAsBearing () { return true; }

	public override Vector3 MomentsOfInertia () {
		float st = TotalShieldThickness();
		float sd = TotalShieldDensity();
		return Geometry.CylinderShellI(radius, st, height, sd, AirDensity());
	}

	// docking ports in unity space, et al
	// these are stations facing outward. 0 is for the +X dir; numbered around the ring looking toward the base *outside* end
	public int DockingPortCount () { return 8; }
	public bool DockingPort (int portNum, out Vector3 position, out Quaternion rotation) {
		float angleDeg = portNum * 45f - 5f;		// offset slightly for the radial "spar" things
		rotation = Quaternion.Euler(0f, angleDeg, 0f);
		position = rotation * new Vector3(0f, 0f, radius);			// doesn't work for parts not rotated that way
		return true;
	}

	#endregion
}
