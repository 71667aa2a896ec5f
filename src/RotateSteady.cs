/*
 * Spins this object about an axis at turnRate degrees per second. It rotates through the Rigidbody
 * when there is one and sets the transform otherwise. Triggers or the public start and stop
 * methods toggle the spin.
 */
using UnityEngine;

public class RotateSteady : MonoBehaviour {
    public ActionTrigger onTrigger;
    public ActionTrigger offTrigger;
    public Vector3 axis = new Vector3(0, 1, 0);
    public float turnRate = 180;
    public bool localAxes = true;
    
    bool rotating = true;
    
    void Start () {
        
    }

    void Update () {
        if (offTrigger != null && offTrigger.IsTriggered(gameObject)) rotating = false;
        // This check runs after the off trigger, so the on trigger wins when both fire in one
        // frame. Null triggers are skipped.
        if (onTrigger != null && onTrigger.IsTriggered(gameObject)) rotating = true;
        if (!rotating) {
            return;
        }
        float rotationAmount = turnRate*Time.deltaTime;
        Quaternion deltaRot = Quaternion.AngleAxis(rotationAmount, axis);

        if (GetComponent<Rigidbody>() != null) {
            // Multiplying the delta on the right rotates about the object's own axis, and on the
            // left about the world axis.
            if (localAxes) {
                GetComponent<Rigidbody>().MoveRotation(GetComponent<Rigidbody>().rotation * deltaRot);
            } else {
                GetComponent<Rigidbody>().MoveRotation(deltaRot * GetComponent<Rigidbody>().rotation);
            }
        } else {
            if (localAxes) {
                transform.rotation *= deltaRot;
            } else {
                transform.rotation = deltaRot * transform.rotation;
            }
        }
    }

    public void StartRotation () {
        rotating = true;
    }

    public void StopRotation () {
        rotating = false;
    }
}
