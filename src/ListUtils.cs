using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using UnityEngine;

public static class ListUtils {
	public static void Shuffle<T>(this IList<T> list) {
		int n = list.Count;
		while (n > 1) {
			n--;
			
			int k = Random.Range(0, n + 1);
			T value = list[k];
			list[k] = list[n];
			list[n] = value;
		}
    }

	public static T RandomElement<T>(this List<T> list) {
		return list[Random.Range(0, list.Count)];
	}

	public static T RandomElement<T>(this ReadOnlyCollection<T> list) {
		return list[Random.Range(0, list.Count)];
	}

	/// <summary>
	/// Removes and returns the last element. Use for stack.
	public static T Pop<T>(this List<T> list) {
		int index = list.Count - 1;
		T result = list[index];
		list.RemoveAt(index);

		return result;
	}

	/// <summary>
	/// Takes a list of floating point weights and returns the index of one
	/// of those weights. The larger a weight is, the more likely it will be chosen.
	/// This lets you do a weighted random choice, e.g. to pick a random train type
	/// with the chance of each type differing.
	/// If the weights total 0, then a random index is chosen from all of them equally.
	public static int WeightedRandomIndex(List<float> weights) {
		return WeightedRandomIndex(weights, weights.Sum());
	}

	/// <summary>
	/// Overload that saves adding up all the weights if you already know their sum.
	public static int WeightedRandomIndex(List<float> weights, float total) {
		if (total <= 0) {
			return UnityEngine.Random.Range(0, weights.Count);
		}
		
		float random = UnityEngine.Random.Range(0, total);
		for (int index = 0; index < weights.Count; index++) {
			if (random < weights[index]) {
				return index;
			}
			
			random -= weights[index];
		}
			
		// this will only happen when the random number is randomly equal to the total, which is very unlikely but can happen, since Random.Range is inclusive
		return weights.Count - 1;
	}
}
