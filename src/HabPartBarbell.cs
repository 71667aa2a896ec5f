/*
 * Models a habitat made of a central cylindrical hub with numBells spheres ("bells") on bars that
 * radiate out in the plane perpendicular to Y. Readout controls edit bar length, bell, hub and bar
 * radii, bell count and mirror direction, and each change calls UpdateGeometry. That call rebuilds
 * the bar and bell containers, rescales the hub, recreates the optional secondary mirrors and
 * refreshes attachment points. CreateGeometry must run first, because UpdateGeometry reads the
 * hub's material, and MomentsOfInertia reads the bells UpdateGeometry built. Area, volume,
 * gravity, lighting and inertia figures all derive from the same fields, and save/restore persists
 * them.
 */
using System;
using System.Collections.Generic;
using GRFON;
using UnityEngine;

public class HabPartBarbell : HabPart {
    /// <summary>
    /// Number of bells and of bars, spaced 360/numBells degrees apart (4 gives 0, 90, 180 and 270);
    /// it also multiplies area, volume and livable area.
    /// </summary>
    public int numBells = 4;

    /// <summary>
    /// The hub is created once in CreateGeometry and only rescaled afterwards, while bars and bells
    /// are containers replaced on every UpdateGeometry.
    /// </summary>
    GameObject hub;
    GameObject bars;
    GameObject bells;
    /// <summary>
    /// Exists only under window lighting; NoShieldMat, GetWindowRadii and ApplyLightShadow read its
    /// radius and height.
    /// </summary>
    SecondaryMirror secondaryMirror;

    /// <summary>
    /// The bell centre lies hubRadius + barLength + bellRadius from the axis, which is 170 with
    /// these defaults.
    /// </summary>
    private float barLength = 100f;
    private float bellRadius = 50f;
    private float hubRadius = 20f;
    private float barRadius = 3f;

    /// <summary>
    /// Chooses which Y direction the secondary mirrors face; it is saved as 1 or 0 and passed to
    /// the window light calculation.
    /// </summary>
    private bool mirrorsFaceUp = true;

    public HabPartBarbell() { // default constructor for deserialization
    }
    
    public override string TypeName {
        get { return "Barbell"; }
    }

    public override bool IsHabModule() {
        return true;
    }

    protected override void CreateGeometry(Material mat) {
        hub = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
        hub.transform.parent = this.transform;
        hub.GetComponent<Renderer>().material = mat;
    }

