/*
 * Decides on each poll whether an action should fire, by type: always, once, on a key or button
 * press, when an axis value is inside a range, on a random timer, or on a recent message. Callers
 * poll IsTriggered or IsHeld every frame. The Once and Time types keep state between polls, and
 * Reset clears it.
 */
using System;
using UnityEngine;

[Serializable]
public class ActionTrigger {
	public ActionTriggerType type;
	public string inputOrMessageName;
	public KeyCode keyCode;
	public float minVal, maxVal;
	/// <summary>
	/// Zero means the timer has not been armed yet.
	/// </summary>
	float nextTriggerTime;
	bool wasTriggered = false;

	public ActionTrigger (ActionTriggerType type = ActionTriggerType.None)
	{
		this.type = type;
	}

	public bool IsTriggered (GameObject receiver = null)
	{
		switch (type) {
			case ActionTriggerType.Always:
				return true;
			case ActionTriggerType.Once:
				if (!wasTriggered) {
					wasTriggered = true;
					return true;
				} else {
					return false;
				}
			case ActionTriggerType.InputKey:
				return (Input.GetKeyDown (keyCode));
			case ActionTriggerType.InputButton:
				return (Input.GetButtonDown (inputOrMessageName));
			case ActionTriggerType.InputAxis:
				float v = Input.GetAxis (inputOrMessageName);
				return (v >= minVal && v <= maxVal);
			case ActionTriggerType.Time:
				// The first poll only arms the timer with a random delay between minVal and
				// maxVal, for example 2 to 4 seconds, and returns false.
				if (nextTriggerTime == 0) {
					nextTriggerTime = Time.time + UnityEngine.Random.Range (minVal, maxVal);
					return false;
				} else {
					if (nextTriggerTime < Time.time) {
						nextTriggerTime = Time.time + UnityEngine.Random.Range (minVal, maxVal);
						return true;
					} else
						return false;
				}
			case ActionTriggerType.Message:
				// With no receiver the trigger itself is used, which is neither a GameObject nor a
				// Component, so only the global queue is searched.
				object r = receiver ?? (object)this;
				var anns = r.RecentAnnouncements (inputOrMessageName);
				// With the default age of one frame, a message counts if it was announced this
				// frame or the previous one.
				return anns.Count > 0;
				
			default:
				return false;
		}
	}

	/// <summary>
	/// Like IsTriggered except this version will keep returning true when held down. Only important for
	/// certain types of trigger.
	/// </summary>
	/// <returns><c>true</c>, if held, <c>false</c> otherwise.</returns>
	public bool IsHeld(GameObject receiver = null)
	{
		switch (type)
		{
			case ActionTriggerType.InputKey:
				return Input.GetKey (keyCode);
			case ActionTriggerType.InputButton:
				return (Input.GetButton (inputOrMessageName));
			default:
				return IsTriggered (receiver);
		}
	}

	public void Reset()
	{
		wasTriggered = false;
		if (type == ActionTriggerType.Time) 
			nextTriggerTime = 0;
	}
}
