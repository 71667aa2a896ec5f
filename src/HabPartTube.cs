/*
 * Builds a straight cylindrical tube part that can be resized and laid along any of the three
 * axes, and is never counted as a hab module. CreateGeometry adds a unit primitive cylinder, and
 * UpdateGeometry then scales and rotates the part's own transform from length, radius and axis.
 * The side-panel controls write those three fields and call UpdateGeometry again. The area,
 * volume, shell and inertia figures are computed from the same fields, and the fields are saved
 * and loaded by key.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class HabPartTube : HabPart
{

	float length = 100.0f;
	float radius = 10.0f;
	int axis = 1; // 0 = x, 1 = y, 2 = z

	public HabPartTube()
	{
	}
	
	public override string TypeName { get => "Tube"; }

	public override bool IsHabModule()
	{
		return false;
	}

	// physically create the part in the scene
	protected override void CreateGeometry(Material mat)
	{
		// Unity's primitive cylinder is 2 units tall along its local Y and 1 unit wide, so it is
		// left unscaled and UpdateGeometry scales the parent transform instead.
		var obj = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
		obj.transform.parent = transform;
		obj.GetComponent<Renderer>().material = mat;
	}

	protected override List<Vector3> LocalAttachmentPoints()
	{
		// These points are in the primitive's unit coordinates: ±1 on Y is at a flat end cap, and
		// ±0.5 on X or Z is on the curved side.
		var points = new List<Vector3>();
		// right end
		points.Add(new Vector3(0.5f, 0, 0));
		// left end
		points.Add(new Vector3(-0.5f, 0, 0));
		// top
		points.Add(new Vector3(0f, 1, 0));
		// bottom
		points.Add(new Vector3(0f, -1, 0));
		// near side
		points.Add(new Vector3(0, 0, 0.5f));
		// far side
		points.Add(new Vector3(0, 0, -0.5f));
		return points;
	}

	// add readouts to the side panel
	protected override void AddReadouts(List<Readout> readouts, HabDesigner designer)
	{
		// hab size
		var geomCat = "ctl/geom";

		// height
		Control h = new Control(geomCat, "Length (" + TextUtils.LengthUnits(length) + ")", length);
		h.minValue = 1;
		h.maxValue = 1000;
		// Each change reads the slider value, refreshes the label's units and text, and rebuilds
		// the tube.
		h.Changed += delegate (object sender, System.EventArgs e)
		{
			length = (sender as Control).curValue;
			(sender as Control).title = "Length (" + TextUtils.LengthUnits(length) + ")";
			(sender as Control).value = TextUtils.Length(length);
			UpdateGeometry();
		};
		readouts.Add(h);

		// radius
		Control r = new Control(geomCat, "Radius (" + TextUtils.LengthUnits(radius) + ")", radius);
		r.minValue = 1;
		r.maxValue = 100;
		r.Changed += delegate (object sender, System.EventArgs e)
		{
			radius = (sender as Control).curValue;
			(sender as Control).title = "Radius (" + TextUtils.LengthUnits(radius) + ")";
			(sender as Control).value = TextUtils.Length(radius);
			UpdateGeometry();
		};
		readouts.Add(r);

		// axis
		// fancy, since it's a group of toggles
		var topCat = "ctl/geom";
		CustomReadout c = new CustomReadout(topCat, "Orientation", string.Empty);
		c.height = 60;
		c.draw += delegate (object sender, DrawArgs e) {

			GUIStyle toggleStyle = GUI.skin.FindStyle("Bevel Button");
			// The row is split into three equal buttons, each (width − 20) / 3 wide, and each
			// button is shifted right by one width.
			Rect optRect = new Rect(e.bounds.xMin + 10, e.bounds.yMin + 10, (e.bounds.width - 20) / 3, 24);
			// x
			bool x = GUI.Toggle(optRect, axis == 0, "X", toggleStyle);
			// This draw handler runs on every GUI pass, so geometry is rebuilt only when a press
			// selects a different axis.
			if (x && axis != 0)
			{
				axis = 0;
				UpdateGeometry();
			}
			// y
			optRect.x += optRect.width;
			bool y = GUI.Toggle(optRect, axis == 1, "Y", toggleStyle);
			if (y && axis != 1)
			{
				axis = 1;
				UpdateGeometry();
			}
			// z
			optRect.x += optRect.width;
			bool z = GUI.Toggle(optRect, axis == 2, "Z", toggleStyle);
			if (z && axis != 2)
			{
				axis = 2;
				UpdateGeometry();
			}
		};
		readouts.Add(c);
	}

	// update after any geometry changed
	protected override void UpdateGeometry()
	{
		// Y is halved because the primitive is 2 units tall. For example, radius 10 and length 100
		// give a scale of (20, 50, 20), which makes a tube 20 across and 100 long.
		transform.localScale = new Vector3(radius * 2, length * 0.5f, radius * 2);
		switch (axis)
		{
			// Turning 90° about Z lays the cylinder's Y axis along X, and turning 90° about X lays
			// it along Z. An axis value outside 0–2 leaves the current rotation unchanged.
			case 0: transform.localRotation = Quaternion.Euler(0, 0, 90); break;
			case 1: transform.localRotation = Quaternion.identity; break;
			case 2: transform.localRotation = Quaternion.Euler(90, 0, 0); break;
		}
		UpdateAttachmentsFromGeometry();
	}

	// tubes act as bearings for up/down/left/right attachments
	public override bool ActsAsBearing()
	{
		return true;
	}

	public override float SurfaceArea()
	{
		return Geometry.CylinderArea(radius, length);
	}

	public override float PressureShellThickness()
	{
		return Materials.Get(shellMaterial).PressureShellThickness(atmospheres, radius);
	}

	/// <summary>
	/// Always returns zero, whatever slope or G limits are passed in.
	/// </summary>
	public override float LivableArea(float maxSlope = 45f, float minG = 0.5f, float maxG = 1.1f)
	{
		// not ever livable, but this could change if width can be specified
		return 0;
	}

	public override float Volume()
	{
		return Geometry.CylinderVolume(radius, length);
	}

	public override Vector3 MomentsOfInertia()
	{
		float shieldThickness = TotalShieldThickness();
		float shieldDensity = TotalShieldDensity();
		Vector3 i = Geometry.CylinderShellI(radius, shieldThickness, length, shieldDensity, AirDensity());
		// the tube's own axis is y; laid along x or z, that moment moves to that axis
		if (axis == 0) return new Vector3(i.y, i.x, i.z);
		if (axis == 2) return new Vector3(i.x, i.z, i.y);
		return i;
	}

	// save data
	protected override void AddSaveData(GRFON.GrfonCollection data)
	{
		base.AddSaveData(data);
		data["radius"] = radius;
		data["length"] = length;
		data["axis"] = axis;
	}

	// do load
	protected override void ApplySaveData(GRFON.GrfonCollection data)
	{
		base.ApplySaveData(data);
		// These defaults match the field initializers, so a save without these keys loads the same
		// tube a new part starts with.
		radius = data.GetFloat("radius", 10);
		length = data.GetFloat("length", 100);
		axis = data.GetInt("axis", 1);
	}
}