    public override GameObject CreateTerrain() {
        // Radius of the soil surface on a bell's far wall (20 + 100 + 50 + 50 − soilDepth with
        // defaults); the grass and sand radii sit just beyond it.
        float radius = hubRadius + barLength + bellRadius + bellRadius - soilDepth;
        Material groundMat = GroundMaterial();
        groundMat.SetFloat("_GrassRadius", radius + 0.1f);
        groundMat.SetFloat("_SandRadius", radius + 0.5f);
        // Tiles the grass about once per 5 units: bellRadius 50 gives round(314.16/5) = 63 repeats
        // around and 10 across.
        float nbSides = Mathf.Round(Geometry.Circumference(bellRadius) / 5);
        float nbLats = Mathf.Round(bellRadius / 5);
        groundMat.SetTextureScale("_Grass0Tex", new Vector2(nbLats, nbSides));
        Material roofMat = Resources.Load("Materials/CeilingMat", typeof(Material)) as Material;

        GameObject parentGobj = new GameObject();
        parentGobj.name = "Terrain (Sphere)";

        float circ = Geometry.Circumference(bellRadius);
        // One segment per 10 units of circumference: bellRadius 50 gives ceil(31.4) = 32 sides and
        // 32/2 + 1 = 17 latitude rings.
        int nbSegments = (int)Mathf.Ceil(circ / 10);
        // Pass 0 builds the ground half and pass 1 the roof half. Both share one bell centre on
        // +X, are turned 180° from each other about Z and face inward. Only the ground gets a
        // collider, and terrain is built for a single bell.
        for ( int pass = 0; pass < 2; ++pass ) {
            GameObject gobj = new GameObject();
            HemisphereMesh mesh = gobj.AddComponent<HemisphereMesh>();
            gobj.transform.parent = parentGobj.transform;
            gobj.transform.position = new Vector3(hubRadius + bellRadius + barLength, 0, 0);
            if ( pass == 0 ) {
                gobj.name = "Ground (Hemisphere)";
                gobj.transform.Rotate(0, 0, -90);
                gobj.GetComponent<Renderer>().material = groundMat;
                gobj.AddComponent<MeshCollider>();
            } else {
                gobj.name = "Roof (Hemisphere)";
                gobj.transform.Rotate(0, 0, 90);
                gobj.GetComponent<Renderer>().material = roofMat;
            }
            mesh.radius = bellRadius;
            mesh.height = mesh.radius;
            mesh.faceInward = true;
            mesh.nbSides = nbSegments;
            mesh.nbLats = nbSegments / 2 + 1;
            mesh.UpdateGeometry();
        }

        float waterRadius = WaterBaseRadius();
        GameObject water = new GameObject();
        water.name = "Water";
        CylinderMesh waterMesh = water.AddComponent<CylinderMesh>();
        water.transform.parent = parentGobj.transform;
        water.GetComponent<Renderer>().material = Resources.Load("Materials/JSWaterMat", typeof(Material)) as Material;
        waterMesh.radius = waterRadius;
        // Length is about √2 times the radius: the default radius of 220 gives a length of about
        // 311, ceil(1382.3/10) = 139 sides and 32 rings.
        waterMesh.length = waterRadius * 0.707107f * 2;
        waterMesh.faceInward = true;
        waterMesh.calcTangents = true;
        waterMesh.nbSides = (int)Mathf.Ceil(Geometry.Circumference(waterRadius) / 10);
        waterMesh.nbRings = (int)Mathf.Ceil(waterMesh.length / 10);
        waterMesh.UpdateGeometry();

        return parentGobj;
    }

    protected override bool NoShieldMat(GameObject gobj) {
        // Bars are recognised only by the "bar " name prefix given in UpdateGeometry, so renaming
        // them would give them shield material; mirror pieces match by lying under the mirror
        // object.
        if ( gobj.name.StartsWith("bar ") ) {
            return true;
        }
        if ( secondaryMirror != null && GameObjectUtils.Contains(secondaryMirror.gameObject, gobj) ) {
            return true;
        }
        return base.NoShieldMat(gobj);
    }

    public override float WaterBaseRadius() {
        // Distance from the axis to the bell's outer wall, without soilDepth: 220 with defaults.
        return hubRadius + bellRadius + bellRadius + barLength;
    }

    public override DimensionMap GetMapping() {
        // BellMap receives the bell radius and the axis-to-bell-centre distance.
        return new BellMap(bellRadius, hubRadius + bellRadius + barLength);
    }

    protected override List<Vector3> LocalAttachmentPoints() {
        // These points sit at ±bellRadius on Y, the end faces of the hub, whose height
        // UpdateGeometry sets to 2 × bellRadius.
        return new List<Vector3>() {
            new Vector3(0, bellRadius, 0), new Vector3(0, -bellRadius, 0)
        };
    }

