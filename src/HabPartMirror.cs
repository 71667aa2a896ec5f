/*
 * Models an annular mirror on a post. Its inner radius, outer radius and facing side come from
 * designer controls and are kept in save data. UpdateGeometry pushes the radii into the prefab's
 * ring meshes, orients the model and resizes the post, and the post's scale in turn defines the
 * attachment points. The radii also drive area, mass and cost, and lighting projects them by sin
 * 45° to light or shade a band.
 */
using UnityEngine;
using System.Collections.Generic;

public class HabPartMirror : HabExternalPart {

	public float outerRadius = 200f;
	public float innerRadius = 50f;
	public bool facePlusY = false;		// otherwise -Y

	GameObject model;
	GameObject post;

	/// <summary>
	/// sin 45° turns a radius on the tilted mirror into a post half-length.
	/// </summary>
	const float sin45 = 0.707107f;

	public override string TypeName { get { return "Mirror"; } }

	protected override void CreateGeometry (Material mat) {
		GameObject prefab = Resources.Load<GameObject> ("Prefabs/Mirror");
		model = GameObject.Instantiate (prefab);
		model.transform.SetParent (transform, false);

		post = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
		post.transform.SetParent(transform, false);
		// This is only the initial height; UpdateGeometry adds 20 to it.
		post.transform.localScale = new Vector3 (10f, outerRadius * sin45, 10f);
	}

	protected override List<Vector3> LocalAttachmentPoints () {
		List<Vector3> points = new List<Vector3>();
		// Unity's cylinder primitive is 2 units tall, so ±localScale.y are the post's ends. They
		// follow whatever scale was set last.
		points.Add (Vector3.up * post.transform.localScale.y);	// ends of the post
		points.Add (-Vector3.up * post.transform.localScale.y);
		return points;
	}

	protected override void UpdateGeometry () {
		foreach (DiscRingMesh ring in model.GetComponentsInChildren<DiscRingMesh>()) {
			// The model's own ring takes the exact radii. Child rings are 1 larger outside and 1
			// smaller at the hole, e.g. 201 and 49 for the defaults.
			if (ring.gameObject == model) {
				ring.outerRadius = outerRadius;
				ring.holeRadius = innerRadius;
			} else {
				ring.outerRadius = outerRadius + 1f;
				ring.holeRadius = innerRadius - 1f;
			}
		}

		// This sets the world rotation, so the facing ignores how the part itself is turned.
		if (facePlusY)
			model.transform.rotation = Quaternion.Euler (45f, 270f, 0f);	// +Y
		else
			model.transform.rotation = Quaternion.Euler (315f, 270f, 180f);	// -Y

		post.transform.localScale = new Vector3 (10f, outerRadius * sin45 + 20f, 10f);
		UpdateAttachmentsFromGeometry();
	}

	protected override bool NoShieldMat (GameObject gobj) {
		return true;
	}

	public override float SurfaceArea () {
		// Counts the annulus for both faces. The defaults give π(40000−2500)·2 ≈ 235,619, so mass
		// ≈ 612,610 and cost ≈ 589,049.
		return (Geometry.CircleArea (outerRadius) - Geometry.CircleArea (innerRadius)) * 2f;
	}

	public override float Mass () {
		return SurfaceArea() * 2.6f;		// 0.35 mm thick and 9000 g/m^3
	}

	public override double BaseCost () {
		return SurfaceArea() * 2.5f;		// 0.35 mm of aluminized mylar needs something like 2.5 g/m^2 with a radius only a few thousand m
	}

