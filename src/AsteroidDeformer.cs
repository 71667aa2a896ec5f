using UnityEngine;
using System.Collections;

public class AsteroidDeformer : MonoBehaviour {
	Mesh mesh;
	int vertexCount;
	Vector3[] originalVerts;

	public float xoffset = 100f;
	public float yoffset = 100f;
	public float xscale = 10f;
	public float yscale = 10f;
	public float yStretch = 2f;

	// Use this for initialization
	void Awake () {
	
	}

	void Start () {
	
	}

	[ContextMenu("Random Offset and Deform &r")]
	public void RandOffsetDeform() {
		xoffset = Random.Range(1, 10000);
		yoffset = Random.Range(1, 10000);
		yStretch = Random.Range(0.9f, 1.7f);
		
		Deform();
	}

	[ContextMenu("Deform")]
	public void Deform() {
		MeshFilter filter = GetComponentInChildren<MeshFilter>();
		if (filter.mesh != mesh) {
			mesh = filter.mesh;

			originalVerts = mesh.vertices;
			vertexCount = originalVerts.Length;

			for (int i = 0; i < vertexCount; ++i) {
				originalVerts[i].Normalize();
			}
		}

		Vector3[] displacedVerts = new Vector3[vertexCount];
		
		float minTheta = 9999f; // atan2 returns [-pi, pi]
		float maxTheta = -9999f;
		
		float minRho = 9999f; // asin returns [-pi/2, pi/2] -- plus off-axis tilt of planet
		float maxRho = -9999f;

		for (int i = 0; i < vertexCount; ++i) {
			var vert = originalVerts[i];
			
			float theta = Mathf.Atan2(vert.y, vert.x); // rotation about a polar axis
			float rho = Mathf.Atan2(Mathf.Sqrt(vert.x * vert.x + vert.y * vert.y), vert.z); // vertical latitude
			
			if (theta < minTheta) minTheta = theta;
			if (theta > maxTheta) maxTheta = theta;
			
			if (rho < minRho) minRho = rho;
			if (rho > maxRho) maxRho = rho;
			
			float noise = Mathf.PerlinNoise(xoffset + theta * xscale / (2 * Mathf.PI), yoffset + rho * yscale / Mathf.PI);
			noise += Mathf.PerlinNoise(xoffset * 2 + theta * 3 * xscale / (2 * Mathf.PI), yoffset * 2 + rho * 3 * yscale / Mathf.PI) / 3;
			
			vert *= (1 + noise) / vert.magnitude;
			vert.y *= yStretch;

			displacedVerts[i] = vert;
		}

		Debug.Log("Theta ran from " + minTheta + " to " + maxTheta + "; rho ran from " + minRho + " to " + maxRho);

		mesh.vertices = displacedVerts;
		
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
	}

	[ContextMenu("Respherify")]
	public void Respherify() {
		mesh.vertices = originalVerts;

		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
	}
	
	// Smooths the vertices of the current mesh
	// (http://wiki.unity3d.com/index.php?title=MeshSmoother)
	[ContextMenu("Smooth")]
	public void Smooth() {
		Vector3[] verts = mesh.vertices;
		int[] tris = mesh.triangles;
		
		for (int i = 0; i < verts.Length; i++) {
			Vector3 vert = verts[i];			// Start w/ the vertex itself, so it can contribute to the result
			Vector3 average = vert;
			int count = 1;
			
			for (int j = 0; j < tris.Length; j += 3) {
				// If this vertex is a point of the nth triangle, add the other 2 points to the calculation
				if (verts[tris[j]] == vert) {
					average     += verts[tris[j+1]];
					average     += verts[tris[j+2]];
					count += 2;
				} else if (verts[tris[j+1]] == vert) {
					average     += verts[tris[j]];
					average     += verts[tris[j+2]];
					count += 2;
				} else if (verts[tris[j+2]] == vert) {
					average     += verts[tris[j]];
					average     += verts[tris[j+1]];
					count += 2;
				}
			}
			
			// Average all the points we found, and store the new (average is sum divided by count)
			verts[i] = average / count;			// The short way to store something in an array, believe it or not
		}
		
		mesh.vertices = verts;
		
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
	}

	[ContextMenu("Demo")]
	public void Demo() {
		StartCoroutine(DoDemo());
	}

	IEnumerator DoDemo() {
		while (true) {
			RandOffsetDeform();
			yield return new WaitForSeconds(3f);
		}
	}
}
