/*
 * Builds a hemisphere of radius 0.5 whose rim lies in the XY plane and whose dome bulges toward
 * -Z, made of nbLats rings of nbSides vertices plus one pole vertex stored last. Each frame
 * UpdateGeometry advances UVOffset by UVScroll and draws optional normals. It rebuilds everything
 * when the counts change, or only the UVs when the offset has moved, and then turns the dome
 * toward pointAt if one is set.
 */
using UnityEngine;

public class ZHemisphere : MeshGeometry {
    public int nbSides = 18;
    public int nbLats = 8;

    private const float radius = 0.5f;
    private const float height = 0.5f;

    public Vector2 UVOffset;
    public Vector2 UVScroll;

    public Transform pointAt;

    private float lastRadius;
    private float lastHeight;
    private int lastNbSides;
    private int lastNbLats;
    private Vector2 lastUVOffset;

    private int nVertices {
        get {
            return nbSides * nbLats + 1;
        }
    }

    public override void UpdateGeometry() {
        UVOffset += UVScroll * Time.deltaTime;
        BaseUpdate();

        // radius and height are constants, so apart from count changes this branch fires only on
        // the first frame, when the last values still hold 0.
        if (lastRadius != radius || lastHeight != height ||
            nbSides != lastNbSides || nbLats != lastNbLats)
        {
            // Recalculate everything
            UpdateVertices();
            UpdateNormals();
            UpdateUVs();
            UpdateTriangles();

            lastNbSides = nbSides;
            lastNbLats = nbLats;

            lastRadius = radius;
            lastHeight = height;

            MeshChanged();
        } else if (UVOffset != lastUVOffset) {
            UpdateUVs();
        } 

        if (pointAt != null) {
            // LookRotation aims local +Z at the target, and the extra 180 degree turn about Y
            // hands that aim to -Z, the side the dome bulges toward.
            transform.rotation = Quaternion.LookRotation(pointAt.position - transform.position) * Quaternion.Euler(0, 180, 0);
        }
    }

    public override void UpdateVertices() {
        int nv = nVertices;
        Vector3[] vertices = new Vector3[nv];

        for (int s = 0; s < nbSides; s++) {
            float angle = (float)s / nbSides * 2 * Mathf.PI;
            Vector3 baseVert = new Vector3(radius * Mathf.Cos(angle), radius * Mathf.Sin(angle), 0);

            for (int l = 0; l < nbLats; l++) {
                // Ring l sits at latitude π/2 · l / nbLats; with nbLats 8, ring 4 is at 45 degrees
                // with ring radius about 0.354 and z about -0.354, while ring 0 is the rim at z =
                // 0.
                float delta = Mathf.Sin(Mathf.PI * 0.5f * l / nbLats);
                float nRad = Mathf.Cos(Mathf.PI * 0.5f * l / nbLats);
                vertices[s + l * nbSides] = new Vector3(baseVert.x * nRad, baseVert.y * nRad, -delta * height);
            }
        }

        vertices[nv -1] = new Vector3(0, 0, -height);

        mesh.vertices = vertices;
    }

    public override void UpdateNormals() {
        int nv = nVertices;
        Vector3[] normals = new Vector3[nv];
        Vector3[] vertices = mesh.vertices;

        for (int i = 0; i < nv; i++) {
            Vector3 v = vertices[i];
            // With radius equal to height the factor is 1, so each normal is the vertex's
            // direction from the origin, and the pole's normal is (0,0,-1).
            v.x *= radius / height;
            v.z *= radius / height;
            normals[i] = v.normalized;
        }

        mesh.normals = normals;

        Vector4[] tangents = new Vector4[nv];
        for (int i = 0; i < nv; i++) {
            Vector3 v = vertices[i];
            tangents[i] = new Vector4(v.z, 0, v.x, 1);
        }

        mesh.tangents = tangents;
    }

    public override void UpdateUVs() {
        int nv = nVertices;
        Vector2[] uvs = new Vector2[nVertices];

        Vector3[] vertices = mesh.vertices;
        for (int i = 0; i < nv; i++) {
            // U is atan2(z, x) / 2π and V is (y + 1) / 2, both shifted by UVOffset; the pole
            // (0,0,-0.5) maps to (-0.25, 0.5) before the offset.
            float y = (vertices[i].y + 1) * 0.5f;
            float x = Mathf.Atan2(vertices[i].z, vertices[i].x);
            float uvx = x / (2 * Mathf.PI);

            uvs[i] = new Vector2(uvx, y) + UVOffset;
        }

        mesh.uv = uvs;
        lastUVOffset = UVOffset;
    }

    public override void UpdateTriangles() {
        int poleTris = nbSides;
        int sideQuads = nbSides * (nbLats - 1);
        int sideTris = sideQuads * 2;
        // Example: 18 sides and 8 rings give 18 pole triangles plus 126 quads, which is 270
        // triangles or 810 indices.
        int numberOfTris = poleTris + sideTris;
        int numberOfIndices = numberOfTris * 3;

        int[] triangles = new int[numberOfIndices];
        int ti = 0;

        for (int l = 0; l < nbLats - 1; l++) {
            for (int s = 0; s < nbSides; s++) {
                int curr = s + l * nbSides;
                // The modulo wraps the last side back to side 0, so each ring band closes.
                int next = ((s + 1) % nbSides) + l * nbSides;

                triangles[ti++] = curr;
                triangles[ti++] = curr + nbSides;
                triangles[ti++] = next + nbSides;

                triangles[ti++] = next + nbSides;
                triangles[ti++] = next;
                triangles[ti++] = curr;
            }
        }

        int midIndex = nVertices - 1;
        for (int s = 0; s < nbSides; s++) {
            // The innermost ring, index nbLats - 1, closes onto the pole vertex with one triangle
            // per side.
            int curr = s + (nbLats - 1) * nbSides;
            int next = ((s + 1) % nbSides) + (nbLats - 1) * nbSides;
            triangles[ti++] = curr;            
            triangles[ti++] = midIndex;
            triangles[ti++] = next;
        }

        mesh.triangles = triangles;
    }
}
