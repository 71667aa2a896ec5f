/*
 * Turns this object toward a target transform at no more than speed degrees per second while
 * pointing is on. If no target was assigned, it is looked up once by name at start, and two action
 * triggers switch pointing on and off.
 */
using UnityEngine;

public class PointTowards : MonoBehaviour {
    public Transform target;
    public string targetName;
    public float speed = 180;
    public ActionTrigger onTrigger = new ActionTrigger(ActionTriggerType.Once);
    public ActionTrigger offTrigger = new ActionTrigger(ActionTriggerType.None);
    public bool pointing = true;
    
    void Start () {
        if (target == null) {
            GameObject go = GameObject.Find(targetName);
            if (go == null) {
                Debug.LogWarning(name + ": unable to find target");
            } else {
                target = go.transform;
            }
        }
    }

    void Update () {
        if (target == null) {
            return;
        }
        if (onTrigger.IsTriggered(gameObject)) pointing = true;
        // This check runs after the on trigger, so the off trigger wins when both fire in the same
        // frame.
        if (offTrigger.IsTriggered(gameObject)) pointing = false;
        if (!pointing) {
            return;
        }
        Quaternion targetRot = Quaternion.LookRotation(target.position - transform.position);
        float step = speed * Time.deltaTime;
        transform.rotation = Quaternion.RotateTowards(transform.rotation, targetRot, step);        
    }
}