    protected override void AddReadouts(List<Readout> readouts, HabDesigner designer) {
        // Each geometry control stores the new value, refreshes the title's units and the shown
        // value, and rebuilds geometry; the three size controls also announce UpdatePalettes
        // globally.
        Control control = new Control("ctl/geom", string.Format("Bar Length. ({0})", TextUtils.LengthUnits(barLength)), barLength);
        control.minValue = 5;
        control.maxValue = 1000;
        control.value = TextUtils.Length(barLength);
        control.Changed += (sender, e) => {
            barLength = (sender as Control).curValue;
            (sender as Control).title = string.Format("Bar Length. ({0})", TextUtils.LengthUnits(barLength));
            (sender as Control).value = TextUtils.Length(barLength);
            UpdateGeometry();
            this.Announce("UpdatePalettes", AnnouncementScope.Global, this);
        };
        readouts.Add(control);

        control = new Control("ctl/geom", string.Format("Bell Rad. ({0})", TextUtils.LengthUnits(bellRadius)), bellRadius);
        control.minValue = 35;
        control.maxValue = 250;
        control.value = TextUtils.Length(bellRadius);
        control.Changed += (sender, e) => {
            // Bell radius is clamped to the control minimum of 35 even if curValue comes in lower.
            bellRadius = Mathf.Max((sender as Control).minValue, (sender as Control).curValue);
            (sender as Control).title = string.Format("Bell Rad. ({0})", TextUtils.LengthUnits(bellRadius));
            (sender as Control).value = TextUtils.Length(bellRadius);
            UpdateGeometry();
            this.Announce("UpdatePalettes", AnnouncementScope.Global, this);
        };
        readouts.Add(control);

        control = new Control("ctl/geom", string.Format("Hub Rad. ({0})", TextUtils.LengthUnits(hubRadius)), hubRadius);
        control.minValue = 1;
        control.maxValue = 100;
        control.value = TextUtils.Length(hubRadius);
        control.Changed += (sender, e) => {
            hubRadius = (sender as Control).curValue;
            (sender as Control).title = string.Format("Hub Rad. ({0})", TextUtils.LengthUnits(hubRadius));
            (sender as Control).value = TextUtils.Length(hubRadius);
            UpdateGeometry();
            this.Announce("UpdatePalettes", AnnouncementScope.Global, this);
        };
        readouts.Add(control);

        // This handler truncates curValue to an int and, like the bar radius handler, rebuilds
        // without an UpdatePalettes announcement.
        control = new Control("ctl/geom", "Bells", numBells);
        control.minValue = 2;
        control.maxValue = 10;
        control.value = "" + numBells;
        control.Changed += (sender, e) => {
            numBells = (int)(sender as Control).curValue;
            (sender as Control).value = "" + numBells;
            UpdateGeometry();
        };
        readouts.Add(control);

        control = new Control("ctl/geom", string.Format("Bar Rad. ({0})", TextUtils.LengthUnits(barRadius)), barRadius);
        control.minValue = 1;
        // The upper bound is bellRadius at the moment the readouts are built, and later bell
        // changes don't move it.
        control.maxValue = bellRadius;
        control.value = TextUtils.Length(barRadius);
        control.Changed += (sender, e) => {
            barRadius = (sender as Control).curValue;
            (sender as Control).title = string.Format("Bar Rad. ({0})", TextUtils.LengthUnits(barRadius));
            (sender as Control).value = TextUtils.Length(barRadius);
            UpdateGeometry();
        };
        readouts.Add(control);

        // The mirror toggles are offered only under window lighting, the only case where
        // UpdateGeometry creates mirrors.
        if ( lighting == Lighting.Windows ) {
            CustomReadout custR = new CustomReadout("ctl/use", "Mirrors Facing", string.Empty);
            custR.height = 60;
            custR.draw += (sender, e) => {
                GUIStyle bevelStyle = GUI.skin.FindStyle("Bevel Button");
                Rect r = new Rect(e.bounds.xMin + 10, e.bounds.yMin + 10, (e.bounds.width - 20) / 2, 24);
                // GUI.Toggle returns the state after the click, so only clicking the unselected
                // button changes anything. With mirrorsFaceUp true, clicking +Y returns false and
                // nothing happens, while clicking -Y returns true and flips it to false.
                if ( GUI.Toggle(r, mirrorsFaceUp, "+Y", bevelStyle) && !mirrorsFaceUp ) {
                    mirrorsFaceUp = true;
                    UpdateGeometry();
                    this.Announce("UpdatePalettes", AnnouncementScope.Global, this);
                }
                r.x += r.width;
                if ( GUI.Toggle(r, !mirrorsFaceUp, "-Y", bevelStyle) && mirrorsFaceUp ) {
                    mirrorsFaceUp = false;
                    UpdateGeometry();
                    this.Announce("UpdatePalettes", AnnouncementScope.Global, this);
                }
            };
            readouts.Add(custR);
        }
        
        Readout readout = new Readout("anl/appeal", "Max G", string.Empty);
        readout.update += (sender, e) => {
            // The soil on the bell's outer wall is farthest from the axis, so g is highest there;
            // the 0.5–1.1 caution band matches LivableArea's defaults.
            float gravity = GAtRadius(hubRadius + barLength + bellRadius * 2 - soilDepth);
            (sender as Readout).value = TextUtils.Format(gravity);
            (sender as Readout).caution = gravity < 0.5f || gravity > 1.1f;
        };
        readout.infoButtonAction += (sender, e) => {
            InfoPanelStatic.Show((sender as Readout).BoundsOnScreen, new Vector2(280, 170), "Artificial Gravity", "Spinning a large structure in space produces an apparent force \"outward\" from the spin axis, which feels like gravity to the people inside.");
        };
        readouts.Add(readout);

        readout = new Readout("anl/appeal", "Min G (bell center)", string.Empty);
        readout.update += (sender, e) => {
            // Taken at the bell centre distance, 170 with defaults.
            float gravity = GAtRadius(barLength + hubRadius + bellRadius);
            (sender as Readout).value = TextUtils.Format(gravity);
            (sender as Readout).caution = gravity < 0.5f || gravity > 1.1f;
        };
        readout.infoButtonAction += (sender, e) => {
            InfoPanelStatic.Show((sender as Readout).BoundsOnScreen, new Vector2(280, 170), "Artificial Gravity", "Spinning a large structure in space produces an apparent force \"outward\" from the spin axis, which feels like gravity to the people inside.");
        };
        readouts.Add(readout);

        readouts.Add(HabPartUtils.LightingReadout(this, designer.analysisOrbit));
    }

