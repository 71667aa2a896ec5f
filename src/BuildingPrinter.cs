/*
 * On the "Prefabs/BuildingPrinter" object that CityPartBuilding.StartConstruction places at a new
 * building. Go(seconds) raises the building's model from the ground over that time, by growing it
 * along its own up axis from nothing to its full height, then calls onBuildComplete with the
 * printer.
 */
using System;
using UnityEngine;

public class BuildingPrinter : MonoBehaviour
{
	// the building's model, set by CityPartBuilding.StartConstruction
	public Transform building;
	public Action<BuildingPrinter> onBuildComplete;

	float startTime;
	float duration;
	Vector3 fullScale;
	bool printing;

	public void Go(float seconds) {
		duration = Mathf.Max(seconds, 0.01f);
		startTime = Time.time;
		fullScale = building.localScale;
		printing = true;
		SetHeight(0);
	}

	void Update() {
		if (!printing) {
			return;
		}
		if (building == null) {
			printing = false;
			return;
		}
		float fraction = Mathf.Clamp01((Time.time - startTime) / duration);
		SetHeight(fraction);
		if (fraction >= 1) {
			printing = false;
			if (onBuildComplete != null) {
				onBuildComplete(this);
			}
		}
	}

	// a building stands on its pivot with local y up, so scaling y sets how far it has risen
	void SetHeight(float fraction) {
		building.localScale = new Vector3(fullScale.x, fullScale.y * Mathf.Max(fraction, 0.01f), fullScale.z);
	}
}
