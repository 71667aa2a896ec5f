// The scene builders: each creates the objects a scene of the game holds, as the Unity editor's
// scene files would, and wires its uGUI controls.
using UnityEngine;

public static class Scenes {
	public static void Register() {
		Engine.RegisterScene("TitleScene", () => { });
	}
}
