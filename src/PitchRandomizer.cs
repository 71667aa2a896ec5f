/*
 * Sets the attached AudioSource's pitch once, at random between minPitch and maxPitch.
 */
using UnityEngine;

public class PitchRandomizer : MonoBehaviour {

	public float minPitch = 0.9f;
	public float maxPitch = 1.1f;

	void Awake () {
		var playable = GetComponent<AudioSource>();
		playable.pitch = Random.Range(minPitch, maxPitch);
	}

}
