/*
 * Carries the choice of colony and view from one scene to the next. Find returns the single
 * instance, made on first use on an object kept across scene loads; Clear forgets the choice.
 */
using UnityEngine;

public class SceneChangeData : MonoBehaviour {
	public string colonyPath;
	public int partIndex = -1;		// -1 is the external view
	public int partSubpart;

	static SceneChangeData instance;

	public static SceneChangeData Find() {
		if (instance == null) {
			GameObject holder = new GameObject("SceneChangeData");
			DontDestroyOnLoad(holder);
			instance = holder.AddComponent<SceneChangeData>();
		}
		return instance;
	}

	public static void Clear() {
		SceneChangeData scd = Find();
		scd.colonyPath = null;
		scd.partIndex = -1;
		scd.partSubpart = 0;
	}
}
