// Prefabs the colony scenes load.
using UnityEngine;

public static partial class Prefabs {
	static void RegisterColony() {
	}
}
