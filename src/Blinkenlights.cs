/*
 * Switches all child lights on a repeating cycle, on for onTime and then off for offTime, shifted
 * by offset.
 */
using UnityEngine;

public class Blinkenlights : MonoBehaviour {
	public float offset;
	public float onTime = 0.3f;
	public float offTime = 0.7f;
	bool isOn = true;

	void Start () {
		isOn = ShouldBeOn();
		SetLights(isOn);
	}
	
	void Update () {
		bool on = ShouldBeOn();
		if (on == isOn) return;
		SetLights(on);
		isOn = on;
	}

	bool ShouldBeOn () {
		float full = onTime+offTime;
		// For example, with 0.3 on, 0.7 off, no offset and time 1.2, this gives 0.2, so the lights
		// are on.
		float fullPos = (Time.time + full - offset) % full;
		return fullPos < onTime;
	}

	void SetLights(bool on) {
		var lights = gameObject.GetComponentsInChildren<Light>();
		foreach (var light in lights) {
			light.enabled = on;
		}
	}

}
