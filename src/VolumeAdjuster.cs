/*
 * Each frame, sets this object's AudioSource volume to the music or sound-effects level from
 * OptionsScreen, picked by soundType.
 */
using UnityEngine;

public class VolumeAdjuster : MonoBehaviour
{
    public enum SoundType { Music, SoundFX }

    public SoundType soundType;

    AudioSource audioSource;

    void Start() {
        audioSource = GetComponent<AudioSource>();
        if (audioSource == null) {
            Debug.LogError(gameObject.name+": no AudioSource found");
        }
    }

    /// <summary>
    /// Polling every frame means a changed option takes effect on the next frame.
    /// </summary>
    void Update() {
        if (soundType == SoundType.Music) {
            audioSource.volume = OptionsScreen.MusicVolume();
        } else {
            audioSource.volume = OptionsScreen.SoundFXVolume();
        }
    }
}
