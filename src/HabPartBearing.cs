/*
 * Models a ring-shaped connector part: a striped-metal cylinder whose radius follows the smallest
 * PreferredBearingRadius among attached neighbours, with a fixed length. Every attachment re-runs
 * UpdateGeometry, which resizes the part transform itself and then refreshes the attachment
 * points. It counts as a bearing but not as a hab module, has no livable area, and none of its
 * geometry takes shield material.
 */
using System;
using System.Collections.Generic;
using GRFON;
using UnityEngine;

[Serializable]
public class HabPartBearing : HabPart {
    private float radius = 50;
    private float length = 3;

    public HabPartBearing() { // default constructor for deserialization
    }
    
    public override string TypeName {
        get { return "Bearing"; }
    }

    // Borderline, treating them as modules would make it easy to make ridiculous infinite sized habitats
    public override bool IsHabModule() {
        return false;
    }

    protected override void CreateGeometry(Material mat) {
        // The passed material is discarded in favour of metal stripes.
        mat = Skins.instance.metalStripesMat;
        GameObject ring = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
        ring.transform.parent = this.transform;
        ring.GetComponent<Renderer>().material = mat;
    }

    /// <summary>
    /// On Y, ±1 are the caps of the 2-unit-tall cylinder primitive, and they scale with the part
    /// transform.
    /// </summary>
    protected override List<Vector3> LocalAttachmentPoints() {
        return new List<Vector3>() {
            new Vector3(0, 1, 0), new Vector3(0, -1, 0)
        };
    }

    protected override void UpdateGeometry() {
        UpdateSelfFromNeighbors();
        // The scale is applied to the part transform itself, so the ring child and the attachment
        // points stretch together.
        transform.localScale = new Vector3(radius * 2, length, radius * 2);
        UpdateAttachmentsFromGeometry();
    }

    protected override bool NoShieldMat(GameObject gobj) {
        return true;
    }

    public override double BaseCost() {
        // Costs 1000 per unit of circumference, so radius 50 comes to about 314,159.
        return Geometry.Circumference(radius) * 1000;
    }

    protected override void NoteAttachment(HabPart otherPart) {
        UpdateGeometry();
    }

    private void UpdateSelfFromNeighbors() {
        // Takes the smallest neighbour preference, with 0 meaning none found yet: neighbours at 80
        // and 60 give 60, and no usable neighbour leaves radius unchanged.
        float neighborRadius = 0;
        foreach ( AttachmentInfo info in attachments ) {
            if ( info == null || info.target == null )
                continue;
            float rad = info.target.PreferredBearingRadius();
            if ( neighborRadius == 0 || rad < neighborRadius )
                neighborRadius = rad;
        }
        if ( neighborRadius > 0 )
            this.radius = neighborRadius;
    }

    public override bool ActsAsBearing() {
        return true;
    }

    public override float SurfaceArea() {
        return Geometry.CylinderArea(radius, length);
    }

    public override float Volume() {
        return Geometry.CylinderVolume(radius, length);
    }

    public override float PressureShellThickness() {
        return Materials.Get(shellMaterial).PressureShellThickness(atmospheres, radius);
    }

    public override float LivableArea(float maxSlope = 45, float minG = 0.5f, float maxG = 1.1f) {
        return 0;
    }

    public override Vector3 MomentsOfInertia() {
        float shieldThickness = TotalShieldThickness();
        float shieldDensity = TotalShieldDensity();
        return Geometry.CylinderShellI(radius, shieldThickness, length, shieldDensity, AirDensity());
    }
}
