/*
 * Polls an ActionTrigger every frame and, the first time it fires, schedules the GameObject to be
 * deactivated delay seconds later.
 */
using UnityEngine;

public class DisableOnTrigger : MonoBehaviour {

	public float delay;

	public ActionTrigger trigger = new ActionTrigger(ActionTriggerType.None);

	// Use this for initialization
	void Start () {
		if (trigger == null)
			Debug.LogError("Trigger not set on "+gameObject.name);
	
	}

	// Update is called once per frame
	void Update () {
		if (trigger!=null)
			if (trigger.IsTriggered(gameObject))
			{
				Invoke ("Disable", delay);
				// Clearing the trigger stops the polling, so Disable is scheduled only once.
				trigger = null;
			}
	}

	public void Disable()
	{
		gameObject.SetActive(false);
	}
}
