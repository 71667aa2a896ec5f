/*
 * Passes Trigger calls on to relay at most once per cooldown. Calls that arrive too early are
 * counted up to queueLimit, and Update releases them one per cooldown afterwards.
 */
using UnityEngine;
using UnityEngine.Events;

public class CooldownRelay : MonoBehaviour {
    [Tooltip("How long after a Trigger call do we ignore subsequent calls")]
    public float cooldown = 1.0f;

    /// <summary>
    /// Maximum number of early calls held back; at zero, every early call is dropped.
    /// </summary>
    public int queueLimit;
    public UnityEvent relay;

    /// <summary>
    /// Time at which the next call may fire; starting at zero lets the first call through at once.
    /// </summary>
    float nextOKTime = 0;
    int queuedEvents = 0;

    void Update()
    {
        // Are there any events queued and is it time for them to fire?
        if (queuedEvents > 0 && Time.time >= nextOKTime)
        {
            // set the cooldown for another separate event to start
            nextOKTime = Time.time + cooldown;
            // discharge one of our events
            queuedEvents--;
            // fire off the event
            if (relay != null)
                relay.Invoke();
        }
    }

    // Called by other events to transmit their call to the event at the other end of the wire
	public void Trigger()
	{
        // Example with cooldown 1 and queueLimit 2: calls at 0.0, 0.3 and 0.5 fire once at 0.0 and
        // queue two, which Update then fires near 1.0 and 2.0.
        if (Time.time < nextOKTime)
        {
            // we're not ready to fire; add an event to our queue so it's fired in the future
            if (queuedEvents < queueLimit)
                queuedEvents++;
            return;
        }

        // Set the cooldown for subsequent calls to this function
        nextOKTime = Time.time + cooldown;
        
        // Call the chained event
        if (relay != null)
            relay.Invoke();
	}


}
