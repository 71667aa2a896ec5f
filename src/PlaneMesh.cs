/*
 * Builds a flat grid of xsteps by ysteps vertices in the XY plane, centered on the origin and
 * spanning size, with all normals along -Z, UVs from 0 to 1 and two triangles per cell.
 * UpdateGeometry compares the step counts and size with the values from the last rebuild. A change
 * in count rebuilds every array and calls MeshChanged. A change in size alone only repositions the
 * vertices through AdjustVertices.
 */
using UnityEngine;

public class PlaneMesh : MeshGeometry {

    public Vector2 size = new Vector2(10, 10);
    public int xsteps = 5;
    public int ysteps = 5;

    private int lastXsteps;
    private int lastYsteps;
    private Vector2 lastSize;

    private int nVertices {
        get {
            return xsteps * ysteps;
        }
    }

    public override void UpdateGeometry() {
        bool stepsChanged = xsteps != lastXsteps || ysteps != lastYsteps;

        if (stepsChanged) {
            // Changed vertice/normal/uv/triangle count, need to rebuild everything
            mesh.triangles = null;
            mesh.normals = null;
            mesh.uv = null;
            mesh.vertices = null;

            UpdateVertices();
            UpdateTriangles();
            UpdateNormals();
            UpdateUVs();

            lastXsteps = xsteps;
            lastYsteps = ysteps;
            lastSize = size;

            MeshChanged();
        } else if (size != lastSize) {
            // Vertices are the only affected thing
            AdjustVertices();
        }
    }

    public override void UpdateVertices() {
        mesh.vertices = new Vector3[nVertices];
        AdjustVertices();
    }

    public override void UpdateNormals() {
        Vector3 normz = new Vector3(0, 0, -1);

        Vector3[] normals = new Vector3[nVertices];

        // Default normals: point to -Z
        for (int i = 0; i < normals.Length; i++) {
            normals[i] = normz;
        }

        mesh.normals = normals;
    }

    public override void UpdateUVs() {
        Vector2[] uvs = new Vector2[nVertices];

        // With xsteps 5 the U step is 0.25, so the columns get U values 0, 0.25, 0.5, 0.75 and 1.
        float xuv = 1.0f / (xsteps - 1);
        float yuv = 1.0f / (ysteps - 1);

        for (int y = 0; y < ysteps; y++) {
            for (int x = 0; x < xsteps; x++) {
                int i = x + y * xsteps;

                uvs[i] = new Vector2(x * xuv, y * yuv);
            }
        }

        mesh.uv = uvs;
    }

    public override void UpdateTriangles() {
        int nTriangles = (xsteps - 1) * (ysteps - 1) * 2;
        int nIndices = nTriangles * 3;

        int[] triangles = new int[nIndices];
        int ti = 0;

        for (int y = 0; y < ysteps - 1; y++) {
            for (int x = 0; x < xsteps - 1; x++) {
                int v00 = x + y * xsteps;

                triangles[ti++] = v00;
                // For cell x=0, y=0 with xsteps 5 the two triangles are (0, 6, 1) and (0, 5, 6),
                // which split the cell along its diagonal from v00 to the opposite corner.
                triangles[ti++] = v00 + 1 + xsteps;
                triangles[ti++] = v00 + 1;

                triangles[ti++] = v00;
                triangles[ti++] = v00 + xsteps;
                triangles[ti++] = v00 + 1 + xsteps;
            }
        }

        mesh.triangles = triangles;
    }

    private void AdjustVertices() {
        Vector3[] verts = mesh.vertices;

        // Spacing example: size.x 10 over 5 steps gives xAdj 2.5, which places the columns at -5,
        // -2.5, 0, 2.5 and 5; z is kept from the current array.
        float xAdj = size.x / (xsteps - 1);
        float yAdj = size.y / (ysteps - 1);

        for (int y = 0; y < ysteps; y++) {
            for (int x = 0; x < xsteps; x++) {
                int i = x + y * xsteps;

                verts[i] = new Vector3(
                    -size.x / 2 + x * xAdj,
                    -size.y / 2 + y * yAdj,
                    verts[i].z);
            }
        }

        mesh.vertices = verts;
    }
}
