using UnityEngine;
using System.Collections.Generic;

public class HabPartTorus : HabPart
{
	// parameters / geometry
	float majorRadius = 200;
	float minorRadius = 25;
	float hubRadius = 10;
	float spokeRadius = 3;
	int numSpokes = 4;
	GameObject hub;
	GameObject spokes;
	GameObject torus;
	
	bool mirrorsFaceUp = true; // false: mirror faces -Y and you see it in the -Y bearing

	// light shade used for light calcs
	SecondaryMirror secondaryMirror;

	public HabPartTorus()
	{
	}

	public override string TypeName { get => "Torus"; }


	public override bool IsHabModule()
	{
		return true;
	}

	public override float SkirtRadius()
	{
		return majorRadius + minorRadius;
	}

	public override float WaterBaseRadius() => majorRadius + minorRadius;

	// physically create the part in the scene
	protected override void CreateGeometry(Material mat)
	{
		CreateTorus(mat, Color.white);

		// add hub
		hub = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
		hub.name = "Hub";
		hub.transform.parent = transform;
		hub.GetComponent<Renderer>().material = mat;
		Destroy(hub.GetComponent<CapsuleCollider>());
		var hubCollider = hub.AddComponent<MeshCollider>();
		hubCollider.convex = true;
	}

	void CreateTorus(Material mat, Color color)
	{
		// don't create multiple torii
		if (torus != null) Destroy(torus);

		torus = new GameObject();
		torus.name = "Torus";
		torus.transform.SetParent(transform, false);

		if (lighting == Lighting.Windows)
		{
			// set up a bit differently if it has a window mesh
			// "main" torus part
			GameObject mainPart = new GameObject();
			mainPart.name = "MainTorus";
			mainPart.transform.SetParent(torus.transform, false);
			var mainMesh = mainPart.AddComponent<TorusMesh>();
			mainMesh.minSideAngle = 30;
			mainMesh.maxSideAngle = 330;

			mainPart.GetComponent<Renderer>().material = mat;
			mainPart.GetComponent<Renderer>().material.color = color;
			mainPart.AddComponent<MeshCollider>();

			// windows part
			GameObject windowPart = new GameObject();
			windowPart.name = "Windows";
			windowPart.transform.SetParent(torus.transform, false);
			var windowMesh = windowPart.AddComponent<TorusMesh>();
			windowMesh.minSideAngle = 330;
			windowMesh.maxSideAngle = 390; // this goes "around" to get the seam region
			windowMesh.nbSides = 8;

			windowPart.GetComponent<Renderer>().material = WindowMaterial();
			windowPart.AddComponent<MeshCollider>();
			windowPart.layer = HabPartUtils.windowLayer;


			// add secondary mirror group
			if (secondaryMirror == null)
			{
				GameObject mirrors = (GameObject)Resources.Load("Prefabs/SecondaryMirrors");
				GameObject mirrorsInst = GameObject.Instantiate(mirrors);
				mirrorsInst.transform.SetParent(transform, false);
				secondaryMirror = mirrorsInst.GetComponent<SecondaryMirror>();
			}
		}
		else
		{
			torus.AddComponent<TorusMesh>();
			torus.GetComponent<Renderer>().material = mat;
			torus.GetComponent<Renderer>().material.color = color;
			torus.AddComponent<MeshCollider>();
			
			if (secondaryMirror != null)
			{
				Destroy(secondaryMirror.gameObject);
				secondaryMirror = null;
			}
		}
	}

