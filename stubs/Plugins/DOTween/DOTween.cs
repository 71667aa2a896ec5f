// Stand-in for DOTween (not available here): tweens and sequences that move, rotate and scale transforms over the frame loop's time.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening {
	// The tween manager: every live top-level tween advances by Time.deltaTime after Update.
	public static class DOTween {
		static readonly List<Tween> live = new List<Tween>();
		static bool hooked;

		public static Sequence Sequence() {
			var s = new Sequence();
			Add(s);
			return s;
		}

		internal static void Add(Tween t) {
			if (!hooked) {
				hooked = true;
				Engine.afterUpdate += Update;
			}
			live.Add(t);
		}
		internal static void Remove(Tween t) { live.Remove(t); }

		static void Update() {
			foreach (var t in live.ToArray()) {
				if (!t.active) { live.Remove(t); continue; }
				t.Advance(Time.deltaTime);
				if (!t.active) live.Remove(t);
			}
		}
	}

	// A tween: plays over its duration, then calls OnComplete. A killed tween does nothing more.
	public abstract class Tween {
		internal float duration, elapsed;
		internal bool active = true, relative, autoKill = true, started;
		internal Action onComplete;

		// Moves the tween on by dt; at the end calls OnComplete and stops.
		internal void Advance(float dt) {
			if (!active) return;
			elapsed = Math.Min(elapsed + dt, duration);
			// Float sums of deltaTime may fall just short of the end.
			if (duration - elapsed < 1e-4f) elapsed = duration;
			if (!GoTo(elapsed)) { active = false; return; }
			if (elapsed >= duration) {
				active = false;
				onComplete?.Invoke();
			}
		}

		// Applies the state at time t (0..duration); false when a target is gone, which kills it.
		internal abstract bool GoTo(float t);
	}

	// One value tween on a transform.
	public class Tweener : Tween {
		readonly Transform target;
		readonly Func<Transform, object> getStart;
		readonly Action<Transform, object, float> apply;
		object start;

		internal Tweener(Transform target, float duration, Func<Transform, object> getStart, Action<Transform, object, float> apply) {
			this.target = target;
			this.duration = Math.Max(0f, duration);
			this.getStart = getStart;
			this.apply = apply;
		}

		internal override bool GoTo(float t) {
			if (target == null) return false;
			// The start value is taken when the tween first plays, as DOTween does.
			if (!started) {
				started = true;
				start = getStart(target);
			}
			float f = duration <= 0f ? 1f : Mathf.Clamp01(t / duration);
			apply(target, start, Ease(f));
			return true;
		}

		// DOTween's default ease, OutQuad.
		static float Ease(float f) { return f * (2f - f); }
	}

	// A timeline of tweens, intervals and callbacks.
	public class Sequence : Tween {
		class Item { public float at; public Tween tween; public Action callback; public bool done; }
		readonly List<Item> items = new List<Item>();

		internal Sequence() { }

		public Sequence Append(Tween t) { return Insert(duration, t); }
		public Sequence AppendInterval(float interval) {
			duration += Math.Max(0f, interval);
			return this;
		}
		public Sequence AppendCallback(TweenCallback callback) {
			Add(new Item { at = duration, callback = () => callback() });
			return this;
		}
		public Sequence Insert(float atPosition, Tween t) {
			if (t == null) return this;
			// A nested tween is played by the sequence only.
			DOTween.Remove(t);
			t.active = true;
			Add(new Item { at = atPosition, tween = t });
			duration = Math.Max(duration, atPosition + t.duration);
			return this;
		}

		// Keeps the items in time order, later additions after earlier ones at the same time.
		void Add(Item item) {
			int i = items.FindIndex(x => x.at > item.at);
			items.Insert(i < 0 ? items.Count : i, item);
		}

		internal override bool GoTo(float t) {
			// Items play in time order; each tween is driven until its end is reached.
			foreach (var item in items.ToArray()) {
				if (item.done || t < item.at) continue;
				if (item.callback != null) {
					item.done = true;
					item.callback();
					if (!active) return true;
					continue;
				}
				float local = Math.Min(t - item.at, item.tween.duration);
				if (!item.tween.GoTo(local)) return false;
				if (local >= item.tween.duration) {
					item.done = true;
					item.tween.active = false;
					item.tween.onComplete?.Invoke();
				}
			}
			return true;
		}
	}

	public delegate void TweenCallback();

	// Settings chained onto a tween.
	public static class TweenSettingsExtensions {
		// The end value is added to the start value instead of replacing it.
		public static T SetRelative<T>(this T t) where T : Tween {
			t.relative = true;
			return t;
		}
		// A finished tween is always dropped here; the setting is only recorded.
		public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween {
			t.autoKill = autoKillOnCompletion;
			return t;
		}
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween {
			t.onComplete = action == null ? null : new Action(() => action());
			return t;
		}
	}

	// The transform shortcuts: each creates a playing tween.
	public static class ShortcutExtensions {
		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration) {
			return VectorTween(target, endValue, duration, tr => tr.localPosition, (tr, v) => tr.localPosition = v);
		}

		// Rotates through Euler angles: relative adds endValue to the start angles, otherwise each
		// angle takes the shorter way round to endValue.
		public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration) {
			Tweener tw = null;
			tw = new Tweener(target, duration, tr => tr.localEulerAngles, (tr, s, f) => {
				Vector3 from = (Vector3)s;
				Vector3 change = tw.relative ? endValue : new Vector3(Shortest(from.x, endValue.x), Shortest(from.y, endValue.y), Shortest(from.z, endValue.z));
				tr.localRotation = Quaternion.Euler(from + change * f);
			});
			DOTween.Add(tw);
			return tw;
		}

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) {
			return VectorTween(target, endValue, duration, tr => tr.localScale, (tr, v) => tr.localScale = v);
		}

		// A straight-line tween of one vector property of the transform to endValue (or by it, when relative).
		static Tweener VectorTween(Transform target, Vector3 endValue, float duration, Func<Transform, Vector3> get, Action<Transform, Vector3> set) {
			Tweener tw = null;
			tw = new Tweener(target, duration, tr => get(tr), (tr, s, f) => {
				Vector3 from = (Vector3)s;
				Vector3 to = tw.relative ? from + endValue : endValue;
				set(tr, Vector3.Lerp(from, to, f));
			});
			DOTween.Add(tw);
			return tw;
		}

		// The change from angle a to angle b the shorter way round, in -180..180.
		static float Shortest(float a, float b) {
			float d = (b - a) % 360f;
			if (d > 180f) d -= 360f;
			if (d < -180f) d += 360f;
			return d;
		}
	}
}