    protected override void UpdateGeometry() {
        // The hub colour is captured so that rebuilt bars and bells get the same tint.
        Color hubColor = hub.GetComponent<Renderer>().material.color;

        // Destroy old bars and create new
        if ( bars ) {
            GameObject.Destroy(bars);
        }
        bars = new GameObject();
        bars.name = "Bars";
        for ( int i = 0; i < numBells; ++i ) {
            GameObject bar = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
            bar.transform.parent = bars.transform;
            bar.name = "bar " + i;
            // Unity's cylinder primitive is 2 units tall, so a Y scale of half the centre distance
            // makes each bar exactly as long as the distance from the axis to a bell centre.
            bar.transform.localScale = new Vector3(barRadius * 2, (hubRadius + bellRadius + barLength) / 2, barRadius * 2);
            float angle = (360f / numBells) * i;
            // Euler(90, angle, 0) lays the bar's local Y flat in the XZ plane and turns it by
            // angle about Y.
            bar.transform.rotation = Quaternion.Euler(90, angle, 0);
            // Translate moves along that local Y by half the length, so one end sits on the axis
            // and the other at the bell centre.
            bar.transform.Translate(0, (hubRadius + bellRadius + barLength) / 2, 0);
            bar.GetComponent<Renderer>().material = Skins.instance.metalMat;
            bar.GetComponent<Renderer>().material.color = hubColor;
        }
        // The container is built at the world origin, then parented with worldPositionStays false
        // so child poses stay relative to the part; resetting the local pose keeps it centred on
        // the hub.
        bars.transform.SetParent(this.transform, false);
        bars.transform.localPosition = Vector3.zero;
        bars.transform.localRotation = Quaternion.identity;

        // Destroy old bells and create new
        if ( bells ) {
            GameObject.Destroy(bells);
        }
        bells = new GameObject();
        bells.name = "Bells";
        Material interiorMat = hub.GetComponent<Renderer>().material;
        for ( int j = 0; j < numBells; ++j ) {
            // CreateBell parents each bell before it is turned and pushed out, using the same
            // angles as the bars so that bell j sits at the end of bar j.
            GameObject bell = CreateBell(interiorMat, hubColor);
            bell.name = "bell " + j;
            float angle = (360f / numBells) * j;
            bell.transform.rotation = Quaternion.Euler(90, angle, 0);
            bell.transform.Translate(0, hubRadius + bellRadius + barLength, 0);
        }
        bells.transform.SetParent(this.transform, false);
        bells.transform.localPosition = Vector3.zero;
        bells.transform.localRotation = Quaternion.identity;

        // The cylinder is 2 units tall, so a Y scale of bellRadius makes the hub as high as a
        // bell's diameter and spans the attachment points.
        hub.transform.localScale = new Vector3(hubRadius * 2, bellRadius, hubRadius * 2);

        // The old mirror is removed on every rebuild, and a new one is made only under window
        // lighting.
        if ( secondaryMirror ) {
            Destroy(secondaryMirror.gameObject);
        }
        if ( lighting == Lighting.Windows ) {
            GameObject prefab = (GameObject)Resources.Load("Prefabs/SecondaryMirrors");
            GameObject mirrorGobj = GameObject.Instantiate(prefab);
            mirrorGobj.transform.SetParent(this.transform, false);
            secondaryMirror = mirrorGobj.GetComponent<SecondaryMirror>();
            // The mirror ring is centred halfway along the bars: radius 20 + 50 = 70 and height 80
            // with defaults; facing -Y flips it 180° about X.
            secondaryMirror.radius = hubRadius + barLength / 2;
            secondaryMirror.height = bellRadius * 1.6f;
            if ( !mirrorsFaceUp ) {
                secondaryMirror.transform.localRotation = Quaternion.Euler(180, 0, 0);
            }
        }

        // This runs last so attachment points follow the new hub size.
        UpdateAttachmentsFromGeometry();
    }