	// replaces default terrain within the torus
	public override GameObject CreateTerrain()
	{
		// generate the ground
		float groundRadius = majorRadius + minorRadius * 0.95f;
		float groundCirc = Geometry.Circumference(majorRadius);
		float groundCrossSecCirc = Geometry.Circumference(minorRadius);

		Material mat = GroundMaterial();
		mat.SetFloat("_GrassRadius", groundRadius + 0.1f);
		mat.SetFloat("_SandRadius", groundRadius + 0.5f);

		// set tex and water textures to be roughly square
		float groundTexY = Mathf.Round(Geometry.Circumference(groundRadius) / 5f);
		float waterTexY = Mathf.Round(groundCrossSecCirc / 5f);
		mat.SetTextureScale("_Grass0Tex", new Vector2(waterTexY, groundTexY));


		var terrain = new GameObject();
		terrain.name = "Terrain (Torus)";

		var ground = new GameObject();
		ground.name = "Ground (Torus)";
		ground.AddComponent<MeshCollider>();
		var groundMesh = ground.AddComponent<TorusMesh>();
		ground.transform.parent = terrain.transform;
		ground.GetComponent<Renderer>().material = mat;
		groundMesh.faceInward = true;
		groundMesh.radius1 = majorRadius;
		groundMesh.radius2 = minorRadius;
		groundMesh.nbRadSeg = (int)Mathf.Ceil(groundCirc / 10f);
		groundMesh.nbSides = (int)Mathf.Ceil(groundCrossSecCirc / 10f);
		groundMesh.UpdateGeometry();

		// generate the water plane
		float waterRadius = groundRadius + 1;
		var water = new GameObject();
		water.name = "Water";
		var waterMesh = water.AddComponent<CylinderMesh>();
		water.transform.parent = terrain.transform;
		water.GetComponent<Renderer>().material = Resources.Load<Material>("Materials/JSWaterMat");
		waterMesh.radius = waterRadius;
		waterMesh.length = minorRadius * 0.707107f * 2f;
		waterMesh.faceInward = true;
		waterMesh.calcTangents = true;
		waterMesh.nbSides = groundMesh.nbRadSeg; // matches ground
		waterMesh.nbRings = (int)Mathf.Ceil(waterMesh.length / 10f);
		waterMesh.UpdateGeometry();

		return terrain;
	}

	public override DimensionMap GetMapping()
	{
		return new ToroidalMap(majorRadius, minorRadius);
	}


	protected override List<Vector3> LocalAttachmentPoints()
	{
		return new List<Vector3>(){
				new Vector3 (0f, minorRadius, 0f),
				new Vector3 (0f, -minorRadius, 0f),
				Vector3.zero
			};
	}

