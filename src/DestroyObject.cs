/*
 * Destroys a chosen object, or its own object, after an optional delay.
 */
using UnityEngine;

public class DestroyObject : MonoBehaviour {

    [Tooltip("Object to destroy (if empty, destroys the object this component is on)")]
    public GameObject objectToDestroy;

    public void Destroy(float delay = 0f)
    {
        // The fallback is stored, so later calls also target this object.
        if (objectToDestroy == null)
        {
            objectToDestroy = this.gameObject;
        }
        Object.Destroy(objectToDestroy, delay);
    }
}
