/*
 * Plays a clip on every frame in which the trigger reports true for this object.
 */
using UnityEngine;

public class PlaySound : MonoBehaviour {
	public AudioClip sound;
	public ActionTrigger trigger;
	
	void Update () {
		if (trigger.IsTriggered(gameObject)) {
			Play();
		}
	}
	
	/// <summary>
	/// With no clip passed, sound is used; with neither set, nothing plays.
	/// </summary>
	public void Play(AudioClip soundClip = null) {
		if (soundClip == null) {
			soundClip = sound;
		}
		
		if (soundClip == null) {
			return;
		}
		
		if (GetComponent<AudioSource>() == null) {
			AudioSource.PlayClipAtPoint(soundClip, this.transform.position);
		} else {
			GetComponent<AudioSource>().PlayOneShot(soundClip);
		}
	}
}
