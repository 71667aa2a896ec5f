/*
 * Runs the city's fires, as a component beside CityGlobals (the fire counterpart of CrimeManager).
 * StartFire sets a city part burning: the part gets a Burninator that scorches it over burnTime
 * seconds and, when announced, an event marker and a squawk. Each frame a fire with a fire call
 * beacon within answerDistance is put out, sooner the nearer the beacon; a fire still burning after
 * burnTime leaves its part nonfunctional, "Burned", with its burned look.
 */
using System.Collections.Generic;
using UnityEngine;

public class FireManager : MonoBehaviour
{
	class Fire {
		public CityPart part;
		public Vector2 mapPos;
		public EventPointer pointer;
		public Burninator burninator;
		public float startTime;
		// when the firefighters will have put it out; infinite until a beacon answers it
		public float putOutTime = float.PositiveInfinity;
	}

	// set by CityGlobals when it builds the city's geometry
	public DimensionMap dimensionMap;
	[Tooltip("Seconds a fire burns before its part is burned out")]
	public float burnTime = 60;
	[Tooltip("Map distance within which a fire call beacon answers a fire")]
	public float answerDistance = 100;

	CityGlobals cityGlobals;
	List<Fire> fires = new List<Fire>();

	void Awake() {
		cityGlobals = GetComponent<CityGlobals>();
	}

	/// <summary>
	/// Sets the part burning, unless it is already burning or burned out. With announce, the
	/// fire gets its event marker and a squawk.
	/// </summary>
	public void StartFire(CityPart part, bool announce) {
		if (part == null || (part.nonfunctional && part.whyNonfunctional == "Burned")) {
			return;
		}
		foreach (Fire f in fires) {
			if (f.part == part) {
				return;
			}
		}

		Fire fire = new Fire();
		fire.part = part;
		fire.mapPos = dimensionMap.MapPos(part.transform.position);
		fire.startTime = Time.time;
		fire.burninator = part.GetComponent<Burninator>();
		if (fire.burninator == null) {
			fire.burninator = part.gameObject.AddComponent<Burninator>();
		}
		fire.burninator.StartBurning(burnTime);
		if (announce) {
			fire.pointer = cityGlobals.AddEventMarker(CityGlobals.EmergencyType.Fire, fire.mapPos);
			SquawkerUI.Add(CommentGenerator.Pick(new List<Squawk>() {
				new Squawk("[Fire|FIRE]! [Somebody|Someone] call the [fire brigade|firefighters]!", Squawk.Icon.FaceTerrified),
				new Squawk("[Oh no|Help]! The [building|place] next door is on fire!", Squawk.Icon.FaceScared),
				new Squawk("I can see [smoke|flames] [from my window|down the street]!", Squawk.Icon.FaceWorried),
			}));
		}
		fires.Add(fire);
		Debug.Log("Fire starting in " + part.name + " at " + fire.mapPos);
	}

	void Update() {
		for (int i = fires.Count - 1; i >= 0; i--) {
			Fire fire = fires[i];
			// a bulldozed part takes its fire with it
			if (fire.part == null) {
				EndFire(i);
				continue;
			}
			if (float.IsPositiveInfinity(fire.putOutTime)) {
				float dist = NearestBeaconDistance(fire.mapPos);
				if (dist <= answerDistance) {
					// several seconds to put it out, more the farther the call
					fire.putOutTime = Time.time + Mathf.Lerp(0, 20, dist / answerDistance);
				}
			}
			if (Time.time >= fire.putOutTime) {
				fire.burninator.Extinguish();
				Debug.Log("Fire put out in " + fire.part.name);
				EndFire(i);
			}
			else if (Time.time - fire.startTime >= burnTime) {
				fire.part.MakeNonfunctional("Burned");
				fire.burninator.FullyBurnNow();
				Debug.Log("Fire burned out " + fire.part.name);
				EndFire(i);
			}
		}
	}

	// drops the fire and its marker
	void EndFire(int index) {
		Fire fire = fires[index];
		if (fire.pointer != null) {
			Destroy(fire.pointer.gameObject);
		}
		fires.RemoveAt(index);
	}

	// map distance to the nearest fire call beacon, infinite if there is none
	float NearestBeaconDistance(Vector2 mapPos) {
		float best = float.PositiveInfinity;
		foreach (CallBeacon beacon in CallBeacon.BeaconsOfType(CallBeacon.Type.Fire)) {
			float dist = dimensionMap.Distance(mapPos, dimensionMap.MapPos(beacon.transform.position));
			if (dist < best) {
				best = dist;
			}
		}
		return best;
	}
}