    /// <summary>
    /// Window-lit bells are two hemispheres with the window-material top turned over, scaled by
    /// bellRadius; otherwise a sphere primitive of diameter 1 is scaled to 2 × bellRadius. The
    /// bells container must already exist.
    /// </summary>
    private GameObject CreateBell(Material mat, Color color) {
        GameObject newBell;
        if ( lighting == Lighting.Windows ) {
            newBell = new GameObject();
            GameObject top = HabPartUtils.CreateHemisphere("TopHalf", newBell.transform, true, mat, WindowMaterial(), color);
            GameObject bottom = HabPartUtils.CreateHemisphere("BottomHalf", newBell.transform, false, mat, null, color);
            top.transform.Rotate(180, 0, 0);
            newBell.transform.localScale = Vector3.one * bellRadius;
        } else {
            newBell = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            newBell.transform.localScale = Vector3.one * bellRadius * 2;
            newBell.GetComponent<Renderer>().material = mat;
        }
        newBell.transform.SetParent(bells.transform, false);
        return newBell;
    }

    /// <summary>
    /// Hub height is 2 × bellRadius, plus one bar cylinder and one sphere per bell.
    /// </summary>
    public override float SurfaceArea() {
        float area = 0;
        area += Geometry.CylinderArea(hubRadius, bellRadius * 2);
        area += Geometry.CylinderArea(barRadius, barLength) * numBells;
        area += Geometry.SphereArea(bellRadius) * numBells;
        return area;
    }

    public override float LivableArea(float maxSlope = 45, float minG = 0.5f, float maxG = 1.1f) {
        float hubDist = hubRadius + barLength;
        float bellStart = hubDist + bellRadius;
        float bellEnd = bellStart + bellRadius;
        // The soil at the bell floor is farthest from the axis and so has the bell's highest g; if
        // even that is below minG, nothing in any bell is livable.
        float bellEndR = bellEnd - soilDepth;
        float gravity = GAtRadius(bellEndR);
        if ( gravity < minG ) {
            return 0;
        }
        float innerR = bellRadius - soilDepth;
        // end first limits the band by slope. If g at the bell centre is below minG, end is
        // further cut to where g reaches minG.
        float maxDist = Geometry.SphereLatitudeToDistAlongAxis(innerR, maxSlope);
        float end = maxDist;
        float hubG = GAtRadius(bellStart);
        if ( hubG < minG ) {
            float r = RadiusAtG(minG);
            float hubToR = r - bellStart;
            float minDist = Geometry.XAtSphereRadius(innerR, hubToR);
            end = Mathf.Min(maxDist, minDist);
        }

        float minX = 0;
        // When the floor exceeds maxG, minX moves the band's near edge to the radius where g falls
        // to maxG; if that radius is short of the bell centre, the offset clamps to 0.
        if ( gravity > maxG ) {
            float maxR = RadiusAtG(maxG);
            float bellToMaxR = Mathf.Max(0, maxR - bellStart); // short of the bell's centre, the whole floor is over maxG
            minX = Geometry.XAtSphereRadius(innerR, bellToMaxR);
        }
        // When the maxG edge lies beyond the slope/minG edge, the band is empty.
        if ( minX > end ) {
            return 0;
        }
        // end and minX are distances from the bell's axis; the zone's height runs along that axis
        float bellArea = Geometry.SphereZoneArea(innerR, Geometry.XAtSphereRadius(innerR, minX) - Geometry.XAtSphereRadius(innerR, end));
        // All bells are identical, so one bell's zone area is multiplied by numBells.
        return bellArea * numBells;
    }

