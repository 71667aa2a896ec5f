/*
 * Starts the attached AudioSource playing its clip from a random point within the clip.
 */
using UnityEngine;

public class LoopPosRandomizer : MonoBehaviour {

	void Awake () {
		var playable = GetComponent<AudioSource>();
		playable.time = Random.Range(0, playable.clip.length);
		playable.Play();
	}
	
}
