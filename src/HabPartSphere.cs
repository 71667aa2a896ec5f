/*
 * Models a spherical habitat module. Its geometry is built at unit radius, as either a plain
 * sphere or a pair of windowed hemispheres, and the part's transform is scaled by radius to size
 * it. CreateTerrain builds a separate interior in absolute units: two inward-facing hemispheres of
 * ground and a water cylinder along the axis. Livable area, the G readouts and the livable G range
 * all measure from radius minus soilDepth and use GAtRadius and RadiusAtG, which are inherited
 * from the base part. UpdateGeometry rebuilds the mesh whenever the lighting mode switches between
 * windows and no windows.
 */
using System;
using System.Collections.Generic;
using GRFON;
using UnityEngine;

public class HabPartSphere : HabPart
{
    float radius = 100;
    GameObject geometry;

    public override string TypeName { get { return "Sphere"; } }

    public override bool IsHabModule() { return true; }
    public override float SkirtRadius() { return radius; }
    public override float WaterBaseRadius() { return radius; }

    protected override void CreateGeometry(Material mat)
    {
        Color color = Color.white;
        if (geometry != null)
        {
            // The color is read before the old model is destroyed, so that a rebuild keeps the
            // current tint on the new hemispheres.
            color = GetComponentInChildren<Renderer>().material.color; // remember
            Destroy(geometry);
        }

        if (lighting == Lighting.Windows)
        {
            geometry = new GameObject();
            geometry.transform.SetParent(transform, false);
            for (int i = 0; i < 2; i++)
            {
                GameObject top = HabPartUtils.CreateHemisphere("Half", geometry.transform, true, mat,
                    WindowMaterial(), color);
                // The second hemisphere is turned 180 degrees about X to close the sphere.
                top.transform.Rotate(180 * i, 0, 0);
            }
        }
        else
        {
            geometry = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            geometry.transform.SetParent(transform, false);
            // Unity's sphere primitive has a radius of 0.5, so doubling it gives unit radius,
            // which the radius scale in UpdateGeometry then enlarges.
            geometry.transform.localScale = Vector3.one * 2;
            geometry.GetComponent<Renderer>().material = mat;
        }
        geometry.name = "DynamicModel";
    }

    public override GameObject CreateTerrain()
    {
        float terrainRadius = radius * 0.95f;
        Material terrainMat = GroundMaterial();
        terrainMat.SetFloat("_GrassRadius", terrainRadius + .1f);
        terrainMat.SetFloat("_SandRadius", terrainRadius + .5f);
        // Texture tiles roughly every 5 m. At radius 100, the terrain radius is 95, giving
        // round(596.9 / 5) = 119 repeats around and round(19) = 19 along.
        float terrainCircumference = Mathf.Round(Geometry.Circumference(terrainRadius) / 5);
        float terrainHeight = Mathf.Round(terrainRadius / 5);
        terrainMat.SetTextureScale("_Grass0Tex", new Vector2(terrainHeight, terrainCircumference));

        GameObject terrain = new GameObject();
        terrain.name = "Terrain";

        // A hemisphere for each side.
        float circumference = Geometry.Circumference (radius);
        // About one side per 10 m of circumference. Radius 100 gives ceil(62.83) = 63 sides and,
        // by integer division, 63 / 2 + 1 = 32 latitude rings.
        int sides = (int)Mathf.Ceil (circumference / 10f);
        for (int face = 0; face < 2; face++)
        {
            GameObject planet = new GameObject();
            planet.name = "Ground " + face + " (Hemisphere)";
            HemisphereMesh hemi = planet.AddComponent<HemisphereMesh>();
            planet.AddComponent<MeshCollider>();
            planet.transform.parent = terrain.transform;
            if (face == 1)
                planet.transform.Rotate(180, 0, 0);
            planet.GetComponent<Renderer>().material = terrainMat;
            hemi.radius = radius;
            hemi.height = hemi.radius;
            hemi.faceInward = true;
            hemi.nbSides = sides;
            hemi.nbLats = sides / 2 + 1;
            hemi.UpdateGeometry();
        }

        // The water sits 1 m outside the terrain radius but still inside the hull.
        float waterRadius = terrainRadius + 1;

        GameObject water = new GameObject();
        water.name = "Water";
        CylinderMesh cyl = water.AddComponent<CylinderMesh>();
        water.transform.parent = terrain.transform;
        water.GetComponent<Renderer>().material = Resources.Load<Material>("Materials/JSWaterMat");
        cyl.radius = waterRadius;
        // The length is radius × sqrt(2), the chord length at 45 degrees: 141.4 for radius 100,
        // which gives ceil(14.14) = 15 rings.
        cyl.length = radius * 0.707107f * 2;
        cyl.faceInward = true;
        cyl.calcTangents = true;
        cyl.nbSides = sides;
        cyl.nbRings = (int)Mathf.Ceil (cyl.length / 10);
        cyl.UpdateGeometry();

        return terrain;
    }

