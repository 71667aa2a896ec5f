/*
 * Fades the first child renderer's material color from the tint back to its starting color over
 * flashTime seconds. This happens whenever the trigger fires or StartFlash is called.
 */
using UnityEngine;

public class TintFlash : MonoBehaviour
{
	public ActionTrigger trigger;
	public Color tintColor = Color.red;
	public float flashTime = 0.35f;
	private bool flashing;
	private float flashStartTime = -1000.0f;
	private Renderer rend;
	private Color originalColor;


	void Start()
	{
		this.rend = GetComponentInChildren<Renderer>();
		if (this.rend == null)
			Debug.LogError(this.gameObject.name + ": could not find Renderer");
		else
			this.originalColor = this.rend.material.color;
	}

	void Update()
	{
		if (this.trigger.IsTriggered(this.gameObject))
			this.StartFlash();
		if (!this.flashing)
			return;
		// mix runs from 0 at the start to 1 after flashTime; with 0.35 seconds, at 0.175 seconds
		// it gives an even blend.
		float mix = (Time.time - this.flashStartTime) / this.flashTime;
		if (mix >= 1)
		{
			this.flashing = false;
			this.rend.material.color = this.originalColor;
		}
		else
			this.rend.material.color = Color.Lerp(this.tintColor, this.originalColor, mix);
	}

	public void StartFlash()
	{
		this.Log("StartFlash()");
		this.flashStartTime = Time.time;
		this.flashing = true;
	}

}
