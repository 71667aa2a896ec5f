/*
 * Invokes periodicEvent every period seconds, the first time one period after Start.
 */
using UnityEngine;
using UnityEngine.Events;

public class PeriodicTrigger : MonoBehaviour
{
    public float period = 1.0f;
    public UnityEvent periodicEvent;

    float nextTriggerTime;

	void Start()
	{
        nextTriggerTime = Time.time + period;
	}
	
	void Update()
	{
        if (Time.time > nextTriggerTime)
        {
            periodicEvent.Invoke();
            // Adds to the old target rather than to now, so the timing does not drift.
            nextTriggerTime += period;
        }
	}
}