    public override DimensionMap GetMapping()
    {
        return new SphericalMap(radius);
    }

    protected override List<Vector3> LocalAttachmentPoints()
    {
        // The two poles at unit radius, which the radius scale places on the surface, plus the
        // centre.
        return new List<Vector3>() { new Vector3(0, 1, 0), new Vector3(0, -1, 0), Vector3.zero };
    }

    protected override void AddReadouts(List<Readout> readouts, HabDesigner designer)
    {
        Control ctl = new Control("ctl/geom", string.Format("Radius ({0})", TextUtils.LengthUnits(radius)), radius);
        ctl.minValue = 5;
        ctl.maxValue = 1000;
        ctl.value = TextUtils.Length(radius);
        ctl.Changed += delegate (System.Object sender, System.EventArgs e)
        {
            // The captured ctl is updated, and it is the same control as sender. The announcement
            // lets palettes that depend on the module's size refresh.
            radius = (sender as Control).curValue;
            ctl.title = string.Format("Radius ({0})", TextUtils.LengthUnits(radius));
            ctl.value = TextUtils.Length(radius);
            UpdateGeometry();
            UpdateAttachedParts();
            this.Announce("UpdatePalettes", AnnouncementScope.Global, this);
        };
        readouts.Add(ctl);

        Readout maxG = new Readout("anl/appeal", "Max G", string.Empty);
        maxG.update += delegate (System.Object sender, System.EventArgs e)
        {
            // Maximum G is taken at the soil surface radius, and average G at three quarters of
            // that radius. Both are flagged outside 0.5 to 1.1 G.
            float gMax = GAtRadius(radius - soilDepth);
            (sender as Readout).value = TextUtils.Format (gMax);
            (sender as Readout).caution = (gMax < 0.5f || gMax > 1.1f);
        };
        maxG.infoButtonAction += delegate (System.Object sender, System.EventArgs e)
        {
            InfoPanelStatic.Show((sender as Readout).BoundsOnScreen, new Vector2(280, 170), "Artificial Gravity",
                "Spinning a large structure in space produces an apparent force \"outward\" from the spin axis, " +
                "which feels like gravity to the people inside.");
        };
        readouts.Add(maxG);

        Readout avgG = new Readout("anl/appeal", "Average G", string.Empty);
        avgG.update += delegate (System.Object sender, System.EventArgs e)
        {
            float g = GAtRadius((radius - soilDepth) * 0.75f);
            (sender as Readout).value = TextUtils.Format (g);
            (sender as Readout).caution = (g < 0.5f || g > 1.1f);
        };
        avgG.infoButtonAction += delegate (System.Object sender, System.EventArgs e)
        {
            InfoPanelStatic.Show((sender as Readout).BoundsOnScreen, new Vector2(280, 170), "Artificial Gravity",
                "Spinning a large structure in space produces an apparent force \"outward\" from the spin axis, " +
                "which feels like gravity to the people inside.");
        };
        readouts.Add(avgG);

        readouts.Add(HabPartUtils.LightingReadout(this, designer.analysisOrbit));
    }

    protected override void UpdateGeometry()
    {
        // A plain sphere primitive has no children, while the windowed model holds its hemispheres
        // as children, so the child count tells which kind is built. A rebuild uses
        // DefaultMaterial and not the material currently applied.
        bool hasWindows = geometry.transform.childCount > 0;
        bool wantWindows = lighting == Lighting.Windows;
        if (hasWindows != wantWindows)
        {
            // About to change its mesh structure; regenerate.
            CreateGeometry(DefaultMaterial());
        }

        transform.localScale = new Vector3(radius, radius, radius);
        UpdateAttachmentsFromGeometry();
    }

