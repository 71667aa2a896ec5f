// Prefabs the city scene loads.
using UnityEngine;

public static partial class Prefabs {
	static void RegisterCity() {
	}
}
