using UnityEngine;
using System.Collections.Generic;

// An artificial gravity cylinder that spins on the y axis. It has two
// "integrated" hemispherical end caps which are part of the same game object but
// are built as a separate mesh.
// The "livable area" of the cylinder accounts for ground thickness, and it doesn't
// count the area near the ends that is too close to the axis of rotation.
public class HabPartCylinder : HabPart {
	
	#region fields

	// a mesh building script on the game object
	public CylinderMesh cylinder;

	// the integrated endcaps, usually two halves of a hemisphere, though they might
	// be two hemispheres or even two cones. The zero index is toward +Y.
	public GameObject[] endcaps;

	// scale on the Y axis of the end caps. 1 (the default) means that they are hemispheres
	// with radius exactly equal to the main cylinder. 0 means no end cap,
	// -1 means infinite spheres in the +Y direction, and more negative still means
	// cones that taper into the interior. Values beyond +/-1 mean conical shapes that
	// bulge or taper outside the cylinder radius.
	public float endcapScale = 1f;

	#endregion

	#region interface

	public override string TypeName { get { return "Cylinder"; } }
	public override bool IsHabModule () { return true; }

	public override float SkirtRadius () { return cylinder.radius; }	

	// floor area to allocate to water
	public override float WaterBaseRadius() { return cylinder.radius; }

	#endregion

	#region implementation

	protected override void CreateGeometry (Material mat) {
		GameObject o = new GameObject();
		o.name = "Cylinder";
		cylinder = o.AddComponent<CylinderMesh>();
		o.transform.parent = transform;
		o.GetComponent<Renderer>().material = mat;
        o.AddComponent<MeshCollider>();

        endcaps = new GameObject[2];
		CreateEndcaps();
	}

	private void CreateEndcaps () {
        for (int i = 0; i < 2; ++i) {
            if (endcaps[i] != null)
                Destroy(endcaps[i]);
            endcaps[i] = CreateEndcap();
        }
		endcaps[1].transform.Rotate(180f, 0f, 0f);
	}

	GameObject CreateEndcap () {

		Color color = cylinder.GetComponent<Renderer>().material.color;
		return HabPartUtils.CreateHemisphere ("Endcap", transform, lighting == Lighting.Windows, DefaultMaterial(), WindowMaterial(), color );

	}

	public override GameObject CreateTerrain () {

		float r = cylinder.radius - soilDepth;
		Material mat = GroundMaterial();

		mat.SetFloat("_GrassRadius", r + 0.1f);
		mat.SetFloat("_SandRadius", r + 0.5f);	// grass fully covers
		float c = Mathf.Round(Geometry.Circumference(r) / 5f);
		float l = Mathf.Round(cylinder.length / 5f);
		mat.SetTextureScale ("_Grass0Tex", new Vector2(l, c));

		GameObject ground = new GameObject();
		ground.name = "Terrain (Cylinder)";

		float ci = Geometry.Circumference (r);
		int nbSides = (int) Mathf.Ceil (ci / 10f);
		
		// side of the cylinder
		GameObject side = new GameObject();
		side.name = "Ground (Cylinder)";
        side.AddComponent<MeshCollider>();
        CylinderMesh cyl = side.AddComponent<CylinderMesh>();
		side.transform.parent = ground.transform;
		side.GetComponent<Renderer>().material = mat;
		cyl.radius = r;
		cyl.length = cylinder.length;
		cyl.faceInward = true;	// we look inward
		cyl.nbSides = nbSides;
		cyl.nbRings = (int) Mathf.Ceil (cyl.length / 10f);
		cyl.UpdateGeometry();
		
		// the endcaps
		for (int i = 0; i < 2; ++i) {
			GameObject endcap = new GameObject();
            endcap.AddComponent<MeshCollider>();
			endcap.name = "Ground (Endcap)";
			HemisphereMesh hem = endcap.AddComponent<HemisphereMesh>();
			endcap.transform.parent = ground.transform;
			endcap.transform.localPosition = Vector3.up * cylinder.length * (i == 0 ? 0.5f : -0.5f);
			if (i == 1)
				endcap.transform.Rotate (180f, 0f, 0f);
			endcap.GetComponent<Renderer>().material = mat;
			hem.radius = r;
			hem.height = r * endcapScale;
			hem.faceInward = true;
			hem.nbSides = nbSides;
			hem.nbLats = (int) Mathf.Ceil(Mathf.Abs(hem.height) / 10f) + 1;
			hem.UpdateGeometry();
		}	

		// water
		float waterRadius = r + 1f;
		GameObject water = new GameObject();
		water.name = "Water";
		CylinderMesh wat = water.AddComponent<CylinderMesh>();
		water.transform.parent = ground.transform;
		water.GetComponent<Renderer>().material = Resources.Load<Material>("Materials/JSWaterMat");
		wat.radius = waterRadius;
		wat.length = cylinder.length;
		wat.faceInward = true;	// we look inward
		wat.calcTangents = true;	// needed for water ripples
		wat.nbSides = nbSides;
		wat.nbRings = (int) Mathf.Ceil (cylinder.length / 10f);
		wat.UpdateGeometry();

		return ground;
	}