    public override float PreferredBearingRadius()
    {
        // Returns a fifth of the radius: 20 for the default of 100.
        return radius * 0.2f;
    }

    public override float SurfaceArea() { return 4 * Mathf.PI * radius * radius; }
    public override float PressureShellThickness() {
        return Materials.Get(shellMaterial).PressureShellThickness(atmospheres, radius);
    }

    /// <summary>
    /// An outer G below minG leaves nothing livable. Otherwise the band runs from xMin to xMax
    /// along the axis. xMax is the nearer of the slope limit and the point where G falls to minG.
    /// xMin moves out from 0 only when the outer G exceeds maxG. The zone area is doubled to count
    /// the mirror band on the other side of x = 0.
    /// </summary>
    public override float LivableArea(float maxSlope = 45, float minG = 0.5f, float maxG = 1.1f)
    {
        float livableRadius = radius - soilDepth; // Assume the center is above comfortable soil level.
        float g = GAtRadius(livableRadius);
        if (g < minG)
            return 0;

        float latitudeBound = Geometry.SphereLatitudeToDistAlongAxis(livableRadius, maxSlope);
        float zoneLimit = Geometry.XAtSphereRadius(livableRadius, RadiusAtG(minG));
        float xMax = Mathf.Min (latitudeBound, zoneLimit);

        float xMin = 0.0f;
        if (g > maxG)
        {
            // Zero G is at the center, but livable area ends at maxG.
            float maxGRadius = RadiusAtG(maxG);
            xMin = Geometry.XAtSphereRadius (livableRadius, maxGRadius);
        }

        // The G limits and slope limit leave no overlap, so the livable area is zero.
        if (xMin > xMax)
        {
            return 0;
        }

        return Geometry.SphereZoneArea(livableRadius, xMax - xMin) * 2;
    }

    public override void GetLivableGRange(out float minG, out float maxG, float maxSlope = 45)
    {
        minG = 0;
        maxG = 0;

        float livableRadius = radius - soilDepth;

        // The max is at the outer edge.
        maxG = GAtRadius(livableRadius);

        // The minimum is at the latitude bound.
        float latitudeBound = Geometry.SphereLatitudeToDistToAxis(livableRadius, maxSlope);
        // G is taken at the distance from the axis where the surface slope reaches maxSlope.
        minG = GAtRadius(latitudeBound);
    }

    public override float Volume()
    {
        // Radius 100 gives about 4.19 million.
        return 4 * Mathf.PI * radius * radius * radius / 3;
    }

    public override Vector3 MomentsOfInertia()
    {
        return Geometry.SpheroidShellI(radius, TotalShieldThickness(), radius, TotalShieldDensity(), AirDensity());
    }

    public override void UpdateLightLevel(HabDesign design, Orbit orbit)
    {
        if (lighting != Lighting.Windows)
        {
            base.UpdateLightLevel(design, orbit);
            return;
        }
        // Without an orbit, full sunlight is assumed. Windowed lighting is 0.4 as a base plus up
        // to 0.3 from each of the two LightAtWindows calls.
        float sunP = orbit == null ? 1 : orbit.PeakSunlight();
        // Light from windows is variable.
        lightLevel = 0.4f * sunP;
        lightLevel += 0.3f * sunP * HabPartUtils.LightAtWindows(this, design, true);
        lightLevel += 0.3f * sunP * HabPartUtils.LightAtWindows(this, design, false);
        lightLevel = Mathf.Min(lightLevel, 1f);  // a share of full light, capped as the other parts cap it
    }

    public override bool GetWindowRadii (out float minRadius, out float maxRadius)
    {
        HabPartUtils.HemisphereWindowRadii (radius, out minRadius, out maxRadius);
        return true;
    }

    /// <summary>
    /// The same shadow is applied whichever direction is asked for, because a sphere is symmetric
    /// about its centre.
    /// </summary>
    public override void ApplyLightShadow (LightCalc lightCalc, bool plusYDirection)
    {
        lightCalc.ApplyShadow (0, radius);
    }

    protected override void AddSaveData(GrfonCollection data)
    {
        base.AddSaveData(data);
        data["radius"] = radius;
    }

    protected override void ApplySaveData(GrfonCollection data)
    {
        base.ApplySaveData(data);
        // Defaults to a radius of 100 when the saved data has none.
        radius = data.GetFloat("radius", 100);
    }
}
