// Stand-in for the Unity engine's audio (the engine is not available here): sources and clips keep their settings and play state; nothing is heard.
using System;

namespace UnityEngine {
	public sealed class AudioClip : Object {
		[SerializeField] float seconds;

		internal AudioClip() { }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) {
			return new AudioClip { name = name, seconds = frequency > 0 ? (float)lengthSamples / frequency : 0f };
		}

		// A placeholder clip has length 0 (unknown).
		public float length { get { return seconds; } }
	}

	// Playing is a state with a start time: a clip of known length ends after that length (scaled
	// by pitch) unless it loops; a clip of length 0 (unknown) plays until stopped.
	public sealed class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool playOnAwake = true;
		[NonSerialized] bool playing;
		[NonSerialized] float startTime, startOffset;
		[NonSerialized] internal AudioClip lastOneShot;
		[NonSerialized] internal int oneShotCount;

		float Elapsed() { return (Time.time - startTime) * Mathf.Abs(pitch); }
		bool Ended() {
			return playing && !loop && clip != null && clip.length > 0f && startOffset + Elapsed() >= clip.length;
		}

		public bool isPlaying {
			get {
				if (Ended()) { playing = false; startOffset = 0f; }
				return playing;
			}
		}
		public float time {
			get {
				if (!isPlaying) return startOffset;
				float t = startOffset + Elapsed();
				return clip != null && clip.length > 0f ? t % clip.length : t;
			}
			set {
				startOffset = Mathf.Max(0f, value);
				startTime = Time.time;
			}
		}

		// Starts from time as set while stopped; a playing source starts again from the beginning.
		public void Play() {
			if (isPlaying) startOffset = 0f;
			playing = clip != null;
			startTime = Time.time;
		}
		public void Stop() { playing = false; startOffset = 0f; }
		public void PlayOneShot(AudioClip clip, float volumeScale = 1f) {
			lastOneShot = clip;
			oneShotCount++;
		}

		// As Unity does: a temporary "One shot audio" object that is destroyed after the clip.
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f) {
			if (clip == null) return;
			var go = new GameObject("One shot audio");
			go.transform.position = position;
			var source = go.AddComponent<AudioSource>();
			source.clip = clip;
			source.volume = volume;
			source.Play();
			Object.Destroy(go, clip.length);
		}

		// Play On Awake: the source starts when it becomes active, and stops when it becomes inactive.
		internal override void OnObjectActivated() {
			if (playOnAwake && enabled && clip != null && !playing) Play();
		}
		internal override void OnObjectDeactivated() { Stop(); }
	}
}