	public override DimensionMap GetMapping () {
		return new CylindricalMap (cylinder.radius, cylinder.length);
	}
	
	protected override List<Vector3> LocalAttachmentPoints () {
		List<Vector3> points = new List<Vector3>();
		points.Add (new Vector3(0f, cylinder.length * 0.5f + cylinder.radius * endcapScale, 0f));	// on axis, to +Y
		points.Add (- points[0]); // the other end
		points.Add (Vector3.zero);
		return points;
	}
	
	protected override void AddReadouts (List<Readout> readouts, HabDesigner designer) {
		Control c = new Control("ctl/geom", string.Format("Radius ({0})", TextUtils.LengthUnits(cylinder.radius)), cylinder.radius);
		c.minValue = 5f;
		c.maxValue = 1000f;
		c.Changed += delegate(object sender, System.EventArgs e) {
			cylinder.radius = (sender as Control).curValue;
			(sender as Control).title = string.Format("Radius ({0})", TextUtils.LengthUnits(cylinder.radius));
			(sender as Control).value = TextUtils.Length(cylinder.radius);
			UpdateGeometry();
			UpdateAttachedParts();
			this.Announce("UpdatePalettes", AnnouncementScope.Global, this);
		};
		readouts.Add (c);
		
		// this will interact with the radius in ways that can make min length a bit too long.
		// but it's close enough.
		c = new Control("ctl/geom", string.Format("Length ({0})", TextUtils.LengthUnits(cylinder.length)), cylinder.length);
		c.minValue = CalcMinLength();
		c.maxValue = 1000f;
		c.Changed += delegate(object sender, System.EventArgs e) {
			cylinder.length = Mathf.Max ((sender as Control).curValue, CalcMinLength());
			(sender as Control).title = string.Format("Length ({0})", TextUtils.LengthUnits(cylinder.length));
			(sender as Control).value = TextUtils.Length(cylinder.length);
			UpdateGeometry();
			this.Announce("UpdatePalettes", AnnouncementScope.Global, this);
		};
		readouts.Add (c);

		c = new Control("ctl/geom", "Endcap Scale", endcapScale);
		c.minValue = -1f;
		c.maxValue = 1f;
		c.Changed += delegate(object sender, System.EventArgs e) {
			endcapScale = (sender as Control).curValue;
			cylinder.length = Mathf.Max (cylinder.length, CalcMinLength());

			(sender as Control).value = TextUtils.Format (endcapScale);
			UpdateGeometry();
			UpdateAttachedParts();
			this.Announce("UpdatePalettes", AnnouncementScope.Global, this);
		};
		readouts.Add (c);

		Readout r = new Readout("anl/appeal", "Gravity (G)", string.Empty);
		r.update += delegate(object sender, System.EventArgs e) {
			float gravG = GAtRadius(cylinder.radius - soilDepth);
			(sender as Readout).value = TextUtils.Format (gravG);
			(sender as Readout).caution = (gravG < 0.5f || gravG > 1.1f);
		};
		r.infoButtonAction += delegate(object sender, System.EventArgs e) {
			InfoPanelStatic.Show (((Readout)sender).BoundsOnScreen, new Vector2(280f, 170f), "Artificial Gravity", "Spinning a large structure in space produces an apparent force \"outward\" from the spin axis, which feels like gravity to the people inside.");
		};
		readouts.Add (r);
		readouts.Add(HabPartUtils.LightingReadout(this, designer.analysisOrbit));
	}

	// Length must be so long that the endcaps don't overlap
	float CalcMinLength () {
		float len = 5f;
		if (endcapScale < 0f)
			len = -endcapScale * cylinder.radius * 2f + 5f;		// add 5 to give a little full-cylinder space to walk

		if (len < 5f)
			len = 5f;	// keep this minimum anyway
		else
			len = Mathf.Ceil (len / 5f) * 5f;
		return len;
	}

	protected override void UpdateGeometry () {

		bool wasEndcapsWindows = endcaps[0].transform.childCount > 0;
		bool needEndcapsWindows = (lighting == Lighting.Windows);
		if (wasEndcapsWindows != needEndcapsWindows)
			CreateEndcaps();

		endcaps[0].transform.localPosition = new Vector3(0f, cylinder.length * 0.5f, 0f);
		endcaps[1].transform.localPosition = new Vector3(0f, -cylinder.length * 0.5f, 0f);

		foreach (HemisphereMesh hem in GetComponentsInChildren<HemisphereMesh>()) {
			hem.radius = cylinder.radius;
			hem.height = cylinder.radius * endcapScale;
		}
		UpdateAttachmentsFromGeometry();
	}
	