	protected override void AddReadouts (List<Readout> readouts, HabDesigner designer) {
		Control c = new Control("ctl/geom", string.Format("Outer Radius ({0})", TextUtils.LengthUnits(outerRadius)), outerRadius);
		c.minValue = 50f;
		c.maxValue = 1000f;
		c.value = TextUtils.Length(outerRadius);
		c.Changed += delegate(object sender, System.EventArgs e) {
			Control ctl = sender as Control;
			// Keeps the outer radius at least 10 above the hole. With a hole of 50, dragging to 40
			// yields 60, which is written back so the slider shows it.
			outerRadius = Mathf.Max(ctl.curValue, innerRadius + 10f);
			ctl.curValue = outerRadius;
			ctl.title = string.Format("Outer Radius ({0})", TextUtils.LengthUnits(outerRadius));
			ctl.value = TextUtils.Length(outerRadius);
			UpdateGeometry();
			UpdateAttachedParts();
		};
		readouts.Add(c);
		
		c = new Control("ctl/geom", string.Format("Hole Radius ({0})", TextUtils.LengthUnits(innerRadius)), innerRadius);
		c.minValue = 20f;
		c.maxValue = 1000f;
		c.value = TextUtils.Length(innerRadius);
		c.Changed += delegate(object sender, System.EventArgs e) {
			Control ctl = sender as Control;
			// Applies the matching rule to the hole, keeping it at most 10 below the outer radius.
			innerRadius = Mathf.Min(ctl.curValue, outerRadius - 10f);
			ctl.curValue = innerRadius;
			ctl.title = string.Format("Hole Radius ({0})", TextUtils.LengthUnits(innerRadius));
			ctl.value = TextUtils.Length(innerRadius);
			UpdateGeometry();
			UpdateAttachedParts();
		};
		readouts.Add(c);
		
		// next, a control to let you flip the face of the mirror
		CustomReadout cr = new CustomReadout("ctl/geom", "Facing", string.Empty);
		cr.height = 60f;
		cr.draw += delegate(object sender, DrawArgs e) {
			GUIStyle buttonStyle = GUI.skin.FindStyle ("Bevel Button");
			Rect chooserRect = new Rect(e.bounds.xMin + 10f, e.bounds.yMin + 10f, (e.bounds.width - 20f) / 2f, 24f);
			if (GUI.Toggle (chooserRect, facePlusY, "+Y", buttonStyle)) {
				// Acts only on a change, so redrawing the selected button doesn't rebuild the
				// geometry.
				if (!facePlusY) {
					facePlusY = true;
					UpdateGeometry();
				}
			}
			chooserRect.x += chooserRect.width;
			if (GUI.Toggle (chooserRect, !facePlusY, "-Y", buttonStyle)) {
				if (facePlusY) {
					facePlusY = false;
					UpdateGeometry();
				}
			}
		};		
		readouts.Add(cr);
		
	}
	
	// used by OuterCylinderFilter, the mirror casts light/shadow over an external band
	public override void ApplyLightShadow (LightCalc lightCalc, bool plusYDirection) {
		float sin45 = Mathf.Sin (Mathf.PI * 0.25f);
		// Projects the band radii by sin 45°; the defaults give about 35.4 to 141.4.
		float minRadius = innerRadius * sin45;
		float maxRadius = outerRadius * sin45;
		
		// facePlusY is based on which way the mirror actually faces, not on whether the sun is actually above the mirror
		if (facePlusY == plusYDirection)
			lightCalc.ApplyLight (minRadius, maxRadius);
		else 
			lightCalc.ApplyShadow (minRadius, maxRadius);
	}


	#region save and restore

	protected override void AddSaveData (GRFON.GrfonCollection data) {
		base.AddSaveData (data);
		
		data["outerRadius"] = outerRadius;
		data["innerRadius"] = innerRadius;
		// Stored as 1 or 0 and read back as non-zero. A missing key gives 0, meaning -Y.
		data["facePlusY"] = facePlusY ? 1 : 0;
	}
	
	protected override void ApplySaveData (GRFON.GrfonCollection data) {
		base.ApplySaveData (data);
		
		outerRadius = data.GetFloat ("outerRadius", 200f);
		innerRadius = data.GetFloat ("innerRadius", 50f);
		facePlusY = (data.GetInt("facePlusY", 0) != 0);
	}

	#endregion
}