	// add readouts to the side panel
	protected override void AddReadouts(List<Readout> readouts, HabDesigner designer)
	{
		// hab size
		var geomCat = "ctl/geom";

		// major radius
		Control r = new Control(geomCat, "Major Rad. (" + TextUtils.LengthUnits(majorRadius) + ")", majorRadius);
		r.minValue = minorRadius + 1;
		r.maxValue = 1000;
		r.value = TextUtils.Length(majorRadius);
		r.Changed += (sender, e) => {
			
			majorRadius = (sender as Control).curValue;
			minorRadius = Mathf.Min(majorRadius, minorRadius);
			// ensure hub is still smaller than the hole
			if (hubRadius > majorRadius - minorRadius - 1)
			{
				hubRadius = majorRadius - minorRadius - 1;
			}
			(sender as Control).title = "Major Rad. (" + TextUtils.LengthUnits(majorRadius) + ")";
			(sender as Control).value = TextUtils.Length(majorRadius);
			UpdateGeometry();
			UpdateAttachedParts();
			this.Announce("UpdatePalettes", AnnouncementScope.Global, this);
		};
		readouts.Add(r);

		// minor radius
		r = new Control(geomCat, "Minor Rad. (" + TextUtils.LengthUnits(minorRadius) + ")", minorRadius);
		r.minValue = 1;
		r.maxValue = majorRadius - 1;
		r.value = TextUtils.Length(minorRadius);
		r.Changed += (sender, e) => {
			
			minorRadius = (sender as Control).curValue;
			if (spokeRadius > minorRadius) spokeRadius = minorRadius;
			// ensure hub is still smaller than the hole
			if (hubRadius > majorRadius - minorRadius - 1)
			{
				hubRadius = majorRadius - minorRadius - 1;
			}
			(sender as Control).title = "Minor Rad. (" + TextUtils.LengthUnits(minorRadius) + ")";
			(sender as Control).value = TextUtils.Length(minorRadius);
			UpdateGeometry();
			UpdateAttachedParts();
			this.Announce("UpdatePalettes", AnnouncementScope.Global, this);
		};
		readouts.Add(r);

		// hub radius
		r = new Control(geomCat, "Hub Rad. (" + TextUtils.LengthUnits(hubRadius) + ")", hubRadius);
		r.minValue = 1;
		r.maxValue = majorRadius - minorRadius - 1;
		r.value = TextUtils.Length(hubRadius);
		r.Changed += (sender, e) => {
			 
			hubRadius = (sender as Control).curValue;
			(sender as Control).title = "Hub Rad. (" + TextUtils.LengthUnits(hubRadius) + ")";
			(sender as Control).value = TextUtils.Length(hubRadius);
			UpdateGeometry();
			UpdateAttachedParts();
			this.Announce("UpdatePalettes", AnnouncementScope.Global, this);
		};
		readouts.Add(r);


		// number of spokes
		r = new Control(geomCat, "Spokes", numSpokes);
		r.minValue = 2;
		r.maxValue = 10;
		r.value = "" + numSpokes;
		r.Changed += (sender, e) => {
			
			numSpokes = (int)(sender as Control).curValue;
			(sender as Control).value = "" + numSpokes;
			UpdateGeometry();
		};
		readouts.Add(r);

		// spoke radius
		r = new Control(geomCat, "Spoke Rad. (" + TextUtils.LengthUnits(spokeRadius) + ")", spokeRadius);
		r.minValue = 1;
		r.maxValue = minorRadius;
		r.value = TextUtils.Length(spokeRadius);
		r.Changed += (sender, e) => {
			
			spokeRadius = (sender as Control).curValue;
			(sender as Control).title = "Spoke Rad. (" + TextUtils.LengthUnits(spokeRadius) + ")";
			(sender as Control).value = TextUtils.Length(spokeRadius);
			UpdateGeometry();
			this.Announce("UpdatePalettes", AnnouncementScope.Global, this);
		};
		readouts.Add(r);



		// mirror orientation for window configs
		if (lighting == Lighting.Windows)
		{
			// fancy, since it's a group of toggles
			CustomReadout orientReadout = new CustomReadout("ctl/use", "Mirrors Facing", string.Empty);

			orientReadout.height = 60;
			orientReadout.draw += (sender, e) => {

				GUIStyle toggleStyle = GUI.skin.FindStyle("Bevel Button");
				Rect optRect = new Rect(e.bounds.xMin + 10, e.bounds.yMin + 10, (e.bounds.width - 20) / 2, 24);
				// "up" option
				bool up = GUI.Toggle(optRect, mirrorsFaceUp, "+Y", toggleStyle);
				if (up && !mirrorsFaceUp)
				{
					mirrorsFaceUp = true;
					UpdateGeometry();
					this.Announce("UpdatePalettes", AnnouncementScope.Global, this);
				}

				// "down" option
				optRect.x += optRect.width;
				bool down = GUI.Toggle(optRect, !mirrorsFaceUp, "-Y", toggleStyle);
				if (down && mirrorsFaceUp)
				{
					mirrorsFaceUp = false;
					UpdateGeometry();
					this.Announce("UpdatePalettes", AnnouncementScope.Global, this);
				}
			};

			readouts.Add(orientReadout);
		}

		// max G
		var gReadout = new Readout("anl/appeal", "Max G", string.Empty);
		gReadout.update += (sender, e) => {
			float maxG = GAtRadius(majorRadius + minorRadius - soilDepth);
			(sender as Readout).value = TextUtils.Format(maxG);
			(sender as Readout).caution = (maxG < 0.5f || maxG > 1.1f);
		};
		gReadout.infoButtonAction += (sender, e) => {
			InfoPanelStatic.Show((sender as Readout).BoundsOnScreen, new Vector2(280, 170),
				"Artificial Gravity", "Spinning a large structure in space produces an apparent force \"outward\" from the spin axis, which feels like gravity to the people inside.");
		};
		readouts.Add(gReadout);

		// min G
		gReadout = new Readout("anl/appeal", "Min G (Rim)", string.Empty);
		gReadout.update += (sender, e) => {
			float minG = GAtRadius(majorRadius);
			(sender as Readout).value = TextUtils.Format(minG);
			(sender as Readout).caution = (minG < 0.5f || minG > 1.1f);
		};
		gReadout.infoButtonAction += (sender, e) => {
			InfoPanelStatic.Show((sender as Readout).BoundsOnScreen, new Vector2(280, 170),
				"Artificial Gravity", "Spinning a large structure in space produces an apparent force \"outward\" from the spin axis, which feels like gravity to the people inside.");
		};
		readouts.Add(gReadout);

		readouts.Add(HabPartUtils.LightingReadout(this, designer.analysisOrbit));
	}

