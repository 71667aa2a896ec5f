/*
 * Builds an open-ended cylinder as a grid of rings stacked along Y, each ring holding one vertex
 * per side plus a duplicate seam vertex, and writes vertices, normals, UVs and triangle indices
 * into the inherited mesh. UpdateGeometry compares the public parameters against the last values
 * it applied and reruns only the builder methods that depend on what changed. The builders read
 * shared state: UpdateNormals reads back the positions UpdateVertices stored in the mesh, so
 * vertices must be written first.
 */
using UnityEngine;


// Creates an open-ended cylinder along the Y axis, centered on the origin
public class CylinderMesh : MeshGeometry {

    public float radius = 50.0f;
    public float length = 50.0f;
    
    public int nbSides = 18;
    public int nbRings = 2;
    
    private float lastRadius = 0.0f;
    private float lastLength = 0.0f;
    private int lastNbSides = 0;
    private int lastNbRings = 0;
    private bool lastFaceIn = false;
    
    /// <summary>
    /// Equals (nbSides + 1) * nbRings, since each ring repeats its first vertex to close the UV
    /// seam; the defaults of 18 sides and 2 rings give 38 vertices.
    /// </summary>
    private int nVertices { get {return (nbSides * nbRings) + nbRings; } }
    
    // Updates the mesh properties if any of the parameters changed.
    override public void UpdateGeometry() {
        // The last* fields start at zero and false, so with the default parameters the first call
        // rebuilds everything.
        if (radius != lastRadius || length != lastLength ||
            nbSides != lastNbSides || nbRings != lastNbRings || faceInward != lastFaceIn) {
            if (nbSides != lastNbSides || nbRings != lastNbRings) {
                mesh.triangles = null;	// the old triangles may use more vertices than the new ones
            }

            UpdateVertices();
            UpdateNormals();
            
            // Radius and length move vertices but not the vertex count or UV layout, so a change
            // to them alone skips the UV and index rebuild.
            if (nbSides != lastNbSides || nbRings != lastNbRings || faceInward != lastFaceIn) {
                UpdateUVs();
                UpdateTriangles();
                
                lastNbSides = nbSides;
                lastNbRings = nbRings;
            }
            
            lastRadius = radius;
            lastLength = length;
            lastFaceIn = faceInward;
            
            MeshChanged();
        }
        
        BaseUpdate();
    }

    /// <summary>
    /// Spaces rings evenly from -length/2 to +length/2; with length 50 and 2 rings, ring 0 sits at
    /// y = -25 and ring 1 at y = 25. It needs at least 2 rings so the divisor is not zero.
    /// </summary>
    float YAtRing(int ringNum) {
        // Bottom up
        return (-0.5f * length) + ((float)ringNum * length / (float)(nbRings - 1));
    }

    /// <summary>
    /// U runs 0 to 1 along the cylinder's length, while V (set in UpdateUVs) runs 0 to 1 around it.
    /// </summary>
    float UAtRing(int ringNum) {
        return (float)(ringNum) / (float)(nbRings - 1);
    }

    override public void UpdateVertices() {
        Vector3[] vertices = new Vector3[nVertices];
        // Stride between rings in the vertex array, so a vertex's index is side + ring * (nbSides
        // + 1).
        int start = nbSides + 1;
        
        // Bottom circle
        for (int side = 0; side <= nbSides; ++side) {
            // The side loop includes nbSides, whose angle of 2π lands on the same point as side 0;
            // the two copies differ only in their UV V value (0 versus 1).
            float circ = ((float)side / (float)nbSides) * Mathf.PI * 2f;
            Vector3 sidepos = new Vector3(radius * Mathf.Cos(circ), 0f, radius * Mathf.Sin(circ));
            
            for (int ring = 0; ring < nbRings; ++ring) {
                vertices[side + (ring * start)] = new Vector3(sidepos.x, YAtRing(ring), sidepos.z);
            }
        }

        mesh.vertices = vertices;
    }

    override public void UpdateNormals() {
        Vector3[] normals = new Vector3[nVertices];
        Vector3[] vertices = mesh.vertices;
        
        for (int i = 0; i < nVertices; ++i) {
            // Each normal points straight out from the Y axis, ignoring height, which gives smooth
            // radial shading.
            normals[i] = new Vector3(vertices[i].x, 0f, vertices[i].z).normalized;
            
            if (faceInward) {
                normals[i] = -normals[i];
            }
        }
        
        mesh.normals = normals;
    }

    override public void UpdateUVs() {
        Vector2[] uvs = new Vector2[nVertices];
        int start = nbSides + 1;
        
        for (int side = 0; side <= nbSides; ++side) {
            for (int ring = 0; ring < nbRings; ++ring) {
                uvs[side + (ring * start)] = new Vector2(UAtRing(ring), (float)side / (float)nbSides);
            }
        }
        
        mesh.uv = uvs;
    }

    override public void UpdateTriangles() {
        // One quad per side between each pair of neighbouring rings, two triangles per quad; 18
        // sides and 2 rings give 18 quads, 36 triangles and 108 indices.
        int nbQuads = nbSides * (nbRings - 1);
        int nbFaces = nbQuads * 2;
        int nbIndices = nbFaces * 3;
        
        int[] triangles = new int[nbIndices]; 
        
        int offset = 0;
        
        for (int ring = 0; ring < (nbRings - 1); ++ring) {
            for (int side = 0; side < nbSides; ++side) {
                int currIdx = side + (ring * (nbSides + 1));
                int nextIdx = currIdx + 1;
                
                // Adding nbSides + 1 reaches the same side on the ring above. The inward branch
                // lists each triangle's corners in the opposite rotational order to the outward
                // branch, which flips which side the face is visible from.
                if (faceInward) {
                    triangles[offset++] = currIdx + nbSides + 1;
                    triangles[offset++] = currIdx;
                    triangles[offset++] = nextIdx + nbSides + 1;
                    
                    triangles[offset++] = nextIdx;
                    triangles[offset++] = nextIdx + nbSides + 1;
                    triangles[offset++] = currIdx;
               } else {
                    triangles[offset++] = currIdx;
                    triangles[offset++] = currIdx + nbSides + 1;
                    triangles[offset++] = nextIdx + nbSides + 1;
                    
                    triangles[offset++] = nextIdx + nbSides + 1;
                    triangles[offset++] = nextIdx;
                    triangles[offset++] = currIdx;
               }
            }
        }
        
        mesh.triangles = triangles;
    }
}
