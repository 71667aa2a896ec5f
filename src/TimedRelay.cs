/*
 * Delays each Trigger call by delay seconds. Due times are kept sorted in fireTimes, and Update
 * fires every one that has come due, earliest first.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

public class TimedRelay : MonoBehaviour
{
    [Tooltip("How many seconds after Trigger is called should the event fire?")]
    public float delay = 1.0f;
    public UnityEvent relay;

    List<float> fireTimes = new List<float>();

	void Start()
	{
	}

	void Update()
	{
        // Several times can come due in one frame, and each fires separately.
        while (fireTimes.Count > 0 && fireTimes[0] <= Time.time)
        {
            fireTimes.RemoveAt(0);
            relay.Invoke();
        }
	}

    // Called by other events to transmit their call to the event at the other end of the wire
    public void Trigger()
    {
        float fireTime = Time.time + delay;

        // Find the spot in the list where we should insert our event
        int index = fireTimes.BinarySearch(fireTime);
        if (index < 0)
            index = ~index;
        fireTimes.Insert(index, fireTime);
    }

    // Remove all pending events
    public void Clear()
    {
        fireTimes.Clear();
    }
}
