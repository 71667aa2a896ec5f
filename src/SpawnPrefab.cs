/*
 * Creates a copy of prefab placed relative to this object, then renames the copy and places it
 * under the chosen parent.
 */
using UnityEngine;

public class SpawnPrefab : MonoBehaviour {

    [Tooltip("Prefab to spawn")]
    public GameObject prefab;
    [Tooltip("Coordinates to spawn at (local to this object)")]
    public Vector3 positionOffset;
    [Tooltip("Euler angles to apply (local to this object)")]
    public Vector3 rotationOffset;

    [Tooltip("Optional parent to put the spawn under")]
    public Transform parent;

	public void Spawn()
	{
        // The offset passes through this object's transform, so it follows the object's position,
        // rotation and scale, and the copy starts with the object's rotation.
        GameObject child = Instantiate(prefab,
            this.transform.TransformPoint(positionOffset),
            this.transform.rotation);
        child.transform.Rotate(rotationOffset);
		// strip off the "(Clone)" in the GameObject name for ease of debugging
		child.name = child.name.Replace("(Clone)", string.Empty);
        // Assigning parent keeps the world pose, and a null parent leaves the copy at the scene
        // root.
        child.transform.parent = parent;
	}
}
