/*
 * Keeps a follower behind its target at the distance and height measured by Start or
 * MaintainPosition. Each LateUpdate it eases its yaw and height toward the target's, then looks at
 * the target.
 */
using UnityEngine;

public class SmoothFollow : MonoBehaviour {
    public Transform target;
    public bool followRotation = true;
    public float heightDamping = 25;
    public float rotationDamping = 35;

    private float distance = 4;
    private float height = 1;
    
    void Start () {
        MaintainPosition();
    }

    public void MaintainPosition () {
        if (target == null) {
            return;
        }
        distance = (target.position - transform.position).magnitude;
        height = transform.position.y - target.position.y;
    }
    
    void LateUpdate () {
        if (target == null) {
            return;
        }
        float wantedRot = followRotation ? target.eulerAngles.y : transform.eulerAngles.y;
        float wantedHeight = target.position.y + height;
        float curRot = transform.eulerAngles.y;
        float curHeight = transform.position.y;
        // At 60 fps, 1-exp(-20/60) is about 0.28, and times the default damping of 35 that gives
        // about 9.9. Lerp and LerpAngle clamp this to 1, so the wanted values are reached that
        // frame.
        curRot = Mathf.LerpAngle(curRot, wantedRot, rotationDamping * (1 - Mathf.Exp(-20 * Time.deltaTime)));
        curHeight = Mathf.Lerp(curHeight, wantedHeight, heightDamping * (1 - Mathf.Exp(-20 * Time.deltaTime)));
        Quaternion curRotation = Quaternion.Euler(0, curRot, 0);
        Vector3 pos = target.position;
        pos -= curRotation * Vector3.forward * distance;
        pos.y = curHeight;
        transform.position = pos;
        transform.LookAt(target, target.up);
    }
}
