// The Project scene builder(s).
using UnityEngine;

public static partial class Scenes {
	static void ProjectScene() {
	}
}
