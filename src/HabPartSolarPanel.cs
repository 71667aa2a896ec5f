/*
 * Builds a two-sided rectangular solar panel from two quads facing plus and minus X. Its size
 * comes from scaling the part: width along Z and height along Y. Mass, surface area, sunlit area
 * and energy output are all width times height times a factor. The two designer sliders set the
 * sizes directly, without snapping, and then refresh the geometry, texture tiling and attachment
 * points.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GRFON;
using ObjReader;

[Serializable]
public class HabPartSolarPanel : HabExternalPart
{
    GameObject frontFace;
    GameObject backFace;

    float panelWidth = 50, panelHeight = 50;

    public override string TypeName { get { return "Solar Panel"; } }

    protected override void CreateGeometry(Material mat)
    {
        // The material argument is replaced, so this panel always uses the solar panel skin.
        mat = Skins.instance.solarPanelMat;

        frontFace = GameObject.CreatePrimitive(PrimitiveType.Quad);
        frontFace.transform.parent = base.transform;
        // The two quads are turned plus and minus 90 degrees about Y, so their faces point along X
        // and their width runs along Z.
        frontFace.transform.rotation = Quaternion.Euler(0, 90, 0);
        frontFace.GetComponent<Renderer>().material = mat;

        backFace = GameObject.CreatePrimitive(PrimitiveType.Quad);
        backFace.transform.rotation = Quaternion.Euler(0, -90, 0);
        backFace.transform.parent = base.transform;
        backFace.GetComponent<Renderer>().material = mat;
    }

    protected override List<Vector3> LocalAttachmentPoints()
    {
        // Half-unit offsets on the unit quad, placed on its edges once UpdateGeometry scales Y by
        // height and Z by width. No point is given on the minus-X side.
        return new List<Vector3>() { new Vector3(.5f, 0, 0), new Vector3(0, .5f, 0), new Vector3(0, -.5f, 0),
            new Vector3(0, 0, .5f), new Vector3(0, 0, -.5f)};
    }

    protected override void UpdateGeometry()
    {
        // X stays at 1 because the quads have no depth along X after their 90-degree turn.
        base.transform.localScale = new Vector3(1, panelHeight, panelWidth);
        foreach (GameObject obj in new GameObject[] { frontFace, backFace })
        {
            Mesh mesh = obj.GetComponent<MeshFilter>().mesh;
            Vector2[] uvs = mesh.uv;
            uvs[0] = new Vector2(0, 0);
            // One texture repeat per 100 m (0.01 per metre), so a 50 by 50 panel tiles half a
            // repeat each way.
            uvs[1] = new Vector2(panelWidth * 0.01f, panelHeight * 0.01f);
            uvs[2] = new Vector2(panelWidth * 0.01f, 0);
            uvs[3] = new Vector2(0, panelHeight * 0.01f);
            mesh.uv = uvs;
        }
        UpdateAttachmentsFromGeometry();
    }

    protected override bool NoShieldMat(GameObject gobj)
    {
        return true;
    }

    protected override void NoteAttachment (HabPart otherPart)
    {
        UpdateGeometry();
    }

    public override float Mass()
    {
        // Half a unit of mass per square metre. A 50 by 50 panel weighs 1250.
        return panelWidth * panelHeight * 0.5f;
    }

    public override float SurfaceArea()
    {
        return panelWidth * panelHeight;
    }

    public override float EnergyProduction(Orbit orbit = null)
    {
        // Defaults to the HEO orbit when none is given. 20 per cent of the orbit's average sun
        // power per square metre is multiplied by the panel area.
        if (orbit == null) orbit = Orbit.Get(Orbit.ID.HEO);
        float powerPerM2 = orbit.AverageSunPower() * 0.2f;
        return panelWidth * panelHeight * powerPerM2;
    }

    public override bool EnergyProductionVaries() { return true; }

    public override float AreaFacingSun()
    {
        return panelWidth * panelHeight;
    }

    protected override void AddReadouts(List<Readout> readouts, HabDesigner designer)
    {
        Control ctl = new Control("ctl/geom", string.Format("Panel Width ({0})", TextUtils.LengthUnits(panelWidth)), panelWidth);
        ctl.minValue = 5;
        ctl.maxValue = 1000;
        ctl.value = TextUtils.Length(panelWidth);
        ctl.Changed += delegate (System.Object sender, System.EventArgs e)
        {
            Control mctl = sender as Control;
            // The raw slider value is taken as the width without rounding, within the slider's
            // range of 5 to 1000.
            panelWidth = mctl.curValue;
            mctl.title = String.Format("Panel Width ({0})", TextUtils.LengthUnits(panelWidth));
            mctl.value = TextUtils.Length(panelWidth);
            UpdateGeometry();
            UpdateAttachedParts();
        };
        readouts.Add(ctl);

        ctl = new Control("ctl/geom", string.Format("Panel Height ({0})", TextUtils.LengthUnits(panelHeight)), panelHeight);
        ctl.minValue = 5;
        ctl.maxValue = 1000;
        ctl.value = TextUtils.Length(panelHeight);
        ctl.Changed += delegate (System.Object sender, System.EventArgs e)
        {
            Control mctl = sender as Control;
            panelHeight = mctl.curValue;
            mctl.title = String.Format("Panel Height ({0})", TextUtils.LengthUnits(panelHeight));
            mctl.value = TextUtils.Length(panelHeight);
            UpdateGeometry();
            UpdateAttachedParts();
        };
        readouts.Add(ctl);
    }

    protected override void AddSaveData(GrfonCollection data)
    {
        base.AddSaveData(data);
        data["panelWidth"] = panelWidth;
        data["panelHeight"] = panelHeight;
    }

    protected override void ApplySaveData(GrfonCollection data)
    {
        base.ApplySaveData(data);
        panelWidth = data.GetFloat("panelWidth", 50);
        panelHeight = data.GetFloat("panelHeight", 50);
    }
}
