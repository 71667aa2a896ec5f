/*
 * Turns a mesh inside out by negating every normal and swapping the first two indices of each
 * triangle in every submesh, which reverses the winding. Start applies this once. Each call to
 * ReverseNow toggles _reversed. The reversed setter calls ReverseNow only when the requested value
 * differs, so assigning the current state does nothing.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
public class ReverseNormals : MonoBehaviour {

    private bool _reversed;

    public bool reversed {
        get {
            return _reversed;
        }
        set {
            if (value != _reversed) {
                ReverseNow();
            }
        }
    }

	
	// Use this for initialization
	void Start () {
        ReverseNow();
	}

    void ReverseNow() {
        MeshFilter filter = GetComponent(typeof(MeshFilter)) as MeshFilter;
        if (filter == null) {
            Debug.LogError("ReverseNormals: couldn't find MeshFilter component");
            return;
        }

        Mesh mesh = filter.mesh;

        // Normals
        Vector3[] normals = mesh.normals;
        for (int i = 0; i < normals.Length; i++) {
            normals[i] = -normals[i];
        }
        mesh.normals = normals;

        // Triangles
        for (int m = 0; m < mesh.subMeshCount; m++) {
            int[] triangles = mesh.GetTriangles(m);
            for (int i = 0; i < triangles.Length; i += 3) {
                int temp = triangles[i];
                triangles[i] = triangles[i + 1];
                triangles[i + 1] = temp;
            }
            mesh.SetTriangles(triangles, m);
        }

        _reversed = !_reversed;
        Debug.Log("Reversed: " + _reversed);
    }
	
}
