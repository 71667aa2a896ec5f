using UnityEngine;
using System;

// Creates an open-ended (but still capable of smooth shading) hemisphere that runs along the
// positive Y axis.
public class HemisphereMesh : MeshGeometry {
    
    public int nbSides = 18;
    public int nbLats = 8;
    public float radius = 1f;
    public float height = 1f;
    
    public float maxLatitude = 90f;
    public float minLatitude = 0f;
    
    private float lastRadius = 0.0f;
    private float lastHeight = 0.0f;
    private int lastNbSides = 0;
    private int lastNbLats = 0;
    private float lastMaxLatitude = 0f;
    private float lastMinLatitude = 0f;
    private bool lastFaceInward = false;

    private bool hasPole { get { return maxLatitude >= 90f; } }

    // One vertex per slice per lat, plus one for the top pole
    private int nVertices { get { return (nbSides * nbLats) + (hasPole ? 1 : 0); } }

    // Updates the mesh properties if any of the parameters changed.
    override public void UpdateGeometry() {
        BaseUpdate();
        
        if (radius != lastRadius || height != lastHeight || nbSides != lastNbSides ||
            nbLats != lastNbLats || faceInward != lastFaceInward ||
            maxLatitude != lastMaxLatitude || minLatitude != lastMinLatitude) {
            mesh.triangles = null;
            UpdateVertices();
            UpdateNormals();
            UpdateUVs();
            UpdateTriangles();
            
            lastNbSides = nbSides;
            lastNbLats = nbLats;
            lastRadius = radius;
            lastHeight = height;
            lastFaceInward = faceInward;
            lastMaxLatitude = maxLatitude;
            lastMinLatitude = minLatitude;
            
            MeshChanged();
        }
    }
    
    override public void UpdateVertices() {
        int nVertices = this.nVertices;
        Vector3[] vertices = new Vector3[nVertices];
        
        float minLatRad = minLatitude * Mathf.Deg2Rad;
        float maxLatRad = maxLatitude * Mathf.Deg2Rad;
        
        // Bottom circle
        for (int side = 0; side < nbSides; ++side) {
            float circ = (float)side / (float)nbSides * Mathf.PI * 2;
            Vector3 sidepos = new Vector3(radius * Mathf.Cos(circ), 0f,
                radius * Mathf.Sin(circ));
            
            for (int lat = 0; lat < nbLats; ++lat) {
                // If the max latitude is 90 degrees (i.e. the top), leave room for the top pole
                float l = (float)lat / (float)(hasPole? nbLats : nbLats - 1);
                float latPos = Mathf.Lerp(minLatRad, maxLatRad, l);
                
                // Height and radial scale at this latitude
                Vector3 latHeight = new Vector3(0f, Mathf.Sin(latPos), 0f);
                
                float latRadialScale = Mathf.Cos(latPos);
                
                vertices[side + lat * nbSides] =  new Vector3(sidepos.x * latRadialScale, latHeight.y * height, sidepos.z * latRadialScale);
            }
        }
        
        // If the max latitude is 90, leave room for the top pole...
        if (hasPole)
            // The top vertex is (obviously) at an angle of 90 degrees; it's the last vertex
            vertices[nVertices - 1] = new Vector3(0f, height, 0f);
        
        // This is all the vertices...
        mesh.vertices = vertices;
    }
    
    override public void UpdateNormals() {
        int nVertices = this.nVertices;
        Vector3[] normals = new Vector3[nVertices];
        Vector3[] vertices = mesh.vertices;
    
        for (int i = 0; i < nVertices; ++i) {
            if (height > -1E-3 && height < 1E-3) {
                normals[i] = new Vector3(0, 1, 0);              // for a flat top, use a vertical normal
            } else {
                Vector3 vert = vertices[i];
                vert.y = 0;
                vert.x /= radius;
                vert.z /= radius;

                vert.y = Mathf.Sin(Mathf.Acos(vert.magnitude));
                
                // Widen out the rim
                vert.x *= height / radius;
                vert.z *= height / radius;

                normals[i] = vert.normalized;
            }
            
            if (faceInward)
                normals[i] = -normals[i];
        }
        
        mesh.normals = normals;
    }
    
    override public void UpdateUVs() {
        int nVertices = this.nVertices;
        Vector2[] uvs = new Vector2[nVertices];
        Vector3[] verts = mesh.vertices;
        
        Vector2 center = new Vector2(0.5f, 0.5f);
        
        // For each vertex, project its normal from latitude onto the unit square (via the disc of
        // radius half the length of the square's side), centerd at the middle of the square.
        for (int i = 0; i < nVertices; ++i) {
            // Only the top latitude matters, so treat this as a horizontal displacement
            // from the North Pole
            Vector3 vert = new Vector3(verts[i].x / radius, 0, verts[i].z / radius);

            float theta = Mathf.Acos(vert.magnitude);
            
            Vector2 offset = new Vector2(vert.x, vert.z);
            offset.Normalize();
            
            float latscale = 0.5f - theta/Mathf.PI;
            
            offset = offset * latscale + center;
            
            uvs[i] = offset;
        }
        
        mesh.uv = uvs;
    }
    
    override public void UpdateTriangles() {
        int nbTriangles = (nbSides * (nbLats - 1) * 2) + nbSides;
        int nbIndices = nbTriangles * 3;
        
        int[] triangles = new int[nbIndices];
        int offset = 0;

        for (int lat = 0; lat < nbLats - 1; ++lat) {
            for (int side = 0; side < nbSides; ++side) {
                int current =  side + lat * nbSides;
                // Pass through the last corner back to the first corner
                int next =  ((side + 1) % nbSides) + lat * nbSides;
                
                triangles[offset++] =  current;
                triangles[offset++] =  current + nbSides;
                triangles[offset++] =  next + nbSides;
                
                triangles[offset++] = next + nbSides;
                triangles[offset++] = next;
                triangles[offset++] = current;
            }
        }
        
        // If the max latitude is 90, leave room for the top pole...
        if (hasPole) {
            int pole = nVertices - 1;

            // Now the second-highest loop around the top pole
            for (int side = 0; side < nbSides; ++side) {
                int current = side + (nbLats - 1) * nbSides;
                int next = ((side + 1) % nbSides) + (nbLats - 1) * nbSides;
                
                triangles[offset++] = current;
                triangles[offset++] = pole;
                triangles[offset++] = next;
            }
        }
        
        // Reverse winding order for smooth shading from the inside view...
        if (faceInward) {
            offset = 0;
            
            for (; offset < nbIndices-2; offset += 3) {
                int swap = triangles[offset];
                triangles[offset] = triangles[offset + 1];
                triangles[offset + 1] = swap;
            }
        }
        
        mesh.triangles = triangles;
    }
}
