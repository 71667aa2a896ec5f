/*
 * Builds a flat annulus in the XZ plane from an outer ring, an inner ring, and a ring of outer
 * midpoints, and fills in the inherited mesh's vertices, upward normals, UVs and triangles.
 * UpdateGeometry cascades its change checks: a new side count implies new radii, and new radii
 * imply new UVs. Triangles are rebuilt after the vertex arrays, so the indices always refer to
 * arrays of the current length. The texture is laid out as a strip whose U runs around the ring
 * and whose V runs from the hole to the rim.
 */
using UnityEngine;

// Creates a disc with a hole in it that faces upward
public class DiscRingMesh : MeshGeometry {
    public float outerRadius = 1f;
    public float holeRadius = 0.5f;
    
    public int sides = 16;
    
    public Vector2 minUV = new Vector2(0f, 0f);
    public Vector2 maxUV = new Vector2(8f, 1f);
    
    private float lastOuterRadius = 0f;
    private float lastHoleRadius = 0f;
    private int lastSides = 0;
    private Vector2 lastMinUV = new Vector2(0f, 0f);
    private Vector2 lastMaxUV = new Vector2(0f, 0f);
    
    /// <summary>
    /// Three vertices per side plus two seam copies; 16 sides give 50 vertices.
    /// </summary>
    private int nVertices { get {return (sides * 3) + 2; } }
    
    // Updates the mesh properties if any of the parameters changed.
    override public void UpdateGeometry() {
        bool newSides = sides != lastSides;
        bool newRadii = newSides || outerRadius != lastOuterRadius ||
            holeRadius != lastHoleRadius;
        bool newUVs = newRadii || minUV != lastMinUV || maxUV != lastMaxUV;
        
        // Indices are cleared before the vertex count changes so they never point past the end of
        // a shorter array.
        if (newSides)
            mesh.triangles = null;
            
        if (newRadii) {
            // Normals and UVs are dropped together with the positions so that no per-vertex array
            // keeps the old length while the new vertices are assigned.
            mesh.normals = null;
            mesh.uv = null;
            mesh.vertices = null;
        
            UpdateVertices();
            UpdateNormals();
            
            lastOuterRadius = outerRadius;
            lastHoleRadius = holeRadius;
        }
        
        if (newUVs) {
            // Updating the uv's is very quick
            UpdateUVs();
            
            lastMinUV = minUV;
            lastMaxUV = maxUV;
        }
        
        if (newSides)
            UpdateTriangles();
            
        if (newRadii)
            MeshChanged();
    }
    
    override public void UpdateVertices() {
        // Outer 0,1,...,n - 1, Inner n,n+1,...,2n - 1, Extra 2n,2n+1,...,3n - 1, then copies of 0 and n
        Vector3[] vertices = new Vector3[nVertices];
        
        for (int i = 0; i < sides; ++i) {
            float circ = ((float)i / (float)sides) * 2f * Mathf.PI;
            Vector3 sidepos = new Vector3(Mathf.Cos(circ), 0f, Mathf.Sin(circ));
            
            vertices[i] = sidepos * outerRadius;
            vertices[i + sides] = sidepos * holeRadius;
            
            // Extra vertex pairs halfway between each vertex pair
            circ += 2f * Mathf.PI / (float)sides * 0.5f;
            // The midpoint sits half a side's angle further around the outer edge, at 11.25
            // degrees past vertex i when there are 16 sides.
            vertices[i + (sides * 2)] = new Vector3(Mathf.Cos(circ) * outerRadius, 0f,
                Mathf.Sin(circ) * outerRadius);
        }
        
        // The seam copies share positions with outer vertex 0 and inner vertex 0 but get U =
        // maxUV.x, so the last segment does not wrap its texture back to minUV.x.
        vertices[sides * 3] = vertices[0];
        vertices[(sides * 3) + 1] = vertices[sides];
        
        mesh.vertices = vertices;
    }
    
    override public void UpdateNormals() {
        Vector3[] normals = new Vector3[nVertices];
        
        for (int i = 0; i < normals.Length; ++i)
            normals[i] = Vector3.up;
            
        mesh.normals = normals;
    }
    
    override public void UpdateUVs() {
        Vector2[] uvs = new Vector2[nVertices];
        // U step per side; with the defaults (0,0) to (8,1) and 16 sides, w is 0.5, so the texture
        // repeats eight times around the ring, with midpoints at 0.25 past each step.
        float w = (maxUV.x - minUV.x) / (float)sides;
        
        for (int i = 0; i < sides; ++i) {
            // Outer and midpoint vertices take maxUV.y and inner vertices take minUV.y, so V spans
            // the ring's width.
            uvs[i] = new Vector2(minUV.x + (w * (float)i), maxUV.y);
            uvs[i + sides] = new Vector2(minUV.x + (w * (float)i), minUV.y);
            uvs[i + (sides * 2)] = new Vector2(minUV.x + (w * (float)i) + (0.5f * w), maxUV.y);
        }
        
        uvs[sides * 3] = new Vector2(maxUV.x, maxUV.y);
        uvs[(sides * 3) + 1] = new Vector2(maxUV.x, minUV.y);
        
        mesh.uv = uvs;
    }
    
    // Triangles between the current vertex, the vertex directly below, and the extra
    // vertex that is halfway over
    override public void UpdateTriangles() {        
        // Each side gets three triangles: outer i, inner i and midpoint i; midpoint i, inner i+1
        // and outer i+1; and midpoint i, inner i and inner i+1. 16 sides give 48 triangles and 144
        // indices.
        int nbFaces = sides * 3;
        int nbIndices = nbFaces * 3;
        
        int[] triangles = new int[nbIndices];
        
        int offset = 0;
        // One loop for every side
        for (int i = 0; i < sides; ++i) {
            triangles[offset++] = i;
            triangles[offset++] = i + sides;
            triangles[offset++] = i + (sides * 2);
        
            // The last side closes the ring through the seam copies at 3n+1 and 3n instead of
            // wrapping to index 0 and n, which keeps its U values at maxUV.x.
            if (i < sides - 1) {
                triangles[offset++] = i + (sides * 2);
                triangles[offset++] = i + 1 + sides;
                triangles[offset++] = i + 1;
            } else {
                triangles[offset++] = i + (sides * 2);
                triangles[offset++] = (sides * 3) + 1;
                triangles[offset++] = sides * 3;
            }
            
            if (i < sides - 1) {
                triangles[offset++] = i + (sides * 2);
                triangles[offset++] = i + sides;
                triangles[offset++] = i + 1 + sides;
            } else {
                triangles[offset++] = i + (sides * 2);
                triangles[offset++] = i + sides;
                triangles[offset++] = (sides * 3) + 1;
            }
        }
            
        mesh.triangles = triangles;
    }
}
