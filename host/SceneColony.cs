// The Orbit, Manage scene builder(s).
using UnityEngine;

public static partial class Scenes {
	static void OrbitScene() {
	}

	static void ManageScene() {
	}
}
