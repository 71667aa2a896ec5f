/*
 * Tracks which objects are enabled, grouped by a string key shared through a static dictionary.
 * OnEnable adds the object under its key and OnDisable removes it, dropping the key once its list
 * is empty; ObjectsForKey lets other code read the current list.
 */
using System.Collections.Generic;
using UnityEngine;

/// Keeps a list, per key, of the objects that are currently enabled
public class ActiveObjectList : MonoBehaviour {
	[Tooltip("List key — if empty, uses the object name (minus \" (Clone)\")")]
	public string key;

	static Dictionary<string, List<GameObject>> keyToList = new Dictionary<string, List<GameObject>>();

	protected void Awake() {
		// A blank key falls back to the object's name, so clones of one prefab share a list.
		if (string.IsNullOrEmpty(key)) {
			key = gameObject.name;
			if (key.EndsWith("(Clone)")) {
				key = StringUtils.Left(key, key.Length - 7);
			}
			key = key.Trim();
		}
	}

	protected void OnEnable() {
		List<GameObject> list = null;
		if (!keyToList.TryGetValue(key, out list)) {
			list = new List<GameObject>();
			keyToList[key] = list;
		}
		list.Add(gameObject);
		Debug.Log(key + " objects: " + list.Count);
	}

	protected void OnDisable() {
		List<GameObject> list = null;
		if (keyToList.TryGetValue(key, out list)) {
			list.Remove(gameObject);
			// Removing empty lists means an unused key reads as absent in ObjectsForKey.
			if (list.Count == 0) {
				keyToList.Remove(key);
			}
			Debug.Log(key + " objects: " + list.Count);
		}
	}

	/// <summary>
	/// The returned list is the live shared one, so it changes as objects enable and disable; with
	/// false for an unknown key it returns null.
	/// </summary>
	public static List<GameObject> ObjectsForKey(string key, bool returnEmptyListIfNone = true) {
		List<GameObject> list = null;
		// Dictionary lookups throw on a null key, so null is looked up as the empty string.
		if (key == null) {
			key = string.Empty;
		}
		if (!keyToList.TryGetValue(key, out list) && returnEmptyListIfNone) {
			list = new List<GameObject>();
		}
		return list;
	}
}
