/*
 * Destroys its own GameObject delay seconds after its trigger first fires.
 */
using UnityEngine;

public class DestroyOnTrigger : MonoBehaviour
{
	public float delay;
	public ActionTrigger trigger = new ActionTrigger(ActionTriggerType.None);

	void Start()
	{
		if(trigger == null)
		{
			Debug.LogError("Trigger not set on "+gameObject.name);
		}
	}

	void Update()
	{
		if(trigger != null && trigger.IsTriggered(gameObject))
		{
			Invoke("Destroy", delay);
			// Clearing the trigger stops Update from scheduling the destroy again.
			trigger = null;
		}
	}

	public void Destroy()
	{
		Destroy(gameObject);
	}
}
