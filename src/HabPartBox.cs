/*
 * Models a box-shaped part sized by one size vector, which three controls edit one axis at a time.
 * UpdateGeometry scales the whole part transform to size, so the unit cube child and the half-unit
 * attachment points land on the real faces. Area, volume, shell thickness and inertia all derive
 * from size, which is the only value saved. It acts as a bearing, isn't a hab module and has no
 * livable area.
 */
using System;
using System.Collections.Generic;
using GRFON;
using UnityEngine;

[Serializable]
public class HabPartBox : HabPart {
    /// <summary>
    /// Because size is a field, the handlers' size.x style assignments change it in place; a
    /// property would hand back a copy of the struct.
    /// </summary>
    private Vector3 size = new Vector3(50, 50, 50);

    public HabPartBox() { // default constructor for deserialization
    }
    
    public override string TypeName {
        get { return "Box"; }
    }

    // To serve as a habitat 'module' it would need a purpose-built BHM or home function, and will need dynamic geometry
    public override bool IsHabModule() {
        return false;
    }

    protected override void CreateGeometry(Material mat) {
        GameObject cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
        cube.transform.parent = this.transform;
        cube.GetComponent<Renderer>().material = mat;
    }

    protected override List<Vector3> LocalAttachmentPoints() {
        // These are the face centres of a unit cube, which land on the real faces once the
        // transform is scaled by size.
        return new List<Vector3>() {
            new Vector3(0.5f, 0, 0), new Vector3(-0.5f, 0, 0), new Vector3(0, 0.5f, 0),
            new Vector3(0, -0.5f, 0), new Vector3(0, 0, 0.5f), new Vector3(0, 0, -0.5f)
        };
    }

    protected override void AddReadouts(List<Readout> readouts, HabDesigner designer) {
        Control control = new Control("ctl/geom", string.Format("X Size ({0})", TextUtils.LengthUnits(size.x)), size.x);
        control.minValue = 1;
        control.maxValue = 1000;
        // Each axis handler stores the value, refreshes the title and shown value, then rebuilds
        // geometry.
        control.Changed += (sender, e) => {
            size.x = (sender as Control).curValue;
            (sender as Control).title = string.Format("X Size ({0})", TextUtils.LengthUnits(size.x));
            (sender as Control).value = TextUtils.Length(size.x);
            UpdateGeometry();
        };
        readouts.Add(control);

        control = new Control("ctl/geom", string.Format("Y Size ({0})", TextUtils.LengthUnits(size.y)), size.y);
        control.minValue = 1;
        control.maxValue = 1000;
        control.Changed += (sender, e) => {
            size.y = (sender as Control).curValue;
            (sender as Control).title = string.Format("Y Size ({0})", TextUtils.LengthUnits(size.y));
            (sender as Control).value = TextUtils.Length(size.y);
            UpdateGeometry();
        };
        readouts.Add(control);

        control = new Control("ctl/geom", string.Format("Z Size ({0})", TextUtils.LengthUnits(size.z)), size.z);
        control.minValue = 1;
        control.maxValue = 1000;
        control.Changed += (sender, e) => {
            size.z = (sender as Control).curValue;
            (sender as Control).title = string.Format("Z Size ({0})", TextUtils.LengthUnits(size.z));
            (sender as Control).value = TextUtils.Length(size.z);
            UpdateGeometry();
        };
        readouts.Add(control);
    }

    protected override void UpdateGeometry() {
        transform.localScale = size;
        UpdateAttachmentsFromGeometry();
    }

    public override bool ActsAsBearing() {
        return true;
    }

    public override float SurfaceArea() {
        return Geometry.BoxSurfaceArea(size);
    }

    public override float PressureShellThickness() {
        // Uses half the box diagonal as the radius: 50³ gives 86.6 × 0.5 ≈ 43.3.
        float r = size.magnitude * 0.5f;
        return Materials.Get(shellMaterial).PressureShellThickness(atmospheres, r);
    }

    public override float LivableArea(float maxSlope = 45, float minG = 0.5f, float maxG = 1.1f) {
        return 0;
    }

    public override float Volume() {
        return Geometry.BoxVolume(size);
    }

    public override Vector3 MomentsOfInertia() {
        return Geometry.BoxShellI(size, TotalShieldThickness(), TotalShieldDensity(), AirDensity());
    }

    #region Save and Restore
    override protected void AddSaveData(GrfonCollection data) {
        base.AddSaveData(data);
        data["size"] = size.ToGrfon();
    }

    override protected void ApplySaveData(GrfonCollection data) {
        base.ApplySaveData(data);
        // A missing key gives a 100-unit cube rather than the 50-unit initializer.
        size = data.GetVector3("size", new Vector3(100, 100, 100));
    }
    #endregion
}
