/*
 * Plays a random clip from sounds at randomized intervals, and by chance skips a play when the
 * colony's air is poor.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class AmbientNoise: MonoBehaviour {
	public float playPeriod = 10f;
	[Tooltip("Sensitivity to air conditions: 0.5=human, 1=canary")]
	[Range(0f, 1f)]
	public float airSensitivity = 0.5f;
	public AudioClip[] sounds;
	float nextPlayTime;
	AudioSource audioSource;
	ManageSceneGlobals manageSceneGlobals;
	CityGlobals cg;

	void Start() {
		audioSource = GetComponent<AudioSource>();
		if (audioSource == null) {
			Debug.LogError("AudioSource required but not found");
		}
		// The first play comes 1 to 3 periods in. Later ones come every 0.7 to 1.3 periods,
		// whether or not a clip played.
		nextPlayTime = Time.time + Random.Range(1, playPeriod*3);
	}

	void Update() {
		if (Time.time > nextPlayTime) PlayNow();
	}

	protected virtual bool AllowPlay() {
		if (airSensitivity <= 0) return true;
		if (manageSceneGlobals == null) {
			var go = GameObject.Find("ManageSceneGlobals");
			// Without scene globals the sound always plays, and the lookup is retried on the next
			// call.
			if (go == null) return true;
			manageSceneGlobals = go.GetComponent<ManageSceneGlobals>();
			cg = go.GetComponent<CityGlobals>();
			if (manageSceneGlobals == null) return true;
		}
		var colony = manageSceneGlobals.colony;
		var pco2 = colony.percentCO2;
		var hp = cg ? cg.GetHabPart() : null;
		var pressure = hp ? hp.atmospheres : 1;
		// The chance falls with low pressure and with CO2 above 1. For example, pressure 1 and CO2
		// 3 give 0.5, raised to 1.5 at human sensitivity for about 0.35; CO2 of 5 or more gives 0.
		var chanceOfEeeek = Mathf.Clamp01(pressure) * Mathf.Clamp01(1.25f-(pco2*0.25f));
		chanceOfEeeek = Mathf.Pow(chanceOfEeeek, 1+airSensitivity);
		return (Random.Range(0, 1f) < chanceOfEeeek);
	}

	void PlayNow() {
		if (sounds.Length > 0 && AllowPlay()) {
			var clip = sounds[Random.Range(0, sounds.Length)];
			audioSource.clip = clip;
			audioSource.volume = OptionsScreen.MusicVolume();
			audioSource.Play();
		}
		nextPlayTime = Time.time + playPeriod * Random.Range(0.7f, 1.3f);
	}

}