    public override void GetLivableGRange(out float minG, out float maxG, float maxSlope = 45) {
        minG = 0;
        maxG = 0;
        float hubDist = hubRadius + barLength;
        float bellStart = hubDist + bellRadius;
        float bellEnd = bellStart + bellRadius;
        float bellEndR = bellEnd - soilDepth;
        float innerR = bellRadius - soilDepth;
        // maxG comes from the floor's soil surface, and minG from the bell centre plus the offset
        // SphereLatitudeToDistToAxis returns for maxSlope.
        maxG = GAtRadius(bellEndR);
        float maxSlopeDist = Geometry.SphereLatitudeToDistToAxis(innerR, maxSlope);
        minG = GAtRadius(bellStart + maxSlopeDist);
    }

    public override float Volume() {
        float volume = 0f;
        volume += Geometry.CylinderVolume(hubRadius, bellRadius * 2);
        volume += Geometry.CylinderVolume(barRadius, barLength) * numBells;
        volume += Geometry.SphereVolume(bellRadius) * numBells;
        return volume;
    }

    public override float PressureShellThickness() {
        return Materials.Get(shellMaterial).PressureShellThickness(atmospheres, bellRadius);
    }

    public override Vector3 MomentsOfInertia() {
        float shieldThickness = TotalShieldThickness();
        float shieldDensity = TotalShieldDensity();
        // Inertia of one bell's shell about its own centre.
        Vector3 hollowI = Geometry.SpheroidShellI(bellRadius, shieldThickness, bellRadius, shieldDensity, AirDensity());
        // add shell mass to final I values
        float bellMass = Geometry.SphereVolume(bellRadius) * shieldDensity - Geometry.SphereVolume(bellRadius - shieldThickness) * (shieldDensity - AirDensity()); // a bell's mass: shell plus air

        Vector3 totalI = Vector3.zero;
        for ( int i = 0; i < numBells; ++i ) {
            // Reads the children of bells, so UpdateGeometry must have built them for the current
            // numBells.
            Transform trans = bells.transform.GetChild(i);
            Vector3 r = trans.localPosition;
            // Parallel-axis terms are squared distances from each axis: a bell at (0, 0, 170)
            // gives xx = yy = 28900 and zz = 0.
            float xx = new Vector3(0, r.y, r.z).sqrMagnitude;
            float yy = new Vector3(r.x, 0, r.z).sqrMagnitude;
            float zz = new Vector3(r.x, r.y, 0).sqrMagnitude;
            Vector3 I = new Vector3(hollowI.x + xx * bellMass, hollowI.y + yy * bellMass, hollowI.z + zz * bellMass);
            totalI += I;
        }

        // The hub shell is added only when the shield thickness fits within the hub radius.
        if ( shieldThickness <= hubRadius ) {
            totalI += Geometry.CylinderShellI(hubRadius, shieldThickness, bellRadius * 2, shieldDensity, AirDensity());
        }

        return totalI;
    }

