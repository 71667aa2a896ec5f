/*
 * Announces messageKey with the configured scope and optional data delay seconds after its trigger
 * fires; verbose logs each broadcast.
 */
using UnityEngine;

public class AnnounceOnTrigger : MonoBehaviour {

	public float delay;
	public ActionTrigger trigger = new ActionTrigger(ActionTriggerType.None);
	public AnnouncementScope scope = AnnouncementScope.LocalAndChildren;
	public string messageKey;
	public object optionalData;
	public bool verbose = false;


	// Update is called once per frame
	void Update () {
		if (messageKey != string.Empty)
		{
			if (trigger.IsTriggered(gameObject))
			{
				// A trigger that keeps returning true schedules one broadcast per frame.
				Invoke ("Broadcast", delay);
			}
		}
	}

	void Broadcast()
	{
		if (verbose)
			this.Log("broadcasts '" + messageKey + "' with scope " + scope);
		
		this.Announce (messageKey, scope, optionalData);
	}
}
