/*
 * Builds a four-faced mesh into the MeshFilter when Rebuild is called, reusing the existing shared
 * mesh if there is one and clearing it first. The base triangle lies in the y = 0 plane with all
 * sides 1. The apex sits above the base centroid (z = sqrt(0.75)/3) at height sqrt(0.75).
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshCollider))]
public class Tetrahedron : MonoBehaviour {
	public bool sharedVertices = false;
	
	public void Rebuild() {
		MeshFilter mf = GetComponent<MeshFilter>();
		if (mf == null) {
			Debug.LogError("MeshFilter not found!");
			return;
		}
	
		Vector3 p0 = new Vector3(0, 0, 0);
		Vector3 p1 = new Vector3(1, 0,0);
		Vector3 p2 = new Vector3(0.5f, 0, Mathf.Sqrt(0.75f));
		Vector3 p3 = new Vector3(0.5f, Mathf.Sqrt(0.75f), Mathf.Sqrt(0.75f)/3);
		
		Mesh mesh = mf.sharedMesh;
		if (mesh == null) {
			mf.mesh = new Mesh();
			mesh = mf.sharedMesh;
		}
		mesh.Clear();
		
		// With four shared vertices, RecalculateNormals averages across faces, so shading is
		// smooth over the edges. The other branch gives each face its own three vertices, flat
		// normals and the same UV triangle.
		if (sharedVertices) {
			// Bad texture layout
			mesh.vertices = new Vector3[]{p0, p1, p2, p3};
			mesh.triangles = new int[]{
				0,1,2,
				0,2,3,
				2,1,3,
				0,3,1
			};
			
			mesh.uv = new Vector2[]{
				new Vector2(0, 0),
				new Vector2(1, 0),
				new Vector2(0, 1),
				new Vector2(1, 1)
			};
		} else {
			// Better texture layout, but not sharing vertices
			mesh.vertices = new Vector3[]{p0, p1, p2, p0, p2, p3, p2, p1, p3, p0, p3, p1};
			mesh.triangles = new int[]{
				0,1,2,
				3,4,5,
				6,7,8,
				9,10,11
			};
			
			Vector2 uv0 = new Vector2(0, 0);
			Vector2 uv1 = new Vector2(1, 0);
			Vector2 uv2 = new Vector2(1/2.0f, 1);
			mesh.uv = new Vector2[]{uv0, uv1, uv2, uv0, uv1, uv2, uv0, uv1, uv2, uv0, uv1, uv2};
		}
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
	}
}
