/*
 * Builds a torus around the Y axis with ring radius radius1 and tube radius radius2, made of
 * nbRadSeg + 1 rings of nbSides + 1 vertices each, sweeping the tube from minSideAngle to
 * maxSideAngle. The last ring repeats the first ring's positions so the V seam gets its own UVs.
 * UpdateGeometry rebuilds vertices and normals when the radii, counts or faceInward change, and
 * rebuilds UVs and triangles only when counts or faceInward change. UpdateNormals reads
 * mesh.vertices, so it must follow UpdateVertices.
 */
using UnityEngine;

public class TorusMesh : MeshGeometry {
    public float radius1 = 50;
    public float radius2 = 10;
    public int nbRadSeg = 24;
    public int nbSides = 18;
    public float minSideAngle = 0;
    public float maxSideAngle = 360;

    private float lastRadius1;
    private float lastRadius2;
    private int lastNbRadSeg;
    private int lastNbSides;
    private bool lastFaceInward;

    private int nVertices {
        get {
            return (nbRadSeg + 1) * (nbSides + 1);
        }
    }

    public override void UpdateGeometry() {
        if (radius1 != lastRadius1 || radius2 != lastRadius2 ||
            nbSides != lastNbSides || nbRadSeg != lastNbRadSeg ||
            faceInward != lastFaceInward)
        {
            if (nbSides != lastNbSides || nbRadSeg != lastNbRadSeg) {
                // Clearing triangles on a count change lets a vertex array of another length be
                // assigned without old indices pointing past its end.
                mesh.triangles = null;
            }

            UpdateVertices();            
            UpdateNormals();

            if (nbSides != lastNbSides || nbRadSeg != lastNbRadSeg || faceInward != lastFaceInward) {
                UpdateUVs();
                UpdateTriangles();

                lastNbSides = nbSides;
                lastNbRadSeg = nbRadSeg;
            }

            lastRadius1 = radius1;
            lastRadius2 = radius2;
            lastFaceInward = faceInward;

            MeshChanged();
        }
    }

    public override void UpdateVertices() {
        Vector3[] vertices = new Vector3[nVertices];

        // The -90 degree shift puts side angle 0 on the inner equator: with the defaults, ring 0
        // at s = 0 gets offset (-10, 0, 0), so vertex (40, 0, 0), and s = nbSides at 270 degrees
        // gives the same point.
        float s1 = (minSideAngle - 90) * Mathf.Deg2Rad;
        float s2 = (maxSideAngle - 90) * Mathf.Deg2Rad;
        for (int r = 0; r <= nbRadSeg; r++) {
            int rl = (r == nbRadSeg) ? 0 : r;
            float angle = (float) rl / nbRadSeg * 2 * Mathf.PI;

            Vector3 mid = new Vector3(Mathf.Cos(angle) * radius1, 0, Mathf.Sin(angle) * radius1);

            for (int s = 0; s <= nbSides; s++) {
                float frac = (float) s / nbSides;
                float sa = Mathf.Lerp(s1, s2, frac);
                Vector3 vVec = Quaternion.AngleAxis(- angle * Mathf.Rad2Deg, Vector3.up) *
                    new Vector3(Mathf.Sin(sa) * radius2, Mathf.Cos(sa) * radius2);

                vertices[s + r * (nbSides + 1)] = mid + vVec;
            }
        }

        mesh.vertices = vertices;
    }

    public override void UpdateNormals() {
        Vector3[] normals = new Vector3[nVertices];
        Vector3[] positions = mesh.vertices;

        for (int r = 0; r <= nbRadSeg; r++) {
            int rl = (r == nbRadSeg) ? 0 : r;

            float angle = (float)rl / nbRadSeg * 2 * Mathf.PI;

            Vector3 mid = new Vector3(Mathf.Cos(angle) * radius1, 0, Mathf.Sin(angle) * radius1);
            for (int s = 0; s <= nbSides; s++) {                
                Vector3 vert = positions[s + r * (nbSides + 1)];

                // Each normal points from the tube's center circle out through its vertex.
                normals[s + r * (nbSides + 1)] = (vert - mid).normalized;
            }
        }

        if (faceInward) {
            for (int i = 0; i < nVertices; i++) {
                normals[i] = -normals[i];
            }
        }

        mesh.normals = normals;
    }

    public override void UpdateUVs() {
        Vector2[] uvs = new Vector2[nVertices];

        for (int r = 0; r <= nbRadSeg; r++) {
            for (int s = 0; s <= nbSides; s++) {
                // U follows the side index and V the ring index, so the repeated last ring has V =
                // 1 while ring 0 has V = 0.
                uvs[s + r * (nbSides + 1)] = new Vector2((float)s / nbSides, (float)r / nbRadSeg);
            }
        }
        mesh.uv = uvs;
    }

    public override void UpdateTriangles() {
        // The buffer is sized for nVertices quads, more than the (nbRadSeg + 1) * nbSides quads
        // the loop writes, so trailing entries stay 0; the defaults allocate 2850 indices and
        // write 2700.
        int nQuads = nVertices;
        int nTriangles = nQuads * 2;
        int nIndices = nTriangles * 3;

        int[] triangles = new int[nIndices];
        int ti = 0;

        for (int r = 0; r <= nbRadSeg; r++) {
            for (int s = 0; s <= nbSides - 1; s++) {
                int curr = s + r * (nbSides + 1);
                // The final ring, r = nbRadSeg, wraps back to ring 0 as its next ring.
                int nextRing = s + ((r < nbRadSeg) ? (r + 1) * (nbSides + 1) : 0);

                if (ti < triangles.Length - 6) {
                    triangles[ti++] = curr;
                    triangles[ti++] = nextRing;
                    triangles[ti++] = nextRing + 1;

                    triangles[ti++] = curr;
                    triangles[ti++] = nextRing + 1;
                    triangles[ti++] = curr + 1;
                }
            }
        }

        if (faceInward) {
            ti = 0;
            // Swapping the first two indices of each triangle reverses its winding, so the inner
            // surfaces become the front faces.
            while (ti < nIndices - 2) {
                int tmp = triangles[ti];
                triangles[ti] = triangles[ti + 1];
                triangles[ti + 1] = tmp;

                ti += 3;
            }
        }

        mesh.triangles = triangles;
    }
}
