using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Implements a simple sampled 1D look-up table. Gives linearly-interpolated values
/// between specified data points. Useful for very simple functions, such as would be described
/// by a simple ramp or translation curve given input and output values.
public class SimpleLUT {
	public List<KeyValuePair<float, float>> samples;

	public SimpleLUT() {
		samples = new List<KeyValuePair<float, float>>();
	}

	/// <summary>
	/// Add a new sample point.
	public void AddSample(float key, float value) {
		samples.Add(new KeyValuePair<float, float>(key, value));
		sort();	// GetValue needs the keys in ascending order

	}
	/// <summary>
	/// Using the current sample points, linearly interpolate to find the best value fitting to this
	/// input key. You should add all the sample points you need BEFORE using this function.
	public float GetValue(float key) {
		// Find the first segment within whose keys fit this value
		int right = 0;
		for (right = 1; right < samples.Count() - 1; right++) {
			if (samples[right].Key > key) {
				break;
			}
		}

		// Nearest right side is actually the left side of the containing segment, so go back one
		int left = right - 1;

		// Linearly interpolate within this segment
		return samples[left]. Value
				+ (samples[right].Value - samples[left].Value) * (key - samples[left]. Key)
				/ (samples[right].Key - samples[left]. Key);
	}

	void sort() {
		samples.Sort((p1, p2) => {
			return p1.Key.CompareTo(p2.Key);
		});
	}

	public static void RunUnitTests() {
		SimpleLUT lut = new SimpleLUT();
		lut.AddSample(-2, 0);
		lut.AddSample(0, 0);
		lut.AddSample(2, 2);
		lut.AddSample(4, 1);

		lut.sort();

		Check(lut, 1f, 1f);
		Check(lut, -1f, 0f);
		Check(lut, 3f, 1.5f);
		Check(lut, 6f, 0f);
		Check(lut, -2.5f, 0f);
		Check(lut, 1.5f, 1.5f);
	}

	static void Check(SimpleLUT lut, float key, float value) {
		float result = lut.GetValue(key);

		if (result != value) {
			Debug.LogError("SimpleLUT unit test failed: " + key + " mapped to " + result + " instead of " + value);
		}
	}
}
