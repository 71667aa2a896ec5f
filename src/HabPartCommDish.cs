/*
 * Defines a dish part whose only setting is a radius, adjusted by a designer slider and kept in
 * save data. A change rescales the whole part transform and refreshes attachment points, and
 * surface area, mass and cost all follow from that radius.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class HabPartCommDish : HabExternalPart {

	public GameObject dishModel;
	float radius = 20f;

	#region implementation

	public override string TypeName { get { return "Comm Dish"; } }

	/// <summary>
	/// A 180° turn about Y points local +Z, where the marker and the attachment point sit, toward
	/// world -Z.
	/// </summary>
	public override Quaternion DefaultOrientation () {
		return Quaternion.Euler (0f, 180f, 0f);
	}

	public override void Initialize () {
		base.Initialize ();
		UpdateAttachmentsFromGeometry ();
	}

	/// <summary>
	/// The model is the CommDish prefab plus a small cylinder marker, both parented to this part so
	/// the scale set in UpdateGeometry applies to them.
	/// </summary>
	protected override void CreateGeometry (Material mat) {
		GameObject prefab = Resources.Load<GameObject> ("Prefabs/CommDish");
		dishModel = GameObject.Instantiate (prefab);
		dishModel.transform.parent = transform;

		GameObject dot = GameObject.CreatePrimitive (PrimitiveType.Cylinder);
		dot.transform.localRotation = Quaternion.Euler (90f, 0f, 0f);
		dot.transform.localPosition = new Vector3 (0f, 0f, 0.2f);
		dot.transform.localScale = Vector3.one * 0.2f;
		dot.transform.parent = transform;
	}
	
	protected override List<Vector3> LocalAttachmentPoints () {
		List<Vector3> points = new List<Vector3>();
		points.Add (new Vector3(0f, 0f, 0.4f));		// on axis, to +Z
		return points;
	}
	
	protected override void UpdateGeometry () {
		// Scale is uniform at twice the radius, so the default 20 gives 40 on every axis.
		transform.localScale = new Vector3 (radius, radius, radius) * 2f;
		UpdateAttachmentsFromGeometry ();
	}

	protected override bool NoShieldMat (GameObject gobj) {
		return true;
	}

	protected override void NoteAttachment (HabPart otherPart) {
		UpdateGeometry ();
	}
	
	/// <summary>
	/// With radius 20 this gives π·400·1.3 ≈ 1633, so BaseCost ≈ 163,363 and Mass = 400·10 = 4000.
	/// </summary>
	public override float SurfaceArea () {
		return Geometry.CircleArea(radius) * 1.3f;
	}
	
	public override float Mass () {
		return radius * radius * 10f;
	}
	
	public override double BaseCost () {
		return SurfaceArea() * 100f;
	}
	
	protected override void AddReadouts (List<Readout> readouts, HabDesigner designer) {
		// The slider spans 2 to 100. Each change stores the radius, refreshes the text, rescales
		// the part and repositions attached parts.
		Control c = new Control("ctl/geom", string.Format("Radius ({0})", TextUtils.LengthUnits(radius)), radius);
		c.minValue = 2f;
		c.maxValue = 100f;
		c.value = TextUtils.Length(radius);
		c.Changed += delegate(object sender, System.EventArgs e) {
			Control ctl = sender as Control;
			radius = ctl.curValue;
			ctl.title = string.Format("Radius ({0})", TextUtils.LengthUnits(radius));
			ctl.value = TextUtils.Length(radius);
			UpdateGeometry();
			UpdateAttachedParts();
		};
		readouts.Add(c);
	}
	
	protected override void AddSaveData (GRFON.GrfonCollection data) {
		base.AddSaveData (data);
		
		data["radius"] = radius;
	}
	
	protected override void ApplySaveData (GRFON.GrfonCollection data) {
		base.ApplySaveData (data);
		
		// A missing key falls back to 20, the field's initial value.
		radius = data.GetFloat ("radius", 20f);
	}

	#endregion
}
