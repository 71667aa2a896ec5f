// Stand-in for the Unity engine's LayerMask (the engine is not available here): the members the game calls.
namespace UnityEngine {
	// A bit mask of layers; the static methods map layer names to layer numbers 0..31.
	public struct LayerMask {
		int m_Mask;

		public static implicit operator int(LayerMask mask) => mask.m_Mask;
		public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }

		// Built-in layers; any other name gets a free layer (user layers first) on first request.
		static readonly object sync = new object();
		static readonly string[] table = BuildTable();

		static string[] BuildTable() {
			string[] t = new string[32];
			t[0] = "Default"; t[1] = "TransparentFX"; t[2] = "Ignore Raycast"; t[4] = "Water"; t[5] = "UI";
			return t;
		}

		public static int NameToLayer(string layerName) {
			if (string.IsNullOrEmpty(layerName)) return -1;
			lock (sync) {
				for (int i = 0; i < 32; i++) if (table[i] == layerName) return i;
				for (int i = 8; i < 32; i++) if (table[i] == null) { table[i] = layerName; return i; }
				for (int i = 3; i < 8; i++) if (table[i] == null) { table[i] = layerName; return i; }
				return -1;
			}
		}

		public static int GetMask(params string[] layerNames) {
			if (layerNames == null) return 0;
			int mask = 0;
			foreach (string name in layerNames) {
				int layer = NameToLayer(name);
				if (layer != -1) mask |= 1 << layer;
			}
			return mask;
		}
	}
}
