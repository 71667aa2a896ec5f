/*
 * Gives subclasses a shared lifecycle for procedurally built meshes. Awake puts a fresh Mesh on
 * the MeshFilter, links it to any MeshCollider, and calls the abstract vertex, normal, UV and
 * triangle builders in that order before MeshChanged. Every frame Update hands control to the
 * subclass's UpdateGeometry, which decides what to rebuild. Subclasses call MeshChanged after
 * editing the mesh so that bounds, collider and optional tangents follow, and they may call
 * BaseUpdate to draw normals.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public abstract class MeshGeometry : MonoBehaviour {
    protected Mesh mesh;

    public bool drawNormals = false;
    public bool faceInward = false;
    public bool calcTangents = false;

    private void Awake() {
        MeshFilter meshFilter = gameObject.GetComponent<MeshFilter>();
        meshFilter.mesh = new Mesh();
        mesh = meshFilter.mesh;
        mesh.Clear();

        // Set up the mesh moment it's available
        MeshCollider meshCollider = gameObject.GetComponent<MeshCollider>();
        if (meshCollider != null) {
            meshCollider.sharedMesh = mesh;
        }

        UpdateVertices();
        UpdateNormals();
        UpdateUVs();
        // Builders run in this order because subclasses that derive normals or UVs read
        // mesh.vertices back, and triangles come last so their indices refer to vertices that
        // already exist.
        UpdateTriangles();

        MeshChanged();
    }

    private void Update() {
        UpdateGeometry();
    }

    public abstract void UpdateGeometry();
    public abstract void UpdateVertices();
    public abstract void UpdateNormals();
    public abstract void UpdateUVs();
    public abstract void UpdateTriangles();

    protected void BaseUpdate() {
        // Optional normals display
        if (drawNormals) {
            int nVertices = mesh.vertexCount;
            Vector3[] verts = mesh.vertices;
            Vector3[] norms = mesh.normals;
            for (int i = 0; i < nVertices; i++) {
                Vector3 v = transform.TransformPoint(verts[i]);
                // The tip is the vertex plus its normal, transformed as a point, so the drawn line
                // scales with the object; each line lasts one second and ignores depth.
                Vector3 n = transform.TransformPoint(verts[i] + norms[i]);
                Debug.DrawLine(v, n, Color.green, 1, false);
            }
        }
    }

    protected void MeshChanged() {
        mesh.RecalculateBounds();

        // Recalculate collider/bounds, asumming we have them
        // Initialized meshes will not be ready here, but they're initialized again in Awake
        MeshCollider meshCollider = gameObject.GetComponent<MeshCollider>();
        if (meshCollider != null) {
            // Force re-evaluation of the shared mesh
            meshCollider.sharedMesh = null;
            meshCollider.sharedMesh = mesh;
        }

        if (calcTangents) {
            CalculateTangents();
        }
    }

    private void CalculateTangents() {
        int vertexCount = mesh.vertexCount;
        Vector3[] vertices = mesh.vertices;
        Vector3[] normals = mesh.normals;
        Vector2[] uv = mesh.uv;
        int[] triangles = mesh.triangles;
        int triangleCount = triangles.Length / 3;
        Vector4[] tangents = new Vector4[vertexCount];
        Vector3[] tan1 = new Vector3[vertexCount];
        Vector3[] tan2 = new Vector3[vertexCount];
        int t = 0;

        for (int i = 0; i < triangleCount; i++) {
            int i1 = triangles[t];
            int i2 = triangles[t + 1];
            int i3 = triangles[t + 2];

            Vector3 v1 = vertices[i1];
            Vector3 v2 = vertices[i2];
            Vector3 v3 = vertices[i3];

            Vector2 w1 = uv[i1];
            Vector2 w2 = uv[i2];
            Vector2 w3 = uv[i3];

            float x1 = v2.x - v1.x;
            float x2 = v3.x - v1.x;
            float y1 = v2.y - v1.y;
            float y2 = v3.y - v1.y;
            float z1 = v2.z - v1.z;
            float z2 = v3.z - v1.z;

            float s1 = w2.x - w1.x;
            float s2 = w3.x - w1.x;
            float t1 = w2.y - w1.y;
            float t2 = w3.y - w1.y;

            // Example: positions (0,0,0), (1,0,0), (0,1,0) with UVs (0,0), (1,0), (0,1) give s1=1,
            // t2=1 and s2=t1=0, so r=1, sDir=(1,0,0) along increasing U and tDir=(0,1,0) along
            // increasing V.
            float r = 1.0f / (s1 * t2 - s2 * t1);

            Vector3 sDir = new Vector3((t2 * x1 - t1 * x2) * r, (t2 * y1 - t1 * y2) * r, (t2 * z1 - t1 * z2) * r);
            Vector3 tDir = new Vector3((s1 * x2 - s2 * x1) * r, (s1 * y2 - s2 * y1) * r, (s1 * z2 - s2 * z1) * r);

            // Each triangle's directions are added to every vertex it uses, so a shared vertex
            // sums its neighbours' directions before normalization.
            tan1[i1] += sDir;
            tan1[i2] += sDir;
            tan1[i3] += sDir;

            tan2[i1] += tDir;
            tan2[i2] += tDir;
            tan2[i3] += tDir;

            t += 3;
        }

        for (int i = 0; i < vertexCount; i++) {
            Vector3 n = normals[i];
            Vector3 tan = tan1[i];

            // OrthoNormalize normalizes n and makes tan unit length and perpendicular to it.
            Vector3.OrthoNormalize(ref n, ref tan);

            tangents[i].x = tan.x;
            tangents[i].y = tan.y;
            tangents[i].z = tan.z;

            // w holds handedness: it is -1 when cross(n, tan) points away from the accumulated V
            // direction, so the bitangent can be rebuilt with the right sign.
            tangents[i].w = (Vector3.Dot(Vector3.Cross(n, tan), tan2[i]) < 0.0f) ? -1.0f : 1.0f;
        }

        mesh.tangents = tangents;
    }
}
