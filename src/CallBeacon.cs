/*
 * Keeps a static registry of enabled beacons for each call type. Once a beacon's duration has
 * passed, it asks the parent CityGlobals to remove it.
 */
using System.Collections.Generic;
using UnityEngine;

public class CallBeacon : MonoBehaviour
{
	public enum Type { Fire, Police, Engineers }
	public Type type;
	public float duration = 30;
	[HideInInspector]
	public float timePlaced;
	static Dictionary<Type, List<CallBeacon>> beaconsOfType;

	public static int qtyFireCalls { get { return QtyBeaconsOfType(Type.Fire); } }
	public static int qtyPoliceCalls { get { return QtyBeaconsOfType(Type.Police); } }
	public static int qtyEngineerCalls { get { return QtyBeaconsOfType(Type.Engineers); } }

	protected void OnEnable() {
		beaconsOfType[type].Add(this);
	}

	protected void OnDisable() {
		beaconsOfType[type].Remove(this);
	}

	/// <summary>
	/// Every Type gets a list up front, so the dictionary lookups never miss a key.
	/// </summary>
	static CallBeacon() {
		Dictionary<Type, List<CallBeacon>> b = new Dictionary<Type, List<CallBeacon>>();
		b.Add(Type.Fire, new List<CallBeacon>());
		b.Add(Type.Police, new List<CallBeacon>());
		b.Add(Type.Engineers, new List<CallBeacon>());
		beaconsOfType = b;
	}

	void Start() {
		timePlaced = Time.time;
	}

	/// <summary>
	/// Without a parent CityGlobals, the beacon stays and this check repeats every frame.
	/// </summary>
	void Update() {
		if (Time.time - timePlaced > duration) {
			CityGlobals cg = GetComponentInParent<CityGlobals>();
			if (cg != null) cg.RemoveCallBeacon(this);
		}
	}

	/// <summary>
	/// Returns the live list, which changes as beacons are enabled or disabled.
	/// </summary>
	public static List<CallBeacon> BeaconsOfType(Type type) {
		return beaconsOfType[type];
	}

	public static int QtyBeaconsOfType(Type type) {
		return beaconsOfType[type].Count;
	}

}
