/*
 * Shows or hides the object's Renderer and GUIElements when their triggers fire.
 */
using UnityEngine;

public class ShowHide : MonoBehaviour
{
	public ActionTrigger showTrigger;
	public ActionTrigger hideTrigger;


	void Update()
	{
		// Hide is checked first, so if both triggers fire in the same frame the object ends
		// hidden.
		if (this.hideTrigger.IsTriggered(this.gameObject))
			this.EnableDrawing(false);
		else if (this.showTrigger.IsTriggered(this.gameObject))
			this.EnableDrawing(true);
	}

	void EnableDrawing(bool enable)
	{
		if (this.GetComponent<Renderer>())
			this.GetComponent<Renderer>().enabled = enable;
		foreach (var comp in this.gameObject.GetComponents<GUIElement>())
			comp.enabled = enable;
	}

}