	public override float PreferredBearingRadius () {
		if (endcapScale < 0f)
			return cylinder.radius * 0.95f;
		if (endcapScale <= 0f)
			return cylinder.radius;
		return Mathf.Lerp (cylinder.radius, cylinder.radius * 0.2f, endcapScale);
	}
	
	public override float SurfaceArea () {
		float sa = Geometry.CylinderArea(cylinder.radius, cylinder.length);
		float endcapArea;
		if (endcapScale > -0.01 && endcapScale < 0.01)
			endcapArea = 2f * Geometry.CircleArea(cylinder.radius);	// no endcap: two flat ends
		else
			endcapArea = Geometry.SpheroidArea(cylinder.radius, Mathf.Abs(cylinder.radius * endcapScale));		
		return sa + endcapArea;
	}

	public override float PressureShellThickness () {
		return Materials.Get(shellMaterial).PressureShellThickness(atmospheres, cylinder.radius);
	}



	public override float LivableArea (float maxSlope=45f, float minG=0.5f, float maxG=1.1f) {

		float liv = 0f;

		float outerRadius = cylinder.radius - soilDepth;
		float gravG = GAtRadius(outerRadius);
		if (gravG >= minG && gravG <= maxG) {
			liv += Geometry.CylinderArea (outerRadius, cylinder.length);
		}

		return liv;
	}

	public override void GetLivableGRange (out float minG, out float maxG, float maxSlope = 45) {
		minG = maxG = GAtRadius(cylinder.radius - soilDepth);	// at the soil surface, as LivableArea
	}

	public override float Volume () {
		return Geometry.CylinderVolume (cylinder.radius, cylinder.length) + Geometry.SpheroidVolume (cylinder.radius, cylinder.radius * endcapScale);
	}

	public override Vector3 MomentsOfInertia () {
		float st = TotalShieldThickness();
		float sd = TotalShieldDensity();
		Vector3 imat = Geometry.CylinderShellI(cylinder.radius, st, cylinder.length, sd, AirDensity());
		Vector3 endcapsI = Geometry.SpheroidShellI (cylinder.radius, st, cylinder.radius * Mathf.Abs (endcapScale), sd, AirDensity());
		// add the shifted part in the axial directions
		float shellLoc = 0.375f * (cylinder.radius * endcapScale);	// center of mass is this distance from the center line
		float endCenter = cylinder.length * 0.5f + shellLoc;
		float shellMass = Geometry.SpheroidVolume(cylinder.radius, cylinder.radius * endcapScale)
			- Geometry.SpheroidVolume (cylinder.radius - st, cylinder.radius * endcapScale - st);
		shellMass *= sd;
		float ishft = shellMass * endCenter * endCenter;
		endcapsI.x += ishft;
		endcapsI.z += ishft;

		return imat + endcapsI;	// endcapsI already holds both ends: a whole spheroid shell, and its whole mass shifted
	}

	public override void UpdateLightLevel (HabDesign design, Orbit orbit) {
		if (lighting != Lighting.Windows) {
			base.UpdateLightLevel (design, orbit);
			return;
		}

		float peakSolar = (orbit == null) ? 1f : Mathf.Min (orbit.PeakSunlight(), 1f);
		lightLevel = Mathf.Clamp01(0.4f * peakSolar * endcapScale);	// out the ends; windows in the endcaps only
		float leftoverLight = (peakSolar - lightLevel) / 2f;	// may overlap with *other* part though
		// to light the side of the cylinder, forget the endcaps and consider it as a disk receiving light
		lightLevel += leftoverLight * HabPartUtils.LightAtWindows (this, design, true);
		lightLevel += leftoverLight * HabPartUtils.LightAtWindows (this, design, false);

		// and scale it down on its way down the length to the end
		float floorZ = cylinder.length / 2f;
		if (endcapScale > 0f)
			floorZ += cylinder.radius * endcapScale;
		if (floorZ > cylinder.radius)
			lightLevel *= cylinder.radius / floorZ;

		lightLevel = Mathf.Clamp01(lightLevel);
	}
	
	public override bool GetWindowRadii (out float minRadius, out float maxRadius) {
		HabPartUtils.HemisphereWindowRadii (cylinder.radius, out minRadius, out maxRadius);
		return true;
	}

	public override void ApplyLightShadow (LightCalc lightCalc, bool plusYDirection) {

		// we are opaque, so partions the light into bunches
		lightCalc.ApplyShadow (0f, cylinder.radius);
	}

	#endregion

	#region save and restore
	
	protected override void AddSaveData (GRFON.GrfonCollection data) {
		base.AddSaveData (data);
		
		data["radius"] = cylinder.radius;
		data["length"] = cylinder.length;
		data["endcapScale"] = endcapScale;
	}
	
	protected override void ApplySaveData (GRFON.GrfonCollection data) {
		base.ApplySaveData (data);
		
		cylinder.radius = data.GetFloat ("radius", 100f);
		cylinder.length = data.GetFloat ("length", 100f);
		endcapScale = data.GetFloat ("endcapScale", 1f);
	}



	#endregion
}
