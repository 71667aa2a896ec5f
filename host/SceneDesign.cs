// The Design scene builder(s).
using UnityEngine;

public static partial class Scenes {
	static void DesignScene() {
	}
}
