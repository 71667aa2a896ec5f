/*
 * Announces the configured message whenever this object collides with, or enters a trigger with,
 * another object. Unless the scope is LocalOnly, the other object also announces it back with this
 * one as its argument.
 */
using UnityEngine;

public class AnnounceOnCollide : MonoBehaviour {
    public string message;
    public AnnouncementScope announcementScope;
    public bool verbose;

    void OnCollisionEnter (Collision collision) {
        GameObject go = collision.gameObject;
        if (verbose) this.Log("Collided with: "+go);
        this.Announce(message, announcementScope, go);
        if (announcementScope != AnnouncementScope.LocalOnly) go.Announce(message, announcementScope, this);
    }

    void OnTriggerEnter (Collider collider) {
        GameObject go = collider.gameObject;
        // Ignores triggers raised by this object's own collider.
        if (go == gameObject) {
            return;
        }
        if (verbose) this.Log("Triggered with: "+go);
        this.Announce(message, announcementScope, go);
        if (announcementScope != AnnouncementScope.LocalOnly) go.Announce(message, announcementScope, this);
    }
}
