/*
 * Plays background music that depends on colony size. Whenever the attached AudioSource has
 * stopped, Update picks another song at random, and each hundred residents unlocks one more entry
 * of songs.
 */
using UnityEngine;

public class CityMusic : MonoBehaviour {

	public AudioClip[] songs;

	private AudioSource audio;

	private void Start () {
		audio = GetComponent<AudioSource> ();
		if (!audio) {
			Debug.LogError (name + ": no AudioSource found");
		}
	}

	private void Update () {
		if (audio.isPlaying)  {
			return;
		}
		PickSong ();
	}

	public void FadeOut () {
		// DontDestroyOnLoad keeps this object through a scene load, so the fade can keep running
		// after the scene changes.
		DontDestroyOnLoad (gameObject);
		gameObject.AddComponent<FadeOut> ().fadeTime = 5f;
	}

	private void PickSong () {
		// With no scene globals object or no colony, nothing is picked, and Update tries again on
		// the next frame.
		GameObject colObj = GameObject.Find ("ManageSceneGlobals");
		if (!colObj) {
			return;
		}
		Colony colony = colObj.GetComponent<ManageSceneGlobals> ().colony;
		if (colony == null) {
			return;
		}
		// Example: 250 residents gives index 2, so songs 0 to 2 can play; index is capped at the
		// last song.
		int index = Mathf.FloorToInt (colony.residents / 100);
		if (index > songs.Length - 1) {
			index = songs.Length - 1;
		}
		int songIndex = Random.Range (0, index + 1);
		audio.clip = songs [songIndex];
		audio.Play ();
	}
}
