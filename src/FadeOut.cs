/*
 * Fades the AudioSource linearly from its volume at Awake down to zero over fadeTime seconds, then
 * optionally destroys the object.
 */
using UnityEngine;

public class FadeOut : MonoBehaviour {
	public float fadeTime = 3;
	public bool destroyWhenDone = true;
	private float startTime;
	private float startVolume;
	
	void Awake() {
		startTime = Time.time;
		startVolume = GetComponent<AudioSource>().volume;
	}
	
	void Update() {
		// Example: with fadeTime 3, after 1.5 s this is 0.5 and the volume is half.
		float fade = (Time.time - startTime) / fadeTime;
		if (fade >= 1.0f) {
			GetComponent<AudioSource>().volume = 0;
			if (destroyWhenDone) {
				Destroy(gameObject);
			}
		} else {
			GetComponent<AudioSource>().volume = Mathf.Lerp(startVolume, 0, fade);
		}
	}
}