	// update after any geometry changed
	protected override void UpdateGeometry()
	{
		// temp save hub color
		Color c = hub.GetComponent<Renderer>().material.color;

		// recreate torus if switching lighting methods
		bool hasMesh = torus.transform.childCount > 0;
		bool needsMesh = lighting == Lighting.Windows;
		if (hasMesh != needsMesh) CreateTorus(DefaultMaterial(), c);


		// create / update spokes
		if (spokes) Destroy(spokes);
		spokes = new GameObject();
		spokes.name = "spokes";
		Material tempMetalMat = Skins.instance.metalMat;
		for (int i = 0; i < numSpokes; i++)
		{
			GameObject spoke = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
			spoke.transform.parent = spokes.transform;
			spoke.name = "spoke " + (i);

			// scale and locate
			spoke.transform.localScale = new Vector3(spokeRadius * 2, majorRadius / 2, spokeRadius * 2);
			float angle = 360f / numSpokes * i;
			spoke.transform.rotation = Quaternion.Euler(90f, angle, 0f);
			spoke.transform.Translate(0, majorRadius / 2, 0f);
			spoke.GetComponent<Renderer>().material = tempMetalMat;
		}
		spokes.transform.parent = transform;
		spokes.transform.localPosition = Vector3.zero;
		this.Announce("CheckTint", AnnouncementScope.Global, this);


		// update torus
		foreach (var mesh in torus.GetComponentsInChildren<TorusMesh>())
		{
			mesh.radius1 = majorRadius;
			mesh.radius2 = minorRadius;
		}


		// update hub
		hub.transform.localScale = new Vector3(hubRadius * 2, minorRadius, hubRadius * 2);


		// update secondary mirror - it's a child of the hab, so no need to translate
		if (secondaryMirror != null)
		{
			// desired mirror radius
			secondaryMirror.radius = (hubRadius + (((majorRadius - minorRadius) - hubRadius)) / 2);

			// desired width (height on the torus...)
			secondaryMirror.height = minorRadius * 0.8f;
			// mirror orientation
			secondaryMirror.transform.localRotation = Quaternion.Euler((mirrorsFaceUp ? 0 : 180), 0, 0);
		}

		UpdateAttachmentsFromGeometry();
	}

	// don't shield things like light mirrors, spokes, exhaust nozzles
	protected override bool NoShieldMat(GameObject gobj)
	{
		if (gobj.name.StartsWith("spoke ")) return true;
		else if (secondaryMirror != null && secondaryMirror.gameObject.Contains (gobj)) return true;
		// default to the base method
		return base.NoShieldMat(gobj);
	}