    public override void UpdateLightLevel(HabDesign design, Orbit orbit) {
        if ( lighting != Lighting.Windows ) {
            base.UpdateLightLevel(design, orbit);
            return;
        }
        // A floor of 0.1 plus up to 0.9 from sunlight through the windows, capped at 1: sunlight 1
        // and window light 0.5 give 0.55.
        lightLevel = 0.1f;
        float sunlight = orbit == null ? 1 : orbit.PeakSunlight(); // No orbit while initializing
        lightLevel += 0.9f * sunlight * HabPartUtils.LightAtWindows(this, design, mirrorsFaceUp);
        if ( lightLevel > 1 ) {
            lightLevel = 1;
        }
    }

    public override bool GetWindowRadii(out float minRadius, out float maxRadius) {
        if ( secondaryMirror == null ) {
            return base.GetWindowRadii(out minRadius, out maxRadius);
        }
        // The window band is the mirror's height centred on its radius, 70 ± 40, or 30 to 110 with
        // defaults.
        minRadius = secondaryMirror.radius - secondaryMirror.height / 2;
        maxRadius = minRadius + secondaryMirror.height;
        return true;
    }

    public override void ApplyLightShadow(LightCalc lightCalc, bool plusYDirection) {
        // The hub shadows 0 to hubRadius, and each bell shadows its centre ± half its radius (145
        // to 195 with defaults), plus the mirror band when there is one.
        lightCalc.ApplyShadow(0, hubRadius);
        float shadowExtend = 0.5f; // if shadows far from the segments show up well, move this closer to 1
        float bellCenter = hubRadius + bellRadius + barLength;
        lightCalc.ApplyShadow(bellCenter - bellRadius * shadowExtend, bellCenter + bellRadius * shadowExtend);
        if ( secondaryMirror != null ) {
            float minRadius = secondaryMirror.radius - secondaryMirror.height / 2;
            float maxRadius = minRadius + secondaryMirror.height;
            lightCalc.ApplyShadow(minRadius, maxRadius);
        }
    }

    #region Interior
    private void EnsureInternalDataForSubpart(int subpart) {
        // Grows internalData until index subpart exists, padding with empty collections; a
        // ListCount of 0 and subpart 2 add three entries.
        if ( internalData == null ) {
            internalData = new GrfonCollection();
        }
        while ( subpart >= internalData.ListCount ) {
            internalData.Add(new GrfonCollection());
        }
    }

    public override GrfonCollection PackInternalDetail() {
        // Only the detail currently open is repacked into its slot, and other subparts keep their
        // stored data.
        if ( internalDetail != null ) {
            EnsureInternalDataForSubpart(internalDetail.subpartIndex);
            internalData[internalDetail.subpartIndex] = internalDetail.Pack();
        }
        return internalData;
    }

    public override InternalDetail UnpackInternalDetail(Transform container, int subpart = 0) {
        EnsureInternalDataForSubpart(subpart);
        GrfonCollection details = internalData[subpart] as GrfonCollection;
        // Recording subpartIndex makes a later PackInternalDetail write back to this same slot.
        internalDetail = InternalDetail.Instantiate(details, container);
        internalDetail.subpartIndex = subpart;
        return internalDetail;
    }
    #endregion

    #region Save and Restore
    override protected void AddSaveData(GrfonCollection data) {
        base.AddSaveData(data);
        // Persists all six geometry settings, with mirrorsFaceUp stored as 1 or 0.
        data["barLength"] = barLength;
        data["bellRadius"] = bellRadius;
        data["hubRadius"] = hubRadius;
        data["barRadius"] = barRadius;
        data["numBells"] = numBells;
        data["mirrorsFaceUp"] = mirrorsFaceUp ? 1 : 0;
    }

    override protected void ApplySaveData(GrfonCollection data) {
        base.ApplySaveData(data);
        // Missing keys fall back to these values, which differ from the field initializers: for
        // example bellRadius 100 rather than 50, and mirrorsFaceUp false.
        barLength = data.GetFloat("barLength", 100f);
        bellRadius = data.GetFloat("bellRadius", 100f);
        hubRadius = data.GetFloat("hubRadius", 25f);
        barRadius = data.GetFloat("barRadius", 5f);
        numBells = data.GetInt("numBells", 4);
        mirrorsFaceUp = data.GetInt("mirrorsFaceUp", 0) != 0;
    }
    #endregion
}
