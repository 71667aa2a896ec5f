// Stand-in for the Unity engine's animation (the engine is not available here): Animation and Animator record what is played and the parameters set; nothing moves.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }

	public sealed class AnimationClip : Object {
		[SerializeField] float seconds = 1f;

		public AnimationClip() { }
		// Settable here, as there are no curves to measure: 1 second unless set.
		public float length { get { return seconds; } set { seconds = value; } }
	}

	[Serializable]
	public sealed class AnimationState {
		public string name;
		public AnimationClip clip;
		public float speed = 1f;
		public float time;
		public bool enabled;
		public WrapMode wrapMode;

		public float length { get { return clip != null ? clip.length : 0f; } }
	}

	// Legacy animation: a state per clip it holds (none for any other name); playing a state stops
	// the others; queued states start when the others stop.
	public sealed class Animation : Behaviour {
		[SerializeField] List<AnimationState> states = new List<AnimationState>();
		[NonSerialized] List<AnimationState> queued = new List<AnimationState>();

		public AnimationState this[string name] {
			get {
				foreach (var s in states) if (s.name == name) return s;
				return null;
			}
		}

		public bool isPlaying { get { return states.Exists(s => s.enabled); } }

		public bool Play(string animation) {
			AnimationState target = this[animation];
			if (target == null) return false;
			foreach (var s in states) if (s != target) Stop(s);	// one layer: every other state stops
			if (!target.enabled) target.time = 0f;
			target.enabled = true;
			return true;
		}
		public void CrossFade(string animation, float fadeLength = 0.3f) { Play(animation); }
		public AnimationState CrossFadeQueued(string animation, float fadeLength = 0.3f, QueueMode queue = QueueMode.CompleteOthers) {
			AnimationState target = this[animation];
			if (target == null) return null;
			if (queue == QueueMode.PlayNow || !isPlaying) Play(animation);
			else if (!queued.Contains(target)) queued.Add(target);
			return target;
		}

		public void Stop() {
			foreach (var s in states) Stop(s);
			StartQueued();
		}
		static void Stop(AnimationState s) { s.enabled = false; s.time = 0f; }
		void StartQueued() {
			if (queued.Count == 0) return;
			AnimationState next = queued[0];
			queued.RemoveAt(0);
			Play(next.name);
		}
	}

	// Parameters are kept by name so that the getters return what was set; Play and CrossFade
	// record the state asked for.
	public sealed class Animator : Behaviour {
		public float speed = 1f;
		[NonSerialized] Dictionary<string, object> parameters = new Dictionary<string, object>();
		[NonSerialized] internal string currentState = "";

		object Get(string name) { return parameters.TryGetValue(name, out object v) ? v : null; }

		public void SetTrigger(string name) { parameters[name] = true; }
		public void ResetTrigger(string name) { parameters[name] = false; }
		public void SetBool(string name, bool value) { parameters[name] = value; }
		public bool GetBool(string name) { return Get(name) is bool b && b; }
		public void SetFloat(string name, float value) { parameters[name] = value; }
		public float GetFloat(string name) { return Get(name) is float f ? f : 0f; }
		public void SetInteger(string name, int value) { parameters[name] = value; }
		public int GetInteger(string name) { return Get(name) is int i ? i : 0; }

		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { currentState = stateName; }
		public void CrossFade(string stateName, float transitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity) { currentState = stateName; }
	}
}
