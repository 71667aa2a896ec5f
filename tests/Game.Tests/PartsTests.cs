using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

// Habitat parts: each type built through the design, its readouts and controls in the chosen
// orbit, and the orbit and window-light rules their figures rest on.
[Collection("Engine")]
public class PartsTests {
	static readonly string[] partTypes = {
		"HabPartSphere", "HabPartCylinder", "HabPartTorus", "HabPartBarbell", "HabPartBox", "HabPartTube",
		"HabPartBearing", "HabPartSolarPanel", "HabPartNukePlant", "HabPartFusionPlant", "HabPartRectenna",
		"HabPartMirror", "HabPartCommDish", "HabPartRadiator", "HabPartDocks",
	};

	HabDesigner designer;
	ReadoutList controls, figures;

	// What the design scene gives the parts (skins, a main camera, the "HabDesigner" object), and
	// two palettes that list a part's readouts as the designer's palettes do.
	void StartDesigner() {
		TestGame.Start();
		UI.Skins();
		var cam = new GameObject("Main Camera") { tag = "MainCamera" };
		cam.AddComponent<Camera>();
		cam.transform.position = new Vector3(0, 0, -3000);
		designer = new GameObject("HabDesigner").AddComponent<HabDesigner>();
		controls = ListPalette("Controls", 400);
		figures = ListPalette("Figures", 700);
		TestGame.Frames(1);
	}

	static ReadoutList ListPalette(string title, float x) {
		var list = Palette.Create(title, new Rect(x, 60, 280, 650)).gameObject.AddComponent<ReadoutList>();
		list.Init(0, title, "", Skins.instance.readout);
		return list;
	}

	HabPart Add(string type, float y = 0) {
		HabPart part = designer.design.CreatePart(type);
		part.transform.position = new Vector3(0, y, 0);
		return part;
	}

	// Lists the part's readouts after bringing the light levels up to date, as the designer does
	void Show(HabPart part) {
		designer.design.UpdateLightLevels(designer.analysisOrbit);
		List<Readout> all = part.GetReadouts(designer);
		controls.readouts = all.Where(r => r.contentPath.StartsWith("ctl/")).ToList();
		figures.readouts = all.Except(controls.readouts).ToList();
		TestGame.Frames(1);
	}

	Readout Find(string title) { return figures.readouts.Concat(controls.readouts).First(r => r.title.StartsWith(title)); }
	string Value(string title) { return Find(title).value; }
	bool Caution(string title) { return Find(title).caution; }

	// A readout's figure in the units its title names ("Net Power Surplus (kW)": watts)
	double Number(string title) {
		Readout r = Find(title);
		double x = double.Parse(r.value.Replace(" ", "").TrimEnd('%'), CultureInfo.InvariantCulture);
		foreach (var unit in new[] { ("(kW)", 1e3), ("(MW)", 1e6), ("(Kt)", 1e6), ("(t)", 1e3), ("(km²)", 1e6) })
			if (r.title.EndsWith(unit.Item1)) x *= unit.Item2;
		return x;
	}

	static void Click(Vector2 p) { TestGame.Click(p.x, p.y); }

	// The drawn control of the given kind in the Controls palette's row whose title box reads title
	static DrawnControl InRow(string title, string kind) {
		var mine = ScreenRecord.controls.Where(c => c.rect.xMin >= 400 && c.rect.xMax <= 680);
		DrawnControl label = mine.First(c => c.text == title);
		return mine.First(c => c.kind == kind && c.rect.yMin <= label.rect.center.y && c.rect.yMax >= label.rect.center.y);
	}

	// Clicks a control's field, types over its value and presses Return
	static void Type(string title, string text) {
		Click(InRow(title, "TextField").rect.center);
		Input.TypeText("\b\b\b\b\b\b" + text + "\n");
		TestGame.Frames(2);
	}

	// Opens a popup readout's menu and picks an item
	static void Pick(string title, string item) {
		Click(InRow(title + ":", "Button").rect.center);
		TestGame.Frames(1);	// the menu draws from the next frame
		Click(ScreenRecord.controls.First(c => c.kind == "SelectionGrid" && c.text.EndsWith("] " + item)).rect.center);
	}

	static void Near(double expected, double actual) { Assert.InRange(actual, expected * 0.99, expected * 1.01); }

	static void NoExceptions() { Assert.DoesNotContain(TestGame.log, l => l.StartsWith("Exception")); }

