/*
 * Dims the attached Light linearly from its starting intensity to zero over lifetime seconds,
 * destroying the GameObject once the lifetime has passed.
 */
using UnityEngine;

public class FadeLight : MonoBehaviour {
	float startTime;
	float startIntensity;
	public float lifetime = 0.5f;
	public bool removeWhenDone;
	
	// Use this for initialization
	void Start ()
	{
		startTime = Time.time;
		var light = gameObject.GetComponent<Light>();
		startIntensity = light.intensity;
	}
	
	// Update is called once per frame
	void Update () {
		var elapsed = Time.time - startTime;
		var ratio = (elapsed / lifetime);
		var light = gameObject.GetComponent<Light>();
		// For example, with a lifetime of 0.5, the intensity is halved at 0.25 seconds.
		light.intensity = startIntensity * (1.0f - ratio);
		if (ratio > 1)	// past the lifetime; the intensity is kept at zero or above
		{
			Destroy(gameObject);
		}
	}
}
