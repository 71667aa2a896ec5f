/*
 * Builds a rectenna: two back-to-back four-sided DiscRingMesh faces, four crossing struts and
 * eight tilted support poles, all under one "Model" child that is then tilted as a whole. The
 * radius, which the designer can set from 200 to 1000, drives the discs, strut lengths, pole
 * placement, area, mass, cost and energy output. The attachment point sits offset units below the
 * disc along the model's own down axis. UpdateGeometry repeats the sizing steps of CreateGeometry
 * whenever the radius changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GRFON;
using ObjReader;

public class HabPartRectenna : HabExternalPart
{
    GameObject model;
    GameObject[] disc;
    GameObject post;
    GameObject[] struts;
    GameObject[] supports;
    /// <summary>
    /// Pi over four. PlaceSupport multiplies it by the pole index to spread the eight poles around
    /// the circle.
    /// </summary>
    const float _45degInRadians = 0.7853982f;
    const float sin45 = 0.707107f;
    public float radius = 500f;
    /// <summary>
    /// Vertical drop of the supports below the disc. No control in this class changes it, and it is
    /// not saved.
    /// </summary>
    public float offset = 200f;

    public override string TypeName { get { return "Rectenna"; } }

    protected override void CreateGeometry(Material mat)
    {
        model = new GameObject();
        model.name = "Model";

        disc = new GameObject[2];
        for (int i = 0; i < 2; i++)
        {
            disc[i] = new GameObject();

            if(i == 0){
                disc[i].name = "Disc (Front)";
            }
            else{
                disc[i].name = "Disc (Back)";
                // The back disc is flipped about X to face the opposite way from the front disc.
                disc[i].transform.eulerAngles = new Vector3(180f, 0f, 0f);
            }

            DiscRingMesh drm = disc[i].AddComponent<DiscRingMesh>();
            drm.sides = 4;
            drm.outerRadius = radius;
            drm.holeRadius = 1f;
            // One texture repeat per 500 m of radius, so the default radius tiles exactly once.
            drm.maxUV.y = radius/500;
            disc[i].transform.SetParent(model.transform);
            disc[i].GetComponent<Renderer>().material = mat;
            disc[i].AddComponent<MeshCollider>();
        }

        //struts at 0, 45, 90, 135 degrees
        struts = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            struts[i] = GameObject.CreatePrimitive(PrimitiveType.Cube);
            struts[i].name = "Strut " + i;

            Transform strutTform = struts[i].transform;
            // A unit cube stretched to the full radius along Y. The 90-degree X turn lays it in
            // the disc plane, and the Y turn of 45 × i gives angles of 0, 45, 90 and 135.
            strutTform.localScale = new Vector3(4f, radius, 4f);
            strutTform.eulerAngles = new Vector3(90f, 45f * i, 0f);

            strutTform.SetParent(model.transform);
        }

        //POLE SUPPORTS
        //radius/2 is the side of a square containing all struts, distance between adjacent supports is diagonal of square
        //diagonal = sqrt(2)*side = sqrt(2)*(radius/2) = radius/sqrt(2)
        //half of that distance is the distance between a disc's innermost corner and its support pole
        //offset is the height of the support, which changes how low the poles are relative to the discs, and therefore the angle of the pole

        supports = new GameObject[8];
        for (int i = 0; i < 8; i++)
        {
            supports[i] = GameObject.CreatePrimitive(PrimitiveType.Cube);
            supports[i].name = "Support " + i;

            Transform suppsTform = supports[i].transform;
            suppsTform.SetParent (model.transform);
            PlaceSupport(suppsTform, i);
        }

        // Tilts the whole assembly. LocalAttachmentPoints reads the model's transform, so the
        // attachment point follows this tilt.
        model.transform.eulerAngles = new Vector3(90f, 150f, 0f);
        model.transform.SetParent(transform);
    }

    protected override List<Vector3> LocalAttachmentPoints()
    {
        // A single point, offset units along the model's down direction after its rotation.
        return new List<Vector3>() { (model.transform.TransformDirection (Vector3.down * offset))};
    }

    protected override void UpdateGeometry()
    {
        foreach (GameObject obj in disc)
        {
            DiscRingMesh discMesh = obj.GetComponent<DiscRingMesh>();
            discMesh.outerRadius = radius;
            discMesh.maxUV.y = radius/500;
        }

        foreach (GameObject obj in struts)
        {
            Transform tform = obj.transform;
            tform.localScale = new Vector3(4f, radius, 4f); //thickness of 4 for! aesthetics!
        }

        // the support poles follow the radius
        for (int i = 0; i < supports.Length; i++)
        {
            // PlaceSupport is called again because both the pole position and the pole length
            // depend on the radius.
            PlaceSupport(supports[i].transform, i);
        }
        UpdateAttachmentsFromGeometry();
    }

    // Places support pole i within the model, for the current radius and offset.
    void PlaceSupport(Transform tform, int i)
    {
        // With radius 500 and offset 200, a pole centres 125 out from the axis at 45 × i degrees
        // and 100 down. Its Y scale is sqrt(250² + 200²) / 2, about 160, and it tilts
        // atan(250/200), about 51.3 degrees.
        tform.localPosition = new Vector3(Mathf.Sin (_45degInRadians * i) * (radius/4), -offset/2, Mathf.Cos (_45degInRadians * i) * (radius/4));
        tform.localScale = new Vector3(4f, Mathf.Sqrt((radius/2 * (radius/2)) + (offset * offset))/2, 4f);
        tform.localEulerAngles = new Vector3(Mathf.Atan (radius/2/offset) * Mathf.Rad2Deg, 45 * i, 0f);
    }

    protected override Material DefaultMaterial()
    {
        return Skins.instance.rectennaMat;
    }

    protected override bool NoShieldMat(GameObject gobj)
    {
        return true;
    }
    public override float SurfaceArea()
    {
        // Both faces of the disc count, at 1 per cent of their area. Radius 500 gives 785,398 × 2
        // × 0.01, about 15,708, which makes the mass about 3,927 and the base cost about 1,571.
        return Geometry.CircleArea(radius) * 2f * 0.01f;
    }

    public override float Mass()
    {
        return SurfaceArea() * 0.25f;
    }

    public override double BaseCost()
    {
        return SurfaceArea() * 0.1f;
    }

    public override bool EnergyProductionVaries()
    {
        return true;
    }

    public override float EnergyProduction(Orbit orbit = null)
    {
        // Defaults to low Earth orbit when no orbit is given, and produces nothing past a sun
        // distance of 3.0e11.
        if (orbit == null) orbit = Orbit.Get(Orbit.ID.LEO);
        if (orbit.sunDistance > 3.0e11)
            return 0f;
        // Output depends only on one disc's area. Radius 500 gives about 785,398 × 230, roughly
        // 1.81e8.
        return Geometry.CircleArea(radius) * 230f;
    }

    protected override void AddReadouts (List<Readout> readouts, HabDesigner designer)
    {
        Control ctl = new Control("ctl/geom", string.Format("Radius ({0})", TextUtils.LengthUnits(radius)), radius);
        ctl.minValue = 200;
        ctl.maxValue = 1000;
        ctl.value = TextUtils.Length(radius);
        ctl.Changed += delegate (System.Object sender, System.EventArgs e)
        {
            Control mctl = sender as Control;
            // Values below 200 are raised to 200, and the result is written back to the slider so
            // that it shows the value actually used.
            radius = Mathf.Max (200, mctl.curValue);
            mctl.curValue = radius;
            mctl.title = String.Format ("Radius ({0})", TextUtils.LengthUnits (radius));
            mctl.value = TextUtils.Length (radius);
            UpdateGeometry();
            UpdateAttachedParts();
        };
        readouts.Add(ctl);
    }

    protected override void AddSaveData(GrfonCollection data)
    {
        base.AddSaveData(data);
        data["radius"] = radius;
    }

    protected override void ApplySaveData(GrfonCollection data)
    {
        base.ApplySaveData(data);
        radius = data.GetFloat("radius", 500);
    }
}
