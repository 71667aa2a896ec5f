/*
 * Copies the source MeshFilter's mesh into this object, pushing every vertex out along its ray
 * from the main camera to ProjectionDistance while keeping per-submesh triangles, normals,
 * tangents, UVs and materials. Start builds the copy once. Update rebuilds it whenever the camera
 * position, or the source's position or rotation, differs from the values saved at the end of the
 * last Rebuild.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer), typeof(MeshFilter))]
public class ShadowClone : MonoBehaviour {
    public MeshFilter SourceObject;

    public float ProjectionDistance = 10;

    private Vector3 lastCamPos;
    private Vector3 lastSourcePos;
    private Quaternion lastSourceRot;

	// Use this for initialization
	void Start () {
        Rebuild();
    }
	
	// Update is called once per frame
	void Update () {
        if (lastCamPos != Camera.main.transform.position || 
            lastSourcePos != SourceObject.transform.position ||
            lastSourceRot != SourceObject.transform.rotation) {
            Rebuild();
        }
	}

    public void Rebuild() {
        // Rotation is copied first because MuckWithVertices converts the projected world points
        // back through this transform.
        transform.rotation = SourceObject.transform.rotation;
        MeshFilter meshFilter = GetComponent<MeshFilter>();
        if (meshFilter == null) {
            Debug.LogError("MeshFilter not found!");
            return;
        }

        Mesh mesh = meshFilter.sharedMesh;
        if (mesh == null) {
            meshFilter.mesh = new Mesh();
            mesh = meshFilter.sharedMesh;
        }
        // Clearing first keeps old triangles from referring to vertices of a previous count when
        // the new array is assigned.
        mesh.Clear();

        // Adjust the vertices, assuming all else stays the same

        Mesh sourceMesh = SourceObject.sharedMesh;

        mesh.vertices = MuckWithVertices(sourceMesh.vertices);

        // each submesh keeps its own triangles, to be drawn with its own material
        mesh.subMeshCount = sourceMesh.subMeshCount;
        for (int i = 0; i < sourceMesh.subMeshCount; i++) {
            mesh.SetTriangles(sourceMesh.GetTriangles(i), i);
        }
        mesh.normals = sourceMesh.normals;
        mesh.tangents = sourceMesh.tangents;
        mesh.uv = sourceMesh.uv;

        mesh.RecalculateBounds();

        GetComponent<Renderer>().materials = SourceObject.GetComponent<Renderer>().materials;

        lastCamPos = Camera.main.transform.position;
        lastSourcePos = SourceObject.transform.position;
        lastSourceRot = SourceObject.transform.rotation;
    }

    private Vector3[] MuckWithVertices(Vector3[] vertices) {
        Debug.Log("Mucking!");
        Vector3 camPos = Camera.main.transform.position;

        for (int i = 0; i < vertices.Length; i++) {
            Vector3 transVert = SourceObject.transform.TransformPoint(vertices[i]);
            // Example: with the camera at the origin, a world vertex at (0,0,3) and
            // ProjectionDistance 10, the vertex becomes (0,0,10); only its direction from the
            // camera is kept.
            transVert = camPos + (transVert - camPos).normalized * ProjectionDistance;
            vertices[i] = transform.InverseTransformPoint(transVert);
        }

        return vertices;
    }
}