	// attachments - defaults to the base class with a hub
	public override float PreferredBearingRadius()
	{
		return hubRadius;
	}

	// geometric calculations

	public override float SurfaceArea()
	{
		float area = Geometry.TorusArea(majorRadius, minorRadius);
		area += Geometry.CylinderArea(hubRadius, minorRadius * 2) + 2 * Geometry.CircleArea(hubRadius);	// the hub is 2 * minorRadius long
		float spokeLen = majorRadius - minorRadius - hubRadius; // between outer and hub
		area += numSpokes * Geometry.CylinderArea(spokeRadius, spokeLen);
		return area;
	}

	public override float PressureShellThickness()
	{
		// use minor radius - length across is 2*major+2*minor, circumferences would overestimate shell per length by roughly majorRadius / minorRadius times
		return Materials.Get(shellMaterial).PressureShellThickness(atmospheres, minorRadius);
	}

	public override float LivableArea(float maxSlope = 45f, float minG = 0.5f, float maxG = 1.1f)
	{
		// livable radius is treated locally around latitude
		// also not considering the end caps

		// should yield no area when...
		// ... min G is above edge g-force, or
		// ... min G requires going above the overall radius

		// inner radius -> G must not exceed range
		float maxRadius = RadiusAtG(maxG);
		if (maxRadius < majorRadius) return 0f;

		// also the surface must be high enough for soil depth
		float innerRadius = majorRadius + minorRadius - soilDepth;
		float innerG = GAtRadius(innerRadius);
		if (innerG < minG) return 0f;


		float livableRadius = minorRadius - soilDepth;
		// must be livable inside
		if (livableRadius <= 0) return 0f;
		// determine how far on the curve to check
		// dist along axis to give 45 degree slope
		// default to min G
		float sideDistMax = Geometry.SphereLatitudeToDistAlongAxis(livableRadius, maxSlope);
		float minDist = sideDistMax;
        
		// might extend past the minor radius circle
		// use trig to determine x at innerRadius - majorRadius would be circle y
		float minG_x = RadiusAtG(minG);
		if (minG_x > majorRadius)
		{
			float circleCheckX = Geometry.XAtSphereRadius(livableRadius, minG_x - majorRadius);
			minDist = Mathf.Min(minDist, circleCheckX);
		}

		// max only matters if it's less than the default distance
		float sideDistMin = 0;
		if (innerG > maxG)
		{
			// if innerG is too big, use the max radius to find the needed distance along (latitude) arc
			sideDistMin = Geometry.XAtSphereRadius(livableRadius, maxRadius - majorRadius);
		}

		// convert to latitude
		// assume circle center is at 0, and minor radius is 1
		// so x coord is distance along the axis
		float latMax = Geometry.DistAlongAxisToLatitude (livableRadius, sideDistMin);
		float latMin = Geometry.DistAlongAxisToLatitude (livableRadius, minDist);

		// determine arc length between latitudes
		float arcLength = livableRadius * Mathf.Abs (latMax - latMin) * Mathf.Deg2Rad * 2;

		// determine radius for creating a cylinder
		float radMax = majorRadius + minorRadius * Mathf.Cos(latMax * Mathf.Deg2Rad);
		float radMin = majorRadius + minorRadius * Mathf.Cos(latMin * Mathf.Deg2Rad);
		float avgRad = (radMax + radMin) / 2;

		return Geometry.CylinderArea(avgRad, arcLength);
	}

	public override void GetLivableGRange(out float minG, out float maxG, float maxSlope = 45f)
	{
		minG = 0;
		maxG = 0;
		// need soil depth buffer
		float livableRadius = minorRadius - soilDepth;
		float innerRadius = majorRadius + livableRadius; // outerRadius of soil

		// find max G
		maxG = GAtRadius(innerRadius);

		// find minimum G
		// use planet slope algorithms to find min G
		float dist2axis = Geometry.SphereLatitudeToDistToAxis(livableRadius, maxSlope);
        minG = GAtRadius(majorRadius + dist2axis);
	}


