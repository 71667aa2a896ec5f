// Stand-in for the Unity engine's Random (the engine is not available here): the members the game calls.
using System;

namespace UnityEngine {
	// Xorshift128 generator seeded like Unity's; shared by the whole game.
	public static class Random {
		static readonly object sync = new object();
		static uint s0, s1, s2, s3;

		static Random() { InitState(Environment.TickCount ^ Guid.NewGuid().GetHashCode()); }

		public static void InitState(int seed) {
			lock (sync) {
				s0 = (uint)seed;
				s1 = s0 * 1812433253u + 1u;
				s2 = s1 * 1812433253u + 1u;
				s3 = s2 * 1812433253u + 1u;
			}
		}

		static uint NextUInt() {
			lock (sync) {
				uint t = s0 ^ (s0 << 11);
				s0 = s1; s1 = s2; s2 = s3;
				s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
				return s3;
			}
		}

		// Uniform in [0, 1], both ends inclusive.
		public static float value => (NextUInt() & 0x007FFFFFu) * (1f / 8388607f);

		// Inclusive of both ends.
		public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

		// max is exclusive; if max < min the result lies in (max, min]; min if they are equal.
		public static int Range(int minInclusive, int maxExclusive) {
			if (minInclusive < maxExclusive) return (int)(minInclusive + (long)(NextUInt() % (uint)((long)maxExclusive - minInclusive)));
			if (minInclusive > maxExclusive) return (int)(minInclusive - (long)(NextUInt() % (uint)((long)minInclusive - maxExclusive)));
			return minInclusive;
		}

		public static Vector3 onUnitSphere {
			get {
				float z = Range(-1f, 1f);
				float angle = Range(0f, 2f * Mathf.PI);
				float r = (float)Math.Sqrt(Math.Max(0f, 1f - z * z));
				return new Vector3(r * (float)Math.Cos(angle), r * (float)Math.Sin(angle), z);
			}
		}


		public static Vector2 insideUnitCircle {
			get {
				float angle = Range(0f, 2f * Mathf.PI);
				float r = (float)Math.Sqrt(value);
				return new Vector2(r * (float)Math.Cos(angle), r * (float)Math.Sin(angle));
			}
		}
	}
}
