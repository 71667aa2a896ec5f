/*
 * Models one building block of a habitat design as a Unity component. It holds shell, soil,
 * shielding, air, spin and lighting settings, and derives mass, cost, power, gravity and radiation
 * figures from abstract geometry members that subclasses supply. Parts link through a list of
 * attachment points that Initialize fills from LocalAttachmentPoints, and Attach, Detach,
 * ShiftDelta and spin spreading walk that list to reach neighbours. Per-location city detail is
 * held either packed as GRFON in internalData or unpacked into an InternalDetail, and most
 * accessors read whichever is present. GetSaveData and ApplySaveData round-trip a part, and
 * GetReadouts builds the designer's live readouts and controls, which write straight into these
 * fields.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GRFON;

/// <summary>
/// Abstract base class for the parts that a habitat is built from. Each 
/// HabPart has attachment points that other parts can be joined to, 
/// carries shell, soil, shielding, air and lighting settings, and computes 
/// mass, cost, power and the readouts shown in the designer.
/// </summary>
public abstract class HabPart: MonoBehaviour {
    public abstract string TypeName { get; }
    /// <summary>
    /// Stored and saved separately from transform.position, so the design placement survives even
    /// after the live transform is moved.
    /// </summary>
    public Vector3 designPos;
    public Quaternion designRotation;
    /// <summary>
    /// Soil depth in meters. Below 0.25 it counts as bare metal: GrassAtAltitude returns 0 and
    /// GroundMaterial picks the metal ground.
    /// </summary>
    public float soilDepth = 1;
    public bool animate;
    public float spinRPM;
    public float atmospheres = 0.9f;
    public float absorptivity = 0.3f;
    /// <summary>
    /// Extra shielding mass in kg/m²; the designer control shows it in t/m² and multiplies by 1000
    /// on change.
    /// </summary>
    public float shielding;
    public Materials.ID shellMaterial = Materials.ID.Steel;
    public Lighting lighting = Lighting.Electric;
    public float lightLevel;
    
    /// <summary>
    /// Reads from the unpacked detail when it exists, else from the packed data with 0 as default.
    /// The setter writes both, so a later PackInternalDetail or UnpackInternalDetail sees the same
    /// value.
    /// </summary>
    public float grassFraction {
        get { return internalDetail != null ? 
              internalDetail.grassFraction : 
              internalData.GetFloat ("grassFrac", 0); }
        set { 
            if (internalDetail != null) 
                internalDetail.grassFraction = value; 
            internalData ["grassFrac"] = value; 
        }
    }

    /// <summary>
    /// Same dual-source pattern as grassFraction: reads the live detail if unpacked, otherwise
    /// rebuilds a DailyIncome from the saved "income" collection each time it is read.
    /// </summary>
    public DailyIncome dailyIncome {
        get { return internalDetail != null ? internalDetail.dailyIncome :
                    DailyIncome.FromGRFON(internalData.GetCollection("income", false)); }
        set { 
            if (internalDetail != null) 
                internalDetail.dailyIncome = value; 
            internalData ["income"] = value.ToGRFON (); 
        }
    }

    public Services services; // Services available at this location
    public bool debugBuildOnStart;

    /// <summary>
    /// Packed GRFON form of the city detail. It is replaced wholesale by PackInternalDetail
    /// whenever internalDetail exists.
    /// </summary>
    protected GrfonCollection internalData;
    protected InternalDetail internalDetail;

    /// <summary>
    /// One entry per local attachment point, in the same order. Save data and Attach(HabPart, int)
    /// refer to entries by this index.
    /// </summary>
    protected List<AttachmentInfo> attachments;

    void Awake ()
    {
        // Unity runs Awake when the component is created, so the list exists before Initialize or
        // ApplySaveData add to it or read it.
        attachments = new List<AttachmentInfo> ();
    }

    void Start() {
        // Debug path: builds geometry only. No attachment points are created, unlike Initialize.
        if (debugBuildOnStart)
            CreateGeometry (DefaultMaterial());
    }

    public override string ToString ()
    {
        return string.Format ("[HabPart {0} at {1}]", TypeName, transform.position);
    }

    public virtual bool IsSkirt() { return false; }
    public virtual float SkirtRadius() { return 0; }
    public abstract bool IsHabModule();

    /// <summary>
    /// Order matters: geometry is built and updated before the attachment entries are made, and
    /// entries are appended in LocalAttachmentPoints order, which fixes the indices used by joins.
    /// Calling it twice appends a second set of entries.
    /// </summary>
    public virtual void Initialize() {
        CreateGeometry(DefaultMaterial());
        UpdateGeometry();
        foreach (Vector3 localPoint in LocalAttachmentPoints()) {
            attachments.Add(new AttachmentInfo(this, localPoint));
        }
    }
    protected abstract void CreateGeometry(Material mat);
    protected abstract List < Vector3 > LocalAttachmentPoints();

    public virtual float MaxWaterDepth() { return 10f; }
    public virtual float WaterBaseRadius() { return 0f; } // 0 means no bowl for water

    public virtual DailyIncome IntrinsicIncome() {
        return new DailyIncome();
    }

    /// <summary>
    /// Adds this part's daily CO2 into the caller's running totals. Without unpacked detail, the
    /// whole annual figure from services goes to "other", e.g. 3650 kg/yr adds 10 kg/day.
    /// </summary>
    public void GetDailyCO2(Colony colony, ref float trees, ref float buildings, ref float other) {
        if (internalDetail != null)
            internalDetail.GetDailyCO2(colony, ref trees, ref buildings, ref other);
        else
            other += services.kgCO2perYear / 365;
    }

    /// <summary>
    /// True as soon as any city part needs water and has no supply; false when the detail is not
    /// unpacked.
    /// </summary>
    public bool HasWaterShortages()
    {
        if (internalDetail == null)
            return false;
        foreach (var p in internalDetail.cityParts)
            if (p.waterNeed > 0 && ! p.hasWaterSupply)
                return true;
        return false;
    }

    /// <summary>
    /// Grass cover from 0 to 1 at a given altitude in the bowl. With a base radius of 100 and water
    /// depth 5, the water surface sits at 95, so altitude 90 gives 1, 94.5 gives 0.5 and 96 gives
    /// 0.
    /// </summary>
    public float GrassAtAltitude(float altitude) {
        if (soilDepth < 0.25f)
            return 0f;
        if (internalDetail.waterDepth <= 0) // some grass grows almost anywhere
            return 1;
        else {
            float waterDepthAtPoint = WaterBaseRadius() - internalDetail.waterDepth; // this is the z (depth) of the surface that water wants to be at. Below that, it's wet.
            return Mathf.Clamp01(waterDepthAtPoint - altitude); // dry by one meter depth
        }
    }
    protected Material GroundMaterial() { return soilDepth < 0.25f ? GlobalProperties.instance.metalGroundMaterial : GlobalProperties.instance.groundMaterial; }
    protected virtual Material DefaultMaterial() { return Skins.instance.metalMat; }
    protected Material WindowMaterial() { return Skins.instance.windowMat; }
    // On creation, the orientation of the part in the habitat.  Subclasses
    // should override as needed.
    public virtual Quaternion DefaultOrientation() { return Quaternion.identity; }

    /// <summary>
    /// Moves this part by worldDelta, then hands the same list to each attachment. Every part
    /// reached in one shift shares one list, which records that this part has already moved.
    /// </summary>
    public void ShiftDelta(Vector3 worldDelta, List < HabPart > alreadyShifted = null) {
        transform.position += worldDelta;
        if (alreadyShifted == null)
            alreadyShifted = new List< HabPart >();
        alreadyShifted.Add(this);
        foreach (AttachmentInfo peer in attachments) {
            peer.ShiftDelta(worldDelta, alreadyShifted);
        }
    }
    /// <summary>
    /// Converts an absolute target into a delta from the current position, so all attached parts
    /// move by that same delta.
    /// </summary>
    public void ShiftTo(Vector3 newWorldPos) {
        ShiftDelta (newWorldPos - transform.position);
    }
    /// <summary>
    /// Re-places attachment entries after the geometry changes. It returns early if there are fewer
    /// entries than local points, e.g. before Initialize. Each entry gets a fresh list seeded with
    /// this part.
    /// </summary>
    public void UpdateAttachmentsFromGeometry() {
        List<Vector3> locals = LocalAttachmentPoints();
        if (attachments.Count < locals.Count)
            return;
        for (int i = 0; i < locals.Count; ++i) {
            // Starting each list with this part marks it as already placed for the attachment's
            // shift.
            var shiftedParts = new List<HabPart>();
            shiftedParts.Add(this);
            attachments[i].ShiftToLocal(locals[i], shiftedParts);
        }
    }
    public List<AttachmentInfo> Attachments() { return attachments; } // you need to know the index of the Attachments to get the attached part. No safety here.

    protected virtual void UpdateGeometry() {
    }

    protected virtual void UpdateMaterial() {
        // Any positive shielding switches every non-window renderer to the shield skin; zero
        // switches back to metal.
        Material mat = shielding > 0 ? Skins.instance.shieldMat : Skins.instance.metalMat;
        bool changed = false;
        foreach (Renderer r in gameObject.GetComponentsInChildren<Renderer>())
            if (! NoShieldMat(r.gameObject) && r.material.name != mat.name + " (Instance)") {
                r.material = mat;
                changed = true;
            }
        // Announces only when at least one renderer actually changed, so repeated calls with the
        // same shielding stay quiet.
        if (changed) AnnounceExtensions.Announce (this, "CheckTint", AnnouncementScope.Global, this);
    }

    protected virtual bool NoShieldMat(GameObject gobj) {
        return gobj.layer == HabPartUtils.windowLayer;
    }

    /// <summary>
    /// Lets neighbours rebuild their geometry, e.g. after this part changes shape. Empty entries
    /// and entries without a target are skipped.
    /// </summary>
    protected void UpdateAttachedParts() {
        foreach (AttachmentInfo peer in attachments)
            if (peer != null && peer.target != null)
                peer.target.UpdateGeometry();
    }

    /// <summary>
    /// Matches a world position to an attachment entry within a distance of about 0.03 (squared
    /// distance under 0.001). Returns -1 when none is that close.
    /// </summary>
    int AttachmentPointIndex(Vector3 worldPosition) {
        for (int i = 0; i < attachments.Count; ++i) {
            Vector3 point = attachments[i].position;
            if ((point - worldPosition).sqrMagnitude < 0.001f)
                return i;
        }
        return -1;
    }
    
    /// <summary>
    /// Resolves a world position to an index and delegates. A miss is only logged, and no link is
    /// made.
    /// </summary>
    public void Attach(HabPart otherPart, Vector3 worldPosition) {
        var myIndex = AttachmentPointIndex(worldPosition);
        if (myIndex < 0) {
            Debug.Log(String.Format("{0} couldn't find attachment point at {1}", this, worldPosition));
            return;
        }
        Attach(otherPart, myIndex);
    }

    /// <summary>
    /// Records the link only in this part's own entry. The other part's attachment list is not
    /// changed here; both parts just get their NoteAttachment hook. Out-of-range indices are logged
    /// and ignored.
    /// </summary>
    public void Attach(HabPart otherPart, int attachmentPointIndex) {
        if (attachmentPointIndex < 0 || attachmentPointIndex >= attachments.Count) {
            Debug.Log(String.Format("{0} has no attachment point index {1}", this, attachmentPointIndex));
            return;
        }
        attachments[attachmentPointIndex].target = otherPart;
        NoteAttachment(otherPart);
        otherPart.NoteAttachment(this);
    }

    protected virtual bool Usable(AttachmentInfo atch) { return true; }
    /// <summary>
    /// Picks the free, usable attachment whose direction from the part centre is closest in angle
    /// to dir. Vector3.Angle returns 0 to 180, so the 200 start value lets the first candidate
    /// always win. Returns null when every point is taken, unusable or at the centre.
    /// </summary>
    public AttachmentInfo FreePointInDirection(Vector3 dir) {
        AttachmentInfo bestMatch = null;
        float bestSoFar = 200;

        foreach (var atch in attachments) {
            if (atch.target != null)
                continue;
            if (! Usable(atch))
                continue;
            Vector3 delta = atch.position - transform.position;
            if (delta.sqrMagnitude < 0.01f) // tiny attachment joint, ignore
                continue;
            float angle = Vector3.Angle(dir, delta);
            if (angle < bestSoFar) {
                bestSoFar = angle;
                bestMatch = atch;
            }
        }
        return bestMatch;
    }

    /// <summary>
    /// Only joined attachments pointing more than 150° away from the drag, i.e. nearly opposite it,
    /// are candidates, and the most opposite one wins.
    /// </summary>
    public bool DetachInDirection(Vector3 dragDelta) {
        bool detached = false;
        AttachmentInfo bestMatch = null;
        float bestSoFar = 150;

        // Find the attachment we're being dragged away from, based on its
        // orientation: the one pointing most nearly opposite the drag.
        foreach (var atch in attachments) {
            if (atch.target == null)
                continue;
            Vector3 delta = atch.position - transform.position;
            // A point at the part centre has no direction of its own, so straight up stands in for
            // it.
            if (delta.sqrMagnitude < 0.01f) // tiny attachment joint, ignore
                delta = Vector3.up;
            float angle = Vector3.Angle(dragDelta, delta);
            if (angle > bestSoFar) {
                bestSoFar = angle;
                bestMatch = atch;
            } else {
                // Repeat look using the other part.
                Vector3 point = atch.target.transform.position;
                delta = point - atch.position;
                if (delta.sqrMagnitude < 0.01f) // tiny attachment joint, ignore
                    delta = -Vector3.up;
                angle = Vector3.Angle(dragDelta, delta);
                if (angle > bestSoFar) {
                    bestSoFar = angle;
                    bestMatch = atch;
                }
            }
        }

        // The peer clears its entries that point at this part (firing its NoteDetachment), and
        // this entry is cleared directly. The result reports only whether the peer side had a
        // link.
        if (bestMatch != null && bestMatch.target != null) {
            if (bestMatch.target.Detach(this)) 
                detached = true;
            bestMatch.target = null;
        }
        return detached;
    }

    /// <summary>
    /// Clears every entry that points at otherPart and fires NoteDetachment once per cleared entry.
    /// Returns false if none matched.
    /// </summary>
    public bool Detach(HabPart otherPart) {
        bool detached = false;
        foreach (var atch in attachments)
            if (atch.target == otherPart) {
                atch.target = null;
                NoteDetachment(otherPart);
                detached = true;
            }
        return detached;
    }

    /// <summary>
    /// Breaks each link on both sides so neither part keeps a reference to the other.
    /// </summary>
    protected void DetachFromAll() {
        foreach (var atch in attachments) {
            if (atch.target != null) {
                HabPart p = atch.target;
                Detach (p);
                p.Detach (this);
            }
        }
    }

    protected virtual void NoteAttachment(HabPart otherPart) { // subclasses can override to do the right thing
    }
    protected virtual void NoteDetachment(HabPart otherPart) { // subclasses can override to do the right thing
    }

    /// <summary>
    /// Default radius of 10 for subclasses without a size of their own.
    /// </summary>
    public virtual float PreferredBearingRadius() { return 10f; }

    /// <summary>
    /// Copies this part's spin to every part reachable without passing a bearing, including this
    /// part itself.
    /// </summary>
    public void SpreadSpinToOtherParts() {
        List < HabPart > neighbors = new List < HabPart >();
        FindSameSpinNeighbors(neighbors);
        foreach (var p in neighbors)
            p.spinRPM = spinRPM;
    }
    /// <summary>
    /// Depth-first walk that adds parts to neighbors. The list also serves as the visited set, so
    /// cycles of joined parts end. Bearings are never entered from a neighbour, and a bearing at
    /// the start collects only itself.
    /// </summary>
    private void FindSameSpinNeighbors(List < HabPart > neighbors) {
        neighbors.Add(this);
        if (ActsAsBearing ()) // don't check additional parts if this part acts as a bearing
            return;
        foreach (var peer in attachments) {
            if (peer.target == null)
                continue;
            if (neighbors.Contains(peer.target) || peer.target.ActsAsBearing())
                continue;
            peer.target.FindSameSpinNeighbors(neighbors);
        }
    }
    public virtual bool ActsAsBearing() { return false; }

    public virtual GameObject CreateTerrain() { return null; }
    public virtual DimensionMap GetMapping() { return null; }
    /// <summary>
    /// Counts city parts of type T. Without unpacked detail, it scans the packed child collections
    /// and matches their "class" string against T's simple class name.
    /// </summary>
    public int CountPartsOfType <T>() {
        if (internalDetail == null) {
            // The given type name, e.g. CityPartTree
            string typeName = typeof (T).Name;
            // Without unpacked detail, count the saved city parts whose
            // "class" entry matches the requested type.
            int count = 0;
            if (internalData != null) {
                foreach (var node in internalData) {
                    if (node is GrfonCollection && (node as GrfonCollection).GetString("class", "").Equals(typeName)) count++;
                }
            }
            return count;
        }
        // With unpacked detail, it uses a runtime type test on the live parts.
        return internalDetail.cityParts.Count(x => x is T);
    }
    // Determine the provided services based on the city parts present ...
    public void UpdateServices(Colony colony) {
        if (internalDetail != null) {
            services = new Services ();
            foreach (var p in internalDetail.cityParts)
                services += p.GetServices(colony);
        }
    }
    
    /// <summary>
    /// Resets income to the part's intrinsic income, then lets each city part add its share, so
    /// repeated calls do not accumulate.
    /// </summary>
    public void UpdateIncome(Colony colony) {
        if (internalDetail == null)
            return;
        internalDetail.dailyIncome = IntrinsicIncome ();
        foreach (var p in internalDetail.cityParts)
            p.AddIncomeTo (internalDetail.dailyIncome);
    }

    public virtual void UpdateLightLevel (HabDesign design, Orbit orbit)  {
        // Base rule: no lighting is dark, electric is full light, and windows get 0.1. Subclasses
        // can compute window light from design and orbit.
        if (lighting == Lighting.None)
            lightLevel = 0;
        else if (lighting == Lighting.Electric)
            lightLevel = 1;
        else
            lightLevel = 0.1f;
    }

    /// <summary>
    /// The default reports no window band, with both radii set to 0.
    /// </summary>
    public virtual bool GetWindowRadii (out float minRadius, out float maxRadius) {
        minRadius = maxRadius = 0;
        return false;
    }
    public virtual void ApplyLightShadow (LightCalc lightCalc, bool plusYDirection) {
    }

    /// <summary>
    /// Shell and shielding both scale with surface area, while soil adds SoilMass, which covers
    /// only livable area.
    /// </summary>
    public virtual float ShellMass() { return SurfaceArea() * (PressureShellMassPerM2() + shielding) + SoilMass(); }
    public virtual float PressureShellMass() { return PressureShellMassPerM2() * SurfaceArea(); }
    /// <summary>
    /// Mass per square meter of pressure shell is thickness times density, e.g. 0.01 m at 8000
    /// kg/m³ gives 80 kg/m².
    /// </summary>
    public float PressureShellMassPerM2() {
        float th = PressureShellThickness();
        float kgPerM3 = Materials.Get(shellMaterial).kgPerM3;
        return th * kgPerM3;
    }
    public float SoilMassPerM2() {
        // E.g. 1 m of soil at 1500 kg/m³ gives 1500 kg/m².
        return soilDepth * Materials.Soil.kgPerM3;
    }
    public virtual float SoilMass() {
        return SoilMassPerM2() * LivableArea();
    }
    public virtual float ExtraShieldMass() { return shielding * SurfaceArea(); }

    public float TotalShieldPerM2() { return PressureShellMassPerM2() + SoilMassPerM2() + shielding; }
    /// <summary>
    /// Converts shielding mass to a thickness by treating it as 1500 kg/m³ material, e.g. 3000
    /// kg/m² counts as 2 m.
    /// </summary>
    public float TotalShieldThickness() { return PressureShellThickness() + soilDepth + shielding / 1500.0f; }
    /// <summary>
    /// Average density of the whole wall stack, as areal mass over total thickness.
    /// </summary>
    public float TotalShieldDensity() { return TotalShieldPerM2() / TotalShieldThickness(); }

    /// <summary>
    /// 1.2 kg/m³ per atmosphere, so the default 0.9 atm gives 1.08 kg/m³.
    /// </summary>
    public float AirDensity() { return 1.2f * atmospheres; }
    public abstract float SurfaceArea();
    public abstract float LivableArea (float maxSlope = 45f, float minG = 0.5f, float maxG = 1.1f);
    public abstract float Volume();
    public float AirMass() { return Volume() * AirDensity(); }
    public virtual float Mass() { return ShellMass() + AirMass(); }
    public abstract float PressureShellThickness();
    public abstract Vector3 MomentsOfInertia();
    /// <summary>
    /// Material cost per kilogram for shell, soil and extra shielding. Electric lighting adds 100
    /// per unit of livable area.
    /// </summary>
    public virtual double BaseCost() {
        double shellMatBaseCost = Materials.Get(shellMaterial).baseCost;
        double soilMatBaseCost = Materials.Soil.baseCost;
        double shieldBaseCost = 1;
        double cost = PressureShellMass() * shellMatBaseCost + SoilMass() * soilMatBaseCost + ExtraShieldMass() * shieldBaseCost;
        if (lighting == Lighting.Electric) {
            double lightCost = 100;
            cost += LivableArea() * lightCost;
        }
        return cost;
    }
    /// <summary>
    /// Adds the launch cost: the total mass times the orbit's cost per kilogram, scaled by a factor
    /// the mod manager supplies for that orbit.
    /// </summary>
    public virtual double Cost(Orbit orbit) {
        float costPerKg = orbit.costPerKg;
        return BaseCost() + Mass() * costPerKg * ModManager.CostFactorForOrbit (orbit.identifier);
    }
    /// <summary>
    /// Negative means consumption. E.g. 1000 of livable area and 5000 of surface give -25005;
    /// electric lighting adds -280000 for -305005.
    /// </summary>
    public virtual float EnergyProduction(Orbit orbit = null) { 
        float area = LivableArea ();
        float production = -25 * area - 0.001f * SurfaceArea(); // Base power to keep the equipment running
        if (lighting == Lighting.Electric)
            // Plus the cost of the lights
            production += -280 * area;
        return production;
    }
    public virtual bool EnergyProductionVaries() { return false; }

    /// <summary>
    /// Volume to the two-thirds power, e.g. a volume of 1000 gives 100.
    /// </summary>
    public virtual float AreaFacingSun() { return Mathf.Pow (Volume(), 0.6666667f); } // fudge factor for amount of external exposure from this part

    /// <summary>
    /// Centripetal acceleration r·ω² in units of 9.81. At 2 RPM, ω ≈ 0.209 rad/s, so r = 224 gives
    /// about 1.0 g.
    /// </summary>
    public float GAtRadius(float r) {
        float omega = spinRPM * Mathf.PI * 2.0f / 60.0f;
        float acceleration = r * omega * omega;
        return acceleration / 9.81f;
    }
    /// <summary>
    /// Inverse of GAtRadius: 1 g at 2 RPM needs about 224. With zero spin the divisor is 0, and
    /// float division yields infinity.
    /// </summary>
    public float RadiusAtG(float g) {
        float omega = spinRPM * Mathf.PI * 2.0f / 60.0f;
        return g * 9.81f / (omega * omega);
    }
    public virtual void GetLivableGRange (out float minG, out float maxG, float maxSlope = 45) {
        minG = 0; maxG = 0;
    }
    
    /// <summary>
    /// Compute the stability ratio (the ratio of the spin-axis moment
    /// of inertia to the maximum off-axis MOI.)
    /// </summary>
    /// <returns>The stability ratio.</returns>
    public float StabilityRatio() {
        // Y is taken as the spin axis; the larger of the X and Z moments is the denominator. E.g.
        // (100, 150, 120) gives 1.25, just above the 1.2 caution mark in the readout.
        Vector3 mois = MomentsOfInertia ();
        float denom = Mathf.Max (mois.x, mois.z);
        // A zero off-axis moment returns 0 instead of dividing by it.
        if (denom == 0)
            return 0;
        return mois.y / denom;
    }

    public float TiltDegrees() {
        // Angle between world up and the part's up axis, from 0 to 180 degrees.
        return Vector3.Angle(Vector3.up, transform.up);
    }

    /// <summary>
    /// Builds the designer's readout list in display order. Each update delegate recomputes its
    /// value from the current fields each time it is called, and each control writes its value
    /// straight back into a field.
    /// </summary>
    public List<Readout> GetReadouts(HabDesigner designer) {
        List<Readout> readouts = new List<Readout>();
        Readout rd;
        Control ctl;

        rd = new Readout("anl/cost", "Untitled", "");
        // The mass title carries the unit picked for the current mass, so it is rebuilt on every
        // update along with the value.
        rd.update += delegate(object sender, EventArgs e) { float mass = Mass(); (sender as Readout).title = String.Format("Part Mass ({0})", TextUtils.MassUnits(mass)); (sender as Readout).value = TextUtils.Mass(mass); };
        rd.infoButtonAction += delegate(object sender, EventArgs e) { InfoPanelMass.Show((sender as Readout).BoundsOnScreen, this); };
        readouts.Add(rd);

        rd = new Readout("anl/cost", "Untitled", "");
        rd.update += delegate(object sender, EventArgs e) { float vol = Volume(); (sender as Readout).title = String.Format("Volume ({0})", TextUtils.VolumeUnits(vol)); (sender as Readout).value = TextUtils.Volume(vol); };
        readouts.Add(rd);

        rd = new Readout("anl/cost", "Untitled", "");
        rd.update += delegate(object sender, EventArgs e) { float airMass = AirMass(); (sender as Readout).title = String.Format("Air ({0})", TextUtils.MassUnits(airMass)); (sender as Readout).value = TextUtils.Mass(airMass); };
        readouts.Add(rd);

        rd = new Readout("anl/cost", "Untitled", "");
        // Cost depends on the orbit chosen in the designer, read when the readout updates.
        rd.update += delegate(object sender, EventArgs e) { double cost = Cost(designer.analysisOrbit); (sender as Readout).title = String.Format("Part Cost ({0})", designer.analysisOrbit.shortName); (sender as Readout).value = TextUtils.Dollars(cost); };
        rd.infoButtonAction += delegate(object sender, EventArgs e) { InfoPanelCost.Show((sender as Readout).BoundsOnScreen, this, designer); };
        readouts.Add(rd);

        rd = new Readout("anl/appeal", "Untitled", "");
        rd.update += delegate(object sender, EventArgs e) { float livable = LivableArea(); (sender as Readout).title = String.Format("Livable Area ({0})", TextUtils.AreaUnits(livable)); (sender as Readout).value = TextUtils.Area(livable); };
        rd.infoButtonAction += delegate(object sender, EventArgs e) { InfoPanelStatic.Show((sender as Readout).BoundsOnScreen, new Vector2(280f,150f), "Livable Area", "The \"Livable Area\" of each colony part is the area with a gravity level between 0.5 and 1.1 G, and a slope less than 45°."); };
        readouts.Add(rd);

        rd = new Readout("anl/appeal", "Untitled", "");
        rd.title = "Stability Ratio";
        // Flagged with a caution when the ratio is below 1.2.
        rd.update += delegate(object sender, EventArgs e) { float ratio = StabilityRatio(); (sender as Readout).value = TextUtils.Format(ratio); (sender as Readout).caution = ratio < 1.2f; };
        rd.infoButtonAction += delegate(object sender, EventArgs e) { InfoPanelStability.Show((sender as Readout).BoundsOnScreen, this); };
        readouts.Add(rd);

        readouts.Add(new GroupTitleReadout("anl/bio", "Radiation", false));

        rd = new Readout("anl/bio", "Untitled", "");
        // Shown in t/m², so kilograms are multiplied by 0.001.
        rd.update += delegate(object sender, EventArgs e) { float shield = TotalShieldPerM2(); (sender as Readout).title = "Total Shielding (t/m²)"; (sender as Readout).value = TextUtils.Format(shield * 0.001f); };
        rd.infoButtonAction += delegate(object sender, EventArgs e) { InfoPanelShielding.Show((sender as Readout).BoundsOnScreen, this); };
        readouts.Add(rd);

        rd = new Readout("anl/bio", "Untitled", "");
        // The orbit's dose model turns total areal shielding into rem per year; above 0.5 the
        // readout is flagged.
        rd.update += delegate(object sender, EventArgs e) { float shield = TotalShieldPerM2(); float radiation = designer.analysisOrbit.CalcDosePerYear(shield); (sender as Readout).title = "Radiation (rem/yr)"; (sender as Readout).value = TextUtils.Format(radiation); (sender as Readout).caution = radiation > 0.5f; };
        rd.infoButtonAction += delegate (object sender, EventArgs e) { InfoPanelRadiation.Show((sender as Readout).BoundsOnScreen, this); };
        readouts.Add(rd);

        // Bearings get no spin or soil controls.
        if (! ActsAsBearing()) {
            ctl = new Control("ctl/use", "Spin (RPM)", spinRPM);
            ctl.minValue = -10;
            ctl.maxValue = 10;
            ctl.update += delegate(object sender, EventArgs e) { (sender as Readout).value = TextUtils.Format(spinRPM); };
            // A new spin is pushed to every part reachable without crossing a bearing, so the
            // whole group turns together.
            ctl.Changed += delegate(object sender, EventArgs e) { spinRPM = (sender as Control).curValue; SpreadSpinToOtherParts(); Advisor.Demonstrated("designSpinForGravity"); };
            // Hovering tints the whole same-spin group; leaving keeps only this part tinted.
            ctl.mouseEnter += delegate(object sender, EventArgs e) { List < HabPart > neighbors = new List < HabPart >(); FindSameSpinNeighbors(neighbors); foreach (var p in neighbors) designer.TintPart(p, true); };
            ctl.mouseExit += delegate(object sender, EventArgs e) { List < HabPart > neighbors = new List < HabPart >(); FindSameSpinNeighbors(neighbors); foreach (var p in neighbors) designer.TintPart(p, p == this); };
            readouts.Add(ctl);

            ctl = new Control("ctl/use", "Soil Depth (m)", soilDepth);
            ctl.minValue = 0f;
            ctl.maxValue = 10f;
            ctl.update += delegate(object sender, EventArgs e) { (sender as Readout).value = TextUtils.Format(soilDepth); };
            ctl.Changed += delegate(object sender, EventArgs e) { soilDepth = (sender as Control).curValue; };
            readouts.Add(ctl);
        }

        if (! (this is HabExternalPart)) {
            // The control works in t/m² while the field stores kg/m²: entering 2.5 stores 2500,
            // and UpdateMaterial swaps the skin when shielding becomes or stops being positive.
            ctl = new Control("ctl/use", "Shielding (t/m²)", shielding * 0.001f);
            ctl.minValue = 0f;
            ctl.maxValue = 15f;
            ctl.update += delegate(object sender, EventArgs e) { (sender as Readout).value = TextUtils.Format(shielding * 0.001f); };
            ctl.Changed += delegate(object sender, EventArgs e) { shielding = (sender as Control).curValue * 1000f; UpdateMaterial(); };
            readouts.Add (ctl);

            ctl = new Control("ctl/use", "Air Pressure (atm)", atmospheres);
            ctl.minValue = 0f;
            ctl.maxValue = 1f;
            ctl.update += delegate(object sender, EventArgs e) { (sender as Readout).value = TextUtils.Format(atmospheres); };
            ctl.Changed += delegate(object sender, EventArgs e) { atmospheres = (sender as Control).curValue; };
            readouts.Add(ctl);

            // Finds the shell among the tensile materials; -1 if it is not one of them.
            int shellIndex = Array.FindIndex(Materials.Tensile, x => x.id == shellMaterial);
            PopupReadout pop = new PopupReadout("ctl/use", "Shell", Materials.Tensile.Select(x => x.name).ToArray(), Mathf.Max(shellIndex, 0));
            pop.selectedItemIndex = shellIndex;  // -1, shown as "Select...", for a shell that is not a tensile material
            // Switching shell changes mass and cost, so geometry is refreshed and palettes are
            // told to update.
            pop.Changed += delegate(object sender, EventArgs e) { shellMaterial = Materials.Tensile[(sender as PopupReadout).selectedItemIndex].id; UpdateGeometry(); AnnounceExtensions.Announce(this, "UpdatePalettes", AnnouncementScope.Global, this); };
            readouts.Add(pop);

            // The popup index is cast back to the enum, which works because GetNames lists None,
            // Electric, Windows in value order 0, 1, 2.
            pop = new PopupReadout("ctl/use", "Lighting", Enum.GetNames(typeof(Lighting)), (int)lighting);
            pop.Changed += delegate(object sender, EventArgs e) { lighting = (Lighting)((sender as PopupReadout).selectedItemIndex); UpdateGeometry(); AnnounceExtensions.Announce(this, "UpdatePalettes", AnnouncementScope.Global, this); };
            readouts.Add(pop);
        }

        readouts.Add(new GroupTitleReadout("anl/bio", "Power", true));

        rd = new Readout("anl/bio", "Untitled", "");
        // Positive values show as production (or peak production when output varies), negative
        // values as consumption with the sign dropped, and zero changes only the title.
        rd.update += delegate(object sender, EventArgs e) { float energyProduction = EnergyProduction(designer.analysisOrbit); if (energyProduction > 0) { (sender as Readout).title = String.Format("{1} ({0})", TextUtils.PowerUnits(energyProduction), (EnergyProductionVaries() ? "Peak Production" : "Production")); (sender as Readout).value = TextUtils.Power(energyProduction); } else if (energyProduction < 0) { (sender as Readout).title = String.Format("Consumption ({0})", TextUtils.PowerUnits(-energyProduction)); (sender as Readout).value = TextUtils.Power(-energyProduction); } else { (sender as Readout).title = "(No power.)"; } };
        readouts.Add(rd);

        // The designer appends its net power readout; subclass readouts follow via AddReadouts.
        designer.AddNetPowerReadout(readouts);

        AddReadouts(readouts, designer);

        return readouts;
    }
    protected virtual void AddReadouts(List<Readout> readouts, HabDesigner designer) {
    }

    // An enum for exterior lighting 
    public enum Lighting {
        /// <summary>
        /// Order and values are relied on by the lighting popup, which maps list index to enum
        /// value.
        /// </summary>
        None, Electric, Windows
    }

    // Grab all current data including internal detail
    public virtual GrfonCollection PackInternalDetail() {
        // When detail is live, its packed form replaces internalData, so values set only on
        // internalData are overwritten by the detail's own values.
        if (internalDetail != null)
            internalData = internalDetail.Pack();
        return internalData;
    }

    // Reconstitute from GRFON
    public virtual InternalDetail UnpackInternalDetail(Transform container, int subpart = 0) {
        // Nothing to unpack returns null and leaves internalDetail unchanged.
        if (internalData == null)
            return null;
        internalDetail = InternalDetail.Instantiate(internalData, container);
        // If the saved data has no income yet, fall back to the
        // intrinsic income of this part.
        if (internalDetail.dailyIncome.Total() == 0)
            internalDetail.dailyIncome = IntrinsicIncome ();
        return internalDetail;
    }

    public class InternalDetail {
        /// <summary>
        /// Defaults to full grass; Instantiate also uses 1.0 when the save has no value.
        /// </summary>
        public float grassFraction = 1.0f;
        public GrfonCollection terrainData;
        public GrfonNode zoneData; // We don't touch this
        public float waterDepth;
        public DailyIncome dailyIncome;
        public int subpartIndex;
        public InternalDetail() {
            _cityParts = new List<CityPart>();
            _waterSources = new List<CityPart>();
        }
        private List<CityPart> _cityParts;
        /// <summary>
        /// Callers get a read-only view, so changes have to go through Add and Remove, which keep
        /// the water-source list in step.
        /// </summary>
        public ReadOnlyCollection<CityPart> cityParts { get { return _cityParts.AsReadOnly(); } }
        private List<CityPart> _waterSources;
        public ReadOnlyCollection<CityPart> waterSources { get { return _waterSources.AsReadOnly(); } }

        /// <summary>
        /// A part whose water use, computed with no colony, is negative produces water, and is also
        /// tracked as a source.
        /// </summary>
        public void Add(CityPart part) {
            _cityParts.Add(part);
            if (part.GetServices(null).waterUsePerDay < 0)
                _waterSources.Add(part);
        }

        public void Remove(CityPart part) {
            // List.Remove on an absent item is a no-op, so removing a non-source from both lists
            // is harmless.
            _cityParts.Remove(part);
            _waterSources.Remove(part);
        }

        /// <summary>
        /// Splits each city part's daily CO2, its annual figure divided by 365, into tree, building
        /// and other totals; parts with zero are skipped.
        /// </summary>
        public void GetDailyCO2(Colony colony, ref float trees, ref float buildings, ref float other) {
            foreach (var part in _cityParts) {
                float partCO2 = part.GetServices(colony).kgCO2perYear / 365;
                if (partCO2 == 0)
                    continue;
                if (part is CityPartTree)
                    trees += partCO2;
                else if (part is CityPartBuilding)
                    buildings += partCO2;
                else
                    other += partCO2;
            }
        }
        // Convert back from GRFON saved form
        public static InternalDetail Instantiate(GrfonCollection data,
                                                 Transform container) {
                                              
            var detail = new InternalDetail();
            detail.terrainData = data.GetCollection("terrain", false);
            detail.waterDepth = data.GetFloat("water", 0);
            detail.grassFraction = data.GetFloat ("grassFrac", 1.0f);
            if (data.ContainsKey("zones"))
                detail.zoneData = data["zones"];
            // Every child collection is tried as a city part; ones that yield no part are skipped.
            foreach (var node in data) {
                if (node is GrfonCollection) {
                    var part = CityPart.CreateFromSaveData ((node as GrfonCollection));
                    if (part == null)
                        continue;
                    detail.Add(part);
                    // Buildings saved mid-construction restart their construction once loaded.
                    part.transform.parent = container; // parent the part to the container
                    // Resume in-progress construction
                    if (part is CityPartBuilding && part.nonfunctional && part.whyNonfunctional.Contains("Construction")) {
                        (part as CityPartBuilding).StartConstruction();
                    }
                }
            }
            // Income is read after the parts, from its own "income" collection.
            detail.dailyIncome = DailyIncome.FromGRFON (data.GetCollection ("income", false));
            return detail;
        }
        
        
        // Generate GRFON to save
        public GrfonCollection Pack() {
            // Keyed entries hold terrain, zones, water, grass and income; each city part is
            // appended as an unkeyed child, which Instantiate reads back by scanning child
            // collections.
            var detail = new GrfonCollection();
            if (terrainData != null) {
                // write nested collections compactly
                foreach (string key in terrainData.Keys) {
                    var node = terrainData[key];
                    // Only collections nested directly under terrain get the compact flag.
                    if (node is GrfonCollection) 
                        (node as GrfonCollection).preferCompactOutput = true;
                }
                detail ["terrain"] = terrainData;
            }
            // Written even when zoneData is null.
            detail ["zones"] = zoneData;
            
            detail ["water"] = waterDepth;
            detail ["grassFrac"] = grassFraction;
            foreach (var part in _cityParts) {
                detail.Add(part.GetSaveData());
            }
            detail ["income"] = dailyIncome.ToGRFON ();
            return detail;
        }
    }

    // Serialize this part to package into parent habPart
    
    public GrfonCollection GetSaveData(HabDesign design) {
        // Serializes fields, transform and joins. Joins are saved as "a<attachment index>" =
        // "p<design part index>", e.g. attachment 2 joined to design part 5 is saved as "a2" =
        // "p5".
        GrfonCollection result = new GrfonCollection();
        result["spinRPM"] = spinRPM;
        result["designPos"] = designPos.ToGrfon();
        result["designRotation"] = designRotation.eulerAngles.ToGrfon();
        result["position"] = transform.position.ToGrfon();
        result["rotation"] = transform.rotation.eulerAngles.ToGrfon();
        result["soilDepth"] = soilDepth;
        result["shielding"] = shielding;
        result["shellMaterial"] = shellMaterial.ToString();
        result["lighting"] = lighting.ToString();
        result["lightLevel"] = lightLevel;
        result["atm"] = atmospheres;
        result["localScale"] = transform.localScale.ToGrfon();
        result["services"] = services.ToGrfon();
        GrfonCollection joinsData = new GrfonCollection();
        foreach (var peerInfo in attachments) {
            // Attachments without a target are left out, so only real joins are saved.
            if (peerInfo.target != null)
                joinsData ["a" + attachments.IndexOf (peerInfo)] = "p" + design.IndexOfPart (peerInfo.target);
        }
        result ["joins"] = joinsData;
        // Packing refreshes internalData from live detail first; parts with no detail data get no
        // "internalData" key.
        var internalData = PackInternalDetail ();
        if (internalData != null)
            result["internalData"] = internalData;
        // Subclass fields go in last, after the base data.
        AddSaveData(result);
        return result;
    }

    // Subclasses override this to save additional data if needed
    protected virtual void AddSaveData(GrfonCollection data) {
    }

    // This is the opposite of GetSaveData(), for instantiating, including
    // instantiating the peer joins
    public void ApplySaveData(GrfonCollection data, HabDesign design) {
        // Missing keys fall back to the same defaults as the field initializers, e.g. soil depth 1
        // and 0.9 atm.
        spinRPM = data.GetFloat("spinRPM", 0f);
        soilDepth = data.GetFloat("soilDepth", 1f);
        shielding = data.GetFloat("shielding", 0f);
        atmospheres = data.GetFloat ("atm", 0.9f);
        transform.position = data.GetVector3("position") ;
        // Older data without designPos or designRotation reuses the loaded live transform.
        designPos = data.GetVector3("designPos", transform.position);
        transform.rotation = Quaternion.Euler(data.GetVector3("rotation"));
        if (data.ContainsKey("designRotation"))
            designRotation = Quaternion.Euler(data.GetVector3("designRotation"));
        else
            designRotation = transform.rotation;
        transform.localScale = data.GetVector3("localScale", Vector3.one);

        try {
            // Parsing throws for unknown names. The catch leaves any field not yet assigned at its
            // previous value; if the shell name fails, lighting is not read either.
            shellMaterial = (Materials.ID)Enum.Parse(typeof(Materials.ID), data.GetString("shellMaterial", "Steel"));
            lighting = (Lighting)Enum.Parse(typeof(Lighting), data.GetString("lighting", "Electric"));
        } catch {
        }

        lightLevel = data.GetFloat("lightLevel", 1.0f);
        services = Services.FromGrfon (data.GetCollection("services", true));
        internalData = data.GetCollection("internalData", true);
        // The subclass hook runs before geometry is rebuilt, so subclass fields can shape it.
        ApplySaveData(data);
        UpdateGeometry();
        // Attachment entries are moved to match the new geometry before the joins are reapplied.
        UpdateAttachmentsFromGeometry();
        GrfonCollection joinsData = data.GetCollection ("joins", true);
        foreach (var key in joinsData.Keys) {
            // Strips the "a"/"p" prefixes in either case: "a2" and "p5" become attachment 2 and
            // design part 5.
            string keystr = key, indstr = joinsData [key].ToString ();
            if (keystr [0] == 'a' || keystr [0] == 'A')
                keystr = keystr.Substring (1);
            if (indstr [0] == 'p' || indstr [0] == 'P')
                indstr = indstr.Substring (1);
            int attachingIndex = System.Convert.ToInt32 (keystr);
            int peerIndex = System.Convert.ToInt32 (indstr);
            HabPart peer = design.PartAtIndex (peerIndex);
            // Only this part's entry is set here. Unknown peers are skipped, and bad attachment
            // indices are logged by Attach.
            if (peer != null)
                Attach (peer, attachingIndex);
        }
        // Runs last so the skin matches the loaded shielding.
        UpdateMaterial();
    }

    // Subclasses override this to update any additional data if needed
    protected virtual void ApplySaveData(GrfonCollection data) {
    }

}