	[Fact]
	public void EveryPartTypeBuildsItsGeometryWithItsAttachmentPointsOnIt() {
		StartDesigner();
		foreach (string type in partTypes) {
			HabPart part = designer.design.CreatePart(type);
			TestGame.Frames(1);	// generated meshes take their sizes in Update
			Assert.True(designer.design.Contains(part), type);
			Renderer[] shapes = part.GetComponentsInChildren<Renderer>();
			Assert.NotEmpty(shapes);
			Bounds all = shapes[0].bounds;
			foreach (Renderer r in shapes) all.Encapsulate(r.bounds);
			Assert.True(all.size.magnitude > 10f, type + " is " + all.size);
			Assert.NotEmpty(part.Attachments());
			Assert.Contains(part.Attachments(), a => (a.position - part.transform.position).magnitude > 1f);
			foreach (AttachmentInfo a in part.Attachments()) {
				Vector3 d = a.position - all.center, e = all.extents + Vector3.one;	// a metre of slack
				Assert.True(Mathf.Abs(d.x) <= e.x && Mathf.Abs(d.y) <= e.y && Mathf.Abs(d.z) <= e.z, type + ": point " + a.position + " off its shape " + all);
			}
			designer.design.RemovePart(part);
			UnityEngine.Object.Destroy(part.gameObject);
		}
		NoExceptions();
	}

	[Fact]
	public void ReadoutsGiveTheFiguresInTheChosenOrbitAndFollowEachControl() {
		StartDesigner();
		HabPart cyl = Add("HabPartCylinder");
		Show(cyl);
		Assert.Equal("Part Cost (HEO)", Find("Part Cost").title);
		string heoCost = Value("Part Cost");
		Assert.Equal(0, Number("Livable Area"));
		Assert.True(Caution("Gravity (G)"));
		Assert.True(Caution("Radiation (rem/yr)"));
		Assert.Equal("100%", Value("Lighting"));
		Assert.True(Caution("Stability Ratio"));
		double mass = Number("Part Mass"), shield = Number("Total Shielding"), dose = Number("Radiation (rem/yr)");

		designer.analysisOrbit = Orbit.Get(Orbit.ID.LEO);
		Show(cyl);
		Assert.Equal("Part Cost (LEO)", Find("Part Cost").title);
		Assert.NotEqual(heoCost, Value("Part Cost"));
		Assert.True(Number("Radiation (rem/yr)") < dose);	// the Earth's magnetic field
		designer.analysisOrbit = Orbit.Get(Orbit.ID.HEO);
		Show(cyl);

		Type("Spin (RPM)", "4");
		Assert.Equal(4f, cyl.spinRPM);
		Assert.Equal("0.88", Value("Gravity (G)"));	// 49 m from the axis
		Assert.False(Caution("Gravity (G)"));
		Assert.Equal(2 * Math.PI * 49 * 50, Number("Livable Area"), 0);
		double power = Number("Consumption");

		Type("Soil Depth (m)", "3");
		Assert.Equal(shield + 2 * 1.51, Number("Total Shielding"), 2);
		Assert.True(Number("Part Mass") > mass);
		Assert.Equal("0.84", Value("Gravity (G)"));

		Type("Shielding (t/m²)", "10");
		Near(shield + 2 * 1.51 + 10, Number("Total Shielding"));
		Assert.True(Number("Radiation (rem/yr)") < 0.5);
		Assert.False(Caution("Radiation (rem/yr)"));

		double air = Number("Air");
		Type("Air Pressure (atm)", "0.45");
		Near(air / 2, Number("Air"));

		double area = Number("Livable Area"), stability = Number("Stability Ratio");
		Type("Radius (m)", "60");
		Assert.True(Number("Livable Area") > area);
		Assert.True(Number("Stability Ratio") > stability);	// wider for its length
		Assert.True(Number("Consumption") > power);

		mass = Number("Part Mass");
		Pick("Shell", "Titanium");
		Assert.Equal(Materials.ID.Titanium, cyl.shellMaterial);
		Assert.True(Number("Part Mass") < mass);	// a stronger shell is thinner

		power = Number("Consumption");
		Pick("Lighting", "Windows");
		Assert.Equal(HabPart.Lighting.Windows, cyl.lighting);
		Show(cyl);	// the designer lists the readouts again when a popup announces the change
		Assert.True(Number("Consumption") < power);	// no lamps
		Assert.NotEqual("100%", Value("Lighting"));

		var pop = new PopupReadout("ctl/test", "Pick", new[] { "One", "Two" }, -1);	// nothing chosen yet
		controls.readouts.Add(pop);
		TestGame.Frames(1);
		Assert.Equal("Select...", InRow("Pick:", "Button").text);
		Pick("Pick", "Two");
		Assert.Equal("Two", pop.value);

		HabPart rectenna = Add("HabPartRectenna", 2000);
		Show(rectenna);
		Type("Radius (m)", "800");
		Transform pole = rectenna.transform.Find("Model/Support 2");	// the one at 90 degrees
		Assert.Equal(800f / 4, pole.localPosition.x, 1);
		Assert.Equal(Mathf.Sqrt(400 * 400 + 200 * 200) / 2, pole.localScale.y, 1);
		NoExceptions();
	}