	public override float Volume()
	{
		float volume = Geometry.TorusVolume(majorRadius, minorRadius);
		volume += Geometry.CylinderVolume(hubRadius, minorRadius * 2);
		float spokeLen = majorRadius - minorRadius - hubRadius; // between outer and hub
		volume += numSpokes * Geometry.CylinderVolume(spokeRadius, spokeLen);
		return volume;
	}

	public override Vector3 MomentsOfInertia()
	{
		float shieldThickness = TotalShieldThickness();
		float shieldDensity = TotalShieldDensity();
		Vector3 i = Geometry.TorusShellI(majorRadius, minorRadius, shieldThickness, shieldDensity, AirDensity());
		// add hub if it doesn't poke through torus:
		if (shieldThickness <= hubRadius)
		{
			i += Geometry.CylinderShellI(hubRadius, shieldThickness, minorRadius * 2, shieldDensity, AirDensity());
		}
		return i;
	}

	// sunlight
	public override void UpdateLightLevel(HabDesign design, Orbit orbit)
	{
		if (lighting != Lighting.Windows)
		{
			// windowless method: no variation, just do max sunlight
			base.UpdateLightLevel(design, orbit);
			return;
		}

		float sun = orbit == null ? 1 : orbit.PeakSunlight();
		this.lightLevel = sun * HabPartUtils.LightAtWindows(this, design, mirrorsFaceUp);
		if (lightLevel > 1) lightLevel = 1;

		Debug.Log("sunlight=" + sun + " in " + orbit);
	}

	// return inner/outer radius of where windows are (mirrors)
	// used by light calcs to limit light application to window regions
	public override bool GetWindowRadii(out float minRadius, out float maxRadius)
	{
		if (secondaryMirror == null)
		{
			return base.GetWindowRadii(out minRadius, out maxRadius);
		}

		minRadius = secondaryMirror.radius - secondaryMirror.height / 2;
		maxRadius = minRadius + secondaryMirror.height;
		return true;
	}

	// handle applying light masks from hab modules
	public override void ApplyLightShadow(LightCalc lightCalc, bool plusYDirection)
	{
		// spindle core
		lightCalc.ApplyShadow(0f, hubRadius);
		// torus cross section
		lightCalc.ApplyShadow(majorRadius - minorRadius, majorRadius + minorRadius);
		// secondary mirror
        if (secondaryMirror != null) {
            float minMirrorRadius = secondaryMirror.radius - secondaryMirror.height / 2;
            float maxMirrorRadius = minMirrorRadius + secondaryMirror.height;
            lightCalc.ApplyShadow(minMirrorRadius, maxMirrorRadius);
        }
	}

	// save data
	protected override void AddSaveData(GRFON.GrfonCollection data)
	{
		base.AddSaveData(data);
		data["majorRadius"] = majorRadius;
		data["minorRadius"] = minorRadius;
		data["hubRadius"] = hubRadius;
		data["spokeRadius"] = spokeRadius;
		data["numSpokes"] = numSpokes;
		data["mirrorsFaceUp"] = mirrorsFaceUp ? 1 : 0;
	}

	// do load
	protected override void ApplySaveData(GRFON.GrfonCollection data)
	{
		base.ApplySaveData(data);
		majorRadius = data.GetFloat("majorRadius", 100);
		minorRadius = data.GetFloat("minorRadius", 15);
		hubRadius = data.GetFloat("hubRadius", 10);
		spokeRadius = data.GetFloat("spokeRadius", 3);
		numSpokes = data.GetInt("numSpokes", 4);
		mirrorsFaceUp = data.GetInt("mirrorsFaceUp", 0) == 0 ? false : true;
		
	}
}
