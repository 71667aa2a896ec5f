/*
 * Bends every mesh in this object's hierarchy around the world Y axis. Each vertex keeps its world
 * y and its angle about the axis, and its distance from the axis becomes the object's own distance
 * minus how far the vertex lies toward the axis. Start runs Warp once, and Update reruns it
 * whenever position, rotation or scale changes. Original vertices are saved per Transform the
 * first time it is seen, so each warp starts from the unwarped shape and does not build up.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpinWarp : MonoBehaviour {
    private Dictionary<Transform, Vector3[]> originalVertices;
    private Vector3 lastPosition;
    private Quaternion lastRotation;
    private Vector3 lastScale;
    private List<Mesh> warpedMeshes = new List<Mesh>();

    // Use this for initialization
    private void Start() {
        originalVertices = new Dictionary<Transform, Vector3[]>();
        Warp();
    }

    // Update is called once per frame
    void Update() {
        if (transform.position != lastPosition ||
            transform.rotation != lastRotation ||
            transform.localScale != lastScale)
            Warp();
    }

    // The mesh copies that MeshFilter.mesh made are this component's to release.
    void OnDestroy() {
        foreach (Mesh m in warpedMeshes) Destroy(m);
    }

    private List<Transform> AllObjectsWithMeshes() {
        List<Transform> list = new List<Transform>();

        Stack<Transform> checkStack = new Stack<Transform>();

        checkStack.Push(transform);
        while (checkStack.Count > 0) {
            Transform t = checkStack.Pop();
            if (t.GetComponent<MeshFilter>() != null) {
                list.Add(t);
            }
            for (int i = 0; i < t.childCount; i++) {
                checkStack.Push(t.GetChild(i));
            }
        }

        return list;
    }

    private void Warp() {
        // dropDir is the horizontal unit vector from the object toward the Y axis, and
        // groundRadius is the object's horizontal distance from that axis.
        Vector3 dropDir = new Vector3(-transform.position.x, 0, -transform.position.z).normalized;
        float groundRadius = new Vector2(transform.position.x, transform.position.z).magnitude;

        foreach (Transform t in AllObjectsWithMeshes()) {
            Mesh m = t.GetComponent<MeshFilter>().mesh;
            Vector3[] v = null;

            if (!originalVertices.TryGetValue(t, out v)) {
                v = m.vertices;
                originalVertices[t] = v;
                warpedMeshes.Add(m);
            }

            Vector3[] newVertices = new Vector3[v.Length];

            for (int i = 0; i < newVertices.Length; i++) {
                newVertices[i] = WarpPoint(t, v[i], groundRadius, dropDir);
            }

            m.vertices = newVertices;
        }

        lastPosition = transform.position;
        lastRotation = transform.rotation;
        lastScale = transform.localScale;
    }

    private Vector3 WarpPoint(Transform t, Vector3 localP, float groundRadius, Vector3 up) {
        Vector3 worldP = t.TransformPoint(localP);
        float rotAngle = Mathf.Atan2(worldP.z, worldP.x);
        float pointRadius = new Vector2(worldP.x, worldP.z).magnitude;
        // Example: an object at (10,0,0) gives dropDir (-1,0,0) and groundRadius 10; a vertex at
        // world (10,0,3) has height 0, so it lands at radius 10 on its own angle, about (9.58, 0,
        // 2.87), which curves a straight line along Z onto a circle.
        float pointHeight = Vector3.Dot(worldP - transform.position, up);

        pointRadius = groundRadius - pointHeight; // Alternative mode: allow for horizontal motion

        worldP.Set(pointRadius * Mathf.Cos(rotAngle), worldP.y, pointRadius * Mathf.Sin(rotAngle));
        
        return t.InverseTransformPoint(worldP);
    }
}