	static Mesh MeshOf(MeshGeometry g) { return g.GetComponent<MeshFilter>().mesh; }

	// Whether each triangle, wound clockwise from its front as Unity draws it, faces where its normals point
	static bool FacesFollowNormals(MeshGeometry g) {
		Vector3[] v = MeshOf(g).vertices, n = MeshOf(g).normals;
		int[] t = MeshOf(g).triangles;
		for (int i = 0; i < t.Length; i += 3)
			if (Vector3.Dot(Vector3.Cross(v[t[i + 1]] - v[t[i]], v[t[i + 2]] - v[t[i]]), n[t[i]]) < 0) return false;
		return true;
	}

	[Fact]
	public void GeneratedMeshesFollowAChangeOfFacingRingsOrLatitudes() {
		TestGame.Start();
		var cyl = new GameObject("Cylinder").AddComponent<CylinderMesh>();
		var torus = new GameObject("Torus").AddComponent<TorusMesh>();
		var hemi = new GameObject("Hemisphere").AddComponent<HemisphereMesh>();
		TestGame.Frames(1);
		Assert.True(FacesFollowNormals(cyl) && FacesFollowNormals(torus));
		cyl.faceInward = torus.faceInward = true;
		TestGame.Frames(1);
		Assert.True(FacesFollowNormals(cyl), "cylinder");
		Assert.True(FacesFollowNormals(torus), "torus");

		foreach (int rings in new[] { 5, 2 }) {
			cyl.nbRings = rings;
			TestGame.Frames(1);
			Assert.Equal(19 * rings, MeshOf(cyl).vertexCount);
			Assert.Equal(18 * (rings - 1) * 6, MeshOf(cyl).triangles.Length);
		}

		Assert.Equal(18 * 8 + 1, MeshOf(hemi).vertexCount);	// with its pole
		hemi.maxLatitude = 45;
		TestGame.Frames(1);
		Assert.Equal(18 * 8, MeshOf(hemi).vertexCount);
		Assert.Empty(TestGame.Errors());
	}

	[Fact]
	public void SolarPowerAndWindowLightFollowShadowAndDistance() {
		StartDesigner();
		HabPart panel = Add("HabPartSolarPanel");
		HabPart cyl = Add("HabPartCylinder", 500);
		Show(cyl);
		Pick("Lighting", "Windows");
		var power = new Dictionary<Orbit.ID, double>();
		var light = new Dictionary<Orbit.ID, double>();
		foreach (Orbit.ID id in new[] { Orbit.ID.L5, Orbit.ID.LEO, Orbit.ID.VenusHigh }) {
			designer.analysisOrbit = Orbit.Get(id);
			Show(panel);
			power[id] = Number("Peak Production");
			Show(cyl);
			light[id] = Number("Lighting");
		}
		Orbit leo = Orbit.Get(Orbit.ID.LEO), venus = Orbit.Get(Orbit.ID.VenusHigh);
		Near(50 * 50 * 0.2 * 1361, power[Orbit.ID.L5]);	// 20% of the sunlight on 50 x 50 m, never in shadow
		Assert.Equal(1 - leo.occlusion, power[Orbit.ID.LEO] / power[Orbit.ID.L5], 2);
		Assert.Equal((1 - venus.occlusion) / (0.723 * 0.723), power[Orbit.ID.VenusHigh] / power[Orbit.ID.L5], 2);
		Assert.Equal(light[Orbit.ID.L5] * (1 - leo.occlusion), light[Orbit.ID.LEO], 0);
		Assert.True(light[Orbit.ID.VenusHigh] > light[Orbit.ID.LEO]);
		NoExceptions();
	}

	[Fact]
	public void SpinTypedOnOnePartReachesTheJoinedPartsAndTheirControls() {
		StartDesigner();
		designer.AddNewPart("HabPartCylinder");
		designer.AddNewPart("HabPartSphere");
		HabPart cyl = designer.design.parts[0], sphere = designer.design.parts[1];
		Show(cyl);
		Type("Spin (RPM)", "2");
		Assert.Equal(2f, sphere.spinRPM);
		Show(sphere);
		Assert.Equal("2.00", Value("Spin (RPM)"));
		sphere.spinRPM = 3;	// as a spin spread from another part sets it
		TestGame.Frames(1);
		Assert.Equal("3.00", Value("Spin (RPM)"));
	}

	[Fact]
	public void AShellOfANonTensileMaterialAsksForOneAndTakesTheChoice() {
		StartDesigner();
		HabPart sphere = Add("HabPartSphere");
		sphere.shellMaterial = Materials.ID.PureCarbonFiber;	// as a saved design may give it
		Show(sphere);
		Assert.Contains(ScreenRecord.controls, c => c.kind == "Button" && c.text == "Select...");
		Pick("Shell", "Steel");
		Assert.Equal(Materials.ID.Steel, sphere.shellMaterial);
		NoExceptions();
	}

