// Prefabs the colony scenes load.
using UnityEngine;

public static partial class Prefabs {
	static void RegisterColony() {
		// The passenger ship that docks at the colony (Colony.ScheduleShipAnimation)
		Model("Prefabs/HFPassengerShip", PrimitiveType.Capsule, new Vector3(10, 30, 10));
	}
}
