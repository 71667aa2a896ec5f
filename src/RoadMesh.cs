/*
 * Builds a road strip of the set width along the polyline in points. Each map position goes
 * through mapping.WorldPos and then, if it is set, through terrainFunc, which may adjust the world
 * position. UpdateVertices walks each segment in stepLength increments, emitting a pair of edge
 * vertices with their UVs per row and counting rows in steps. UpdateTriangles joins consecutive
 * rows. UpdateGeometry rebuilds only when points, width or stepLength differ from the copies saved
 * at the last rebuild, and it returns at once while mapping is null.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class RoadMesh : MeshGeometry {
    public List<Vector2> points = new List<Vector2> {
        Vector2.zero,
        Vector2.zero
    };
    public DimensionMap mapping;
    public float width = 4;
    public float stepLength = 4;

    public float totalLength {
        get {
            float tLen = 0;
            for (int i = 1; i < points.Count; i++) {
                tLen += (points[i] - points[i - 1]).magnitude;
            }
            return tLen;
        }
    }

    public List<Vector2> lastPoints = new List<Vector2>();
    private float lastWidth;
    private float lastStepLength;
    private int steps;

    private int nVertices {
        get {
            return steps * 2;
        }
    }

    public override void UpdateGeometry() {
        if (mapping == null) return;

        if (PointsChanged() || width != lastWidth || stepLength != lastStepLength) {
            mesh.triangles = null;
            mesh.vertices = null;

            UpdateVertices();
            UpdateUVs();
            UpdateTriangles();
            mesh.RecalculateNormals();

            // A new list is stored rather than a reference to points, so later edits to points
            // show up as differences in PointsChanged.
            lastPoints = new List<Vector2>(points);
            lastWidth = width;
            lastStepLength = stepLength;

            MeshChanged();
        }

        BaseUpdate();
    }

    private bool PointsChanged() {
        if (points.Count != lastPoints.Count) {
            return true;
        }
        for (int i = 0; i < points.Count; i++) {
            if (points[i] != lastPoints[i]) {
                return true;
            }
        }
        return false;
    }

    public override void UpdateVertices() {
        List<Vector3> vertices = new List<Vector3>();
        List<Vector2> uvs = new List<Vector2>();
        steps = 0;

        for (int i = 0; i < points.Count - 1; i++) {
            Vector2 start = points[i];
            Vector2 segment = points[i+1] - points[i];

            float totalMag = segment.magnitude;
            Vector2 step = segment * stepLength / totalMag;

            // normDown is the segment direction turned a quarter turn and scaled to half the
            // width; adding and subtracting it gives the two road edges.
            Vector2 normDown = new Vector2(
                points[i].y - points[i + 1].y,
                points[i + 1].x - points[i].x).normalized * (width * 0.5f);

            // Example: a segment from (0,0) to (10,0) with stepLength 4 gives ceil(2.5) = 3 rows
            // at x = 0, 4 and 10, the last snapped to the segment end; with width 4 the edges sit
            // at y = +2 and -2, and V runs 0, 1, 2.5 and restarts at each segment.
            int steps = (int) Mathf.Ceil(totalMag / stepLength);
            for (int s = 0; s < steps; s++) {
                if (s == steps - 1) {
                    start = points[i + 1];
                }
                float vDistance = (start - points[i]).magnitude / width;

                Vector2 mapPos = start + normDown;
                Vector3 worldPos = mapping.WorldPos(mapPos);
                if (terrainFunc != null) {
                    worldPos = terrainFunc.Invoke(mapPos, worldPos);
                }
                vertices.Add(worldPos);
                uvs.Add(new Vector2(1, vDistance));

                mapPos = start - normDown;
                worldPos = mapping.WorldPos(mapPos);
                if (terrainFunc != null) {
                    worldPos = terrainFunc.Invoke(mapPos, worldPos);
                }
                vertices.Add(worldPos);
                uvs.Add(new Vector2(0, vDistance));

                start += step;
            }
            // this.steps is the total row count over all segments, while the local steps counts
            // only this segment's rows.
            this.steps += steps;
        }

        mesh.vertices = vertices.ToArray();
        mesh.uv = uvs.ToArray();
    }

    public override void UpdateNormals() {
        // Implicitly calculated
    }

    public override void UpdateUVs() {
        // Done in UpdateVertices
    }

    public override void UpdateTriangles() {
        int triangleCount = steps * 2;
        int trioEntries = triangleCount * 3;

        int[] triangles = new int[trioEntries];
        int ti = 0;

        // Each quad joins row i (vertices 2i and 2i+1) to row i+1, giving steps - 1 quads,
        // including the ones that bridge one segment's last row to the next segment's first row.
        for (int i = 0; i < steps - 1; i++) {
            int v00 = i * 2;
            triangles[ti++] = v00;
            triangles[ti++] = v00 + 1;
            triangles[ti++] = v00 + 2;

            triangles[ti++] = v00 + 1;
            triangles[ti++] = v00 + 3;
            triangles[ti++] = v00 + 2;
        }

        mesh.triangles = triangles;
    }

    public delegate Vector3 TerrainFunc(Vector2 mapPos, Vector3 worldPos);
    public TerrainFunc terrainFunc;
}
