/*
 * On the "Prefabs/Destructor" object that CityPartBuilding.AnimatedDestroy places at a bulldozed
 * building (and parents the building under). Over demolishTime seconds the building is taken down
 * to the ground, by flattening it along its own up axis; then the building and the destructor are
 * destroyed.
 */
using UnityEngine;

public class Demolition : MonoBehaviour
{
	// set by CityPartBuilding.AnimatedDestroy
	public Transform building;
	[Tooltip("Seconds to take the building down")]
	public float demolishTime = 2;

	float startTime;
	Vector3 startScale;

	void Start() {
		startTime = Time.time;
		if (building != null) {
			startScale = building.localScale;
		}
	}

	void Update() {
		float fraction = Mathf.Clamp01((Time.time - startTime) / demolishTime);
		if (building != null) {
			// a building stands on its pivot with local y up, so shrinking y lowers its top to the ground
			building.localScale = new Vector3(startScale.x, startScale.y * Mathf.Max(1 - fraction, 0.01f), startScale.z);
		}
		if (fraction >= 1) {
			if (building != null) {
				Destroy(building.gameObject);
			}
			Destroy(gameObject);
		}
	}
}
