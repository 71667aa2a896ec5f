/*
 * Builds a two-sided radiator part in one of three shapes: an upright rectangle, the same
 * rectangle laid flat, or a skirt ring around the part it is attached to. CreateGeometry builds
 * either a pair of back-to-back quads or a pair of DiscRingMesh rings, and records which kind it
 * built in wasDisc. UpdateGeometry compares that flag with the current shape and rebuilds when
 * they no longer match, then applies size, rotation and texture tiling. Mass, cost, surface area
 * and inertia all come from the same area, which is either width times height or the ring's
 * annulus. The designer controls change panelWidth, panelHeight and shape, and then call
 * UpdateGeometry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GRFON;
using ObjReader;

[Serializable]
public class HabPartRadiator : HabExternalPart
{
    GameObject frontFace;
    GameObject backFace;

    enum Shape
    {
        Vertical,
        Horizontal,
        Skirt
    };

    /// <summary>
    /// Selected by the orientation buttons in AddReadouts and saved as an int; a skirt ignores
    /// panelHeight.
    /// </summary>
    Shape shape;

    /// <summary>
    /// Sizes in metres, 50 by default; for a skirt, panelWidth is the radial width of the ring.
    /// </summary>
    float panelWidth = 50, panelHeight = 50;

    /// <summary>
    /// True when the current faces are DiscRingMesh rings; UpdateGeometry uses it to tell when a
    /// shape change needs new objects and not just a new scale.
    /// </summary>
    bool wasDisc;

    public override string TypeName { get { return "Radiator Panel"; } }

    public override bool IsSkirt() { return shape == Shape.Skirt; }

    protected override Material DefaultMaterial() { return Skins.instance.radiatorMat; }

    /// <summary>
    /// Moves the part to the origin with no rotation and unit scale before parenting, because
    /// assigning transform.parent keeps world placement, so each face's local transform equals the
    /// one it was built with. Only the position is restored afterwards; UpdateGeometry sets
    /// rotation and scale.
    /// </summary>
    protected override void CreateGeometry (Material mat)
    {
        if (frontFace != null) GameObject.DestroyImmediate(frontFace);
        if (backFace != null) GameObject.DestroyImmediate(backFace);

        Vector3 savePos = transform.position;
        transform.position = Vector3.zero;
        transform.rotation = Quaternion.identity;
        base.transform.localScale = Vector3.one;

        if (shape == Shape.Skirt)
        {
            frontFace = new GameObject();
            frontFace.AddComponent<MeshCollider>();
            frontFace.AddComponent<DiscRingMesh>();
            frontFace.name = "Front Disc";

            backFace = new GameObject();
            backFace.AddComponent<MeshCollider>();
            backFace.AddComponent<DiscRingMesh>();
            backFace.name = "Back Disc";
            // The back ring is turned over about X so that it faces the opposite way from the
            // front ring.
            backFace.transform.rotation = Quaternion.Euler(180, 0, 0);

            wasDisc = true;
        }
        else
        {
            frontFace = GameObject.CreatePrimitive(PrimitiveType.Quad);
            frontFace.name = "Front Quad";

            backFace = GameObject.CreatePrimitive(PrimitiveType.Quad);
            backFace.name = "Back Quad";
            // The back quad is turned about Y so that it faces the opposite way from the front
            // quad.
            backFace.transform.rotation = Quaternion.Euler(0, 180, 0);

            wasDisc = false;
        }
        frontFace.transform.parent = base.transform;
        frontFace.GetComponent<Renderer>().material = mat;

        backFace.transform.parent = base.transform;
        backFace.GetComponent<Renderer>().material = mat;

        transform.position = savePos;
    }

    protected override List<Vector3> LocalAttachmentPoints() {
        // Index 0 is the centre point; Usable allows only that point for a skirt. The other points
        // sit on the unit quad's edges and move with the transform scale.
        return new List<Vector3> { Vector3.zero,
            new Vector3(0, 0, .5f), new Vector3(.5f, 0, 0),
            new Vector3(-.5f, 0, 0), new Vector3(0, .5f, 0), new Vector3(0, -.5f, 0)};
    }

    protected override void UpdateGeometry()
    {
        // Rebuilds only when switching between ring and quad geometry, and keeps the material
        // already on the front face. Attachments are dropped first because the old faces are
        // destroyed.
        if (wasDisc != (shape == Shape.Skirt))
        {
            DetachFromAll();
            CreateGeometry(frontFace.GetComponent<Renderer>().material);
            this.Announce("UpdatePalettes", AnnouncementScope.Global, this);
        }

        if (shape == Shape.Vertical)
        {
            transform.localScale = new Vector3(panelWidth, panelHeight, 1);
            transform.rotation = Quaternion.identity;
        }
        else if (shape == Shape.Horizontal)
        {
            transform.localScale = new Vector3(panelWidth, panelHeight, 1);
            // A 90-degree turn about X lays the panel flat, with its height running along world Z.
            transform.rotation = Quaternion.Euler(90, 0, 0);
        }
        else
        {
            // A skirt keeps unit scale because its size lives in the ring radii, which
            // UpdateSelfFromNeighbors sets before the texture loop below reads outerRadius.
            transform.localScale = Vector3.one;
            UpdateSelfFromNeighbors();
        }


        foreach (GameObject obj in new GameObject[] { frontFace, backFace })
        {
            DiscRingMesh discMesh = obj.GetComponent<DiscRingMesh>();
            if (discMesh != null)
            {
                // Texture coordinates repeat once per 20 m (0.05 per metre). For example, an outer
                // radius of 100 gives about 628 m of circumference, or 31.4 repeats around the
                // ring, and a width of 50 gives 2.5 repeats across it.
                discMesh.maxUV.x = Geometry.Circumference (discMesh.outerRadius) * 0.05f;
                discMesh.maxUV.y = panelWidth * 0.05f;
            }
            else
            {
                Mesh mesh = obj.GetComponent<MeshFilter>().mesh;
                Vector2[] uvs = mesh.uv;
                // The four entries follow the vertex order of Unity's built-in quad, so index 1 is
                // the corner opposite index 0. A 50 by 50 panel tiles 2.5 times each way.
                uvs[0] = new Vector2(0, 0);
                uvs[1] = new Vector2(panelWidth * 0.05f, panelHeight * 0.05f);
                uvs[2] = new Vector2(panelWidth * 0.05f, 0);
                uvs[3] = new Vector2(0, panelHeight * 0.05f);
                mesh.uv = uvs;
            }
        }

        UpdateAttachmentsFromGeometry();
    }

    protected override bool NoShieldMat(GameObject gobj)
    {
        return true;
    }

    /// <summary>
    /// The ring's hole matches the SkirtRadius of the part at attachment 0, and the ring extends
    /// panelWidth beyond it. With nothing attached, the hole radius falls back to panelWidth, so a
    /// width of 50 gives a ring from 50 to 100.
    /// </summary>
    void UpdateSelfFromNeighbors()
    {
        if (shape == Shape.Skirt)
        {
            float parentRadius = panelWidth;
            AttachmentInfo parentAtch = attachments[0];
            if (parentAtch != null && parentAtch.target != null)
                parentRadius = parentAtch.target.SkirtRadius();
            foreach (GameObject obj in new GameObject[] { frontFace, backFace })
            {
                DiscRingMesh discMesh = obj.GetComponent<DiscRingMesh>();
                discMesh.holeRadius = parentRadius;
                discMesh.outerRadius = parentRadius + panelWidth;
            }
        }
    }

    protected override void NoteAttachment(HabPart otherPart)
    {
        // The radii are set again after the general update so that the ring follows the newly
        // attached part.
        UpdateGeometry();
        UpdateSelfFromNeighbors();
    }

    protected override bool Usable(AttachmentInfo atch)
    {
        // A skirt can attach only through its centre point.
        if (shape == Shape.Skirt) return atch == attachments[0];
        return true;
    }

    float MassPerM2()
    {
        return 0.5f;
    }

    float Area()
    {
        if (shape == Shape.Skirt)
        {
            DiscRingMesh discMesh = frontFace.GetComponent<DiscRingMesh>();
            // Annulus area. For a hole of 50 and an outer radius of 100, this is pi times (10000
            // minus 2500), about 23,562 square metres.
            return Geometry.CircleArea(discMesh.outerRadius) - Geometry.CircleArea(discMesh.holeRadius);
        }
        return panelWidth * panelHeight;
    }

    /// <summary>
    /// At 0.5 per square metre, a 50 by 50 panel weighs 1250 and its base cost is 25,000.
    /// </summary>
    public override float Mass()
    {
        return Area() * MassPerM2();
    }

    public override double BaseCost() { return SurfaceArea() * 10; }
    public override float SurfaceArea() { return Area();  }

    public override float AreaFacingSun()
    {
        return 0;
    }

    public override Vector3 MomentsOfInertia()
    {
        // The ring is treated as the inertia of a thin 0.1-thick cylinder of the outer radius
        // minus one of the hole radius. The flat shape swaps the box's Y and Z extents to match
        // its rotation.
        if (shape == Shape.Skirt)
        {
            DiscRingMesh discMesh = frontFace.GetComponent<DiscRingMesh>();
            Vector3 bigI = Geometry.CylinderI(discMesh.outerRadius, 0.1f, MassPerM2() * 10);
            Vector3 littleI = Geometry.CylinderI(discMesh.holeRadius, 0.1f, MassPerM2() * 10);
            return bigI - littleI;
        }
        else if (shape == Shape.Horizontal)
            return Geometry.BoxI(new Vector3(panelWidth, 0.1f, panelHeight), MassPerM2() * 10);
        else
            return Geometry.BoxI(new Vector3(panelWidth, panelHeight, 0.1f), MassPerM2() * 10);
    }

    protected override void AddReadouts(List<Readout> readouts, HabDesigner designer)
    {
        Control ctl = new Control("ctl/geom", "Panel Width (m)", panelWidth);
        ctl.minValue = 5;
        ctl.maxValue = 1000;
        ctl.value = panelWidth.ToString();
        ctl.Changed += delegate (System.Object sender, System.EventArgs e)
        {
            Control mctl = sender as Control;
            // Snaps the slider to a multiple of 5. For example, 47 becomes round(9.4) × 5 = 45.
            panelWidth = Mathf.Round(mctl.curValue / 5) * 5;
            mctl.value = panelWidth.ToString();
            UpdateGeometry();
            UpdateAttachedParts();
        };
        readouts.Add(ctl);

        // A skirt has no height control, because its size comes from the width and the parent's
        // radius alone.
        if (shape != Shape.Skirt)
        {
            ctl = new Control("ctl/geom", "Panel Height (m)", panelHeight);
            ctl.minValue = 5;
            ctl.maxValue = 1000;
            ctl.value = panelHeight.ToString();
            ctl.Changed += delegate (System.Object sender, System.EventArgs e)
            {
                Control mctl = sender as Control;
                panelHeight = Mathf.Round(mctl.curValue / 5) * 5;
                mctl.value = panelHeight.ToString();
                UpdateGeometry();
                UpdateAttachedParts();
            };
            readouts.Add(ctl);
        }

        CustomReadout orientReadout = new CustomReadout("ctl/geom", "Orientation", string.Empty);
        orientReadout.height = 60;
        orientReadout.draw += delegate (System.Object sender, DrawArgs e)
        {
            GUIStyle bevelButtonStyle = GUI.skin.FindStyle("Bevel Button");
            // Three buttons side by side, each a third of the readout's width after the 10-pixel
            // margins.
            Rect pos = new Rect(e.bounds.xMin + 10, e.bounds.yMin + 10, (e.bounds.width - 20) / 3, 24);
            // The button of the current shape always reports true, so the extra check makes only a
            // click on a different button change the shape and rebuild.
            if (GUI.Toggle(pos, shape == Shape.Vertical, "Tall", bevelButtonStyle) && shape != Shape.Vertical)
            {
                shape = Shape.Vertical;
                UpdateGeometry();
            }
            pos.x += pos.width;
            if (GUI.Toggle(pos, shape == Shape.Horizontal, "Flat", bevelButtonStyle) && shape != Shape.Horizontal)
            {
                shape = Shape.Horizontal;
                UpdateGeometry();
            }
            pos.x += pos.width;
            if (GUI.Toggle(pos, shape == Shape.Skirt, "Skirt", bevelButtonStyle) && shape != Shape.Skirt)
            {
                shape = Shape.Skirt;
                UpdateGeometry();
            }
        };
        readouts.Add(orientReadout);

    }

    protected override void AddSaveData(GrfonCollection data)
    {
        base.AddSaveData(data);
        // The shape is stored as its enum index, so reordering the Shape members would change how
        // saved designs load.
        data["panelWidth"] = panelWidth;
        data["panelHeight"] = panelHeight;
        data["shape"] = (int)shape;
    }

    protected override void ApplySaveData (GrfonCollection data)
    {
        base.ApplySaveData(data);
        panelWidth = data.GetFloat("panelWidth", 50);
        panelHeight = data.GetFloat("panelHeight", 50);
        shape = (Shape)data.GetInt("shape");
    }
}