	[Fact]
	public void RadiationIsLowerWhereAPlanetProtectsAndFallsWithShielding() {
		Orbit leo = Orbit.Get(Orbit.ID.LEO), llo = Orbit.Get(Orbit.ID.LLO), l5 = Orbit.Get(Orbit.ID.L5);
		Orbit mercuryLow = Orbit.Get(Orbit.ID.MercuryLow), mercuryHigh = Orbit.Get(Orbit.ID.MercuryHigh);
		foreach (float shield in new[] { 0f, 1000f }) {
			Assert.True(leo.CalcDosePerYear(shield) < llo.CalcDosePerYear(shield));
			Assert.True(llo.CalcDosePerYear(shield) < l5.CalcDosePerYear(shield));
			Assert.True(mercuryLow.CalcDosePerYear(shield) < mercuryHigh.CalcDosePerYear(shield));
			Assert.True(mercuryHigh.LowEnergyDosePerYear(shield) > l5.LowEnergyDosePerYear(shield));	// nearer the sun
			Assert.Equal(l5.HighEnergyDosePerYear(shield) + l5.LowEnergyDosePerYear(shield), l5.CalcDosePerYear(shield), 4);
		}
		foreach (Orbit o in new[] { leo, l5, mercuryHigh }) {
			Assert.True(o.HighEnergyDosePerYear(2000) < o.HighEnergyDosePerYear(500));
			Assert.True(o.LowEnergyDosePerYear(2000) < o.LowEnergyDosePerYear(500));
		}
		// low-energy particles are stopped much sooner than cosmic rays
		Assert.True(l5.LowEnergyDosePerYear(1000) / l5.LowEnergyDosePerYear(0) < l5.HighEnergyDosePerYear(1000) / l5.HighEnergyDosePerYear(0));
	}

	[Fact]
	public void TheNearestPartCoveringEachSliceOfTheWindowBandDecidesItsLight() {
		var calc = new LightCalc(10, 20);
		calc.ApplyLight(0, 15);		// nearest: lights 10..15
		calc.ApplyShadow(0, 30);	// then shades only what is left, 15..20
		calc.ApplyLight(0, 30);		// decides nothing
		Assert.Equal(125f / 300f, calc.PortionLight(), 4);	// shares of the annulus' area
		Assert.Equal(0f, calc.PortionStarlight(), 4);

		calc = new LightCalc(10, 20);
		calc.ApplyShadow(12, 14);
		calc.ApplyLight(13, 18);
		Assert.Equal((18f * 18 - 14 * 14) / 300f, calc.PortionLight(), 4);
		Assert.Equal(1 - (18f * 18 - 12 * 12) / 300f, calc.PortionStarlight(), 4);

		// A barbell's windows under a mirror and a sphere: whichever is nearer decides
		StartDesigner();
		HabPart bell = Add("HabPartBarbell");
		Show(bell);
		Pick("Lighting", "Windows");	// its windows get secondary mirrors
		HabPart mirror = Add("HabPartMirror", 300), sphere = Add("HabPartSphere", 600);
		designer.design.UpdateLightLevels(Orbit.Get(Orbit.ID.L5));
		float mirrorFirst = bell.lightLevel;
		mirror.transform.position = new Vector3(0, 600, 0);
		sphere.transform.position = new Vector3(0, 300, 0);
		designer.design.UpdateLightLevels(Orbit.Get(Orbit.ID.L5));
		Assert.True(mirrorFirst > 0.9f, "lit " + mirrorFirst);
		Assert.True(bell.lightLevel < 0.4f, "shaded " + bell.lightLevel);
	}

	[Fact]
	public void AWindowBandOfNoWidthIsDecidedByTheFirstPartCoveringItsRadius() {
		var calc = new LightCalc(5, 5);
		Assert.Equal(0f, calc.PortionLight());
		Assert.Equal(1f, calc.PortionStarlight());
		calc.ApplyShadow(6, 9);		// not over it
		Assert.Equal(1f, calc.PortionStarlight());
		calc.ApplyLight(0, 10);
		calc.ApplyShadow(0, 10);
		Assert.Equal(1f, calc.PortionLight());
		Assert.Equal(0f, calc.PortionStarlight());
	}

	// A barbell spun so fast that all its floor is over the highest livable gravity has no livable area
	[Fact]
	public void ABarbellWhollyOverTheGravityLimitHasNoLivableArea() {
		StartDesigner();
		HabPart bell = Add("HabPartBarbell");
		Show(bell);
		Type("Spin (RPM)", "3");
		Assert.Equal(0, Number("Livable Area"));
	}
}
