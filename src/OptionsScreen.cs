/*
 * The player's options, kept in PlayerPrefs: music and sound effect volumes from 0 to 1.
 * LoadAndApplyPrefs reads them at startup.
 */
using UnityEngine;

public static class OptionsScreen {
	static float musicVolume = 1f;
	static float soundFXVolume = 1f;

	public static void LoadAndApplyPrefs() {
		musicVolume = Mathf.Clamp01(PlayerPrefs.GetFloat("musicVolume", 1f));
		soundFXVolume = Mathf.Clamp01(PlayerPrefs.GetFloat("soundFXVolume", 1f));
	}

	public static float MusicVolume() {
		return musicVolume;
	}

	public static float SoundFXVolume() {
		return soundFXVolume;
	}
}
