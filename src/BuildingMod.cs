/*
 * One building read from a building mod file: its title (the key each city building saves as
 * modName), its kind (municipal, manual, or the zone it grows in) and palette subtype, the zone
 * density it grows at, its price and size, the services it gives and how it changes the city
 * overlays. A mod is shared by every building made from it, so it keeps no per-building state.
 * Building models are art, so LoadModelInto puts a plain box of the building's size in their place.
 */
using System;
using System.Collections.Generic;
using GRFON;
using UnityEngine;

public class BuildingMod : Mod {

	public string title;					// unique key, saved with each building as modName
	public string buildingType;				// "municipal", "manual", or a zoned kind such as "residential"
	public string buildingSubtype;			// build palette group: police, fire, school, utility, ...
	public CityGlobals.ZoneType zone;		// zone a zoned building grows in; Default (any) for the rest
	public int density;						// zone density it grows at, 1 to 3; 0 means any
	public Texture buttonIcon;

	private string displayName;
	private string description;
	private float cost;
	private float width, depth, height;		// footprint and height in metres
	private int variants;					// how many model variants there are to pick from
	private Services services;
	private Dictionary<CityGlobals.OverlayType, float> overlayRadius = new Dictionary<CityGlobals.OverlayType, float>();
	private Dictionary<CityGlobals.OverlayType, float> overlayValue = new Dictionary<CityGlobals.OverlayType, float>();

	public BuildingMod(GrfonCollection data, string source) : base(source) {
		title = data.GetString("title", string.Empty);
		displayName = data.GetString("name", title);
		description = data.GetString("description", null);
		buildingType = data.GetString("type", "municipal").ToLowerInvariant();
		buildingSubtype = data.GetString("subtype", string.Empty);
		density = data.GetInt("density", 0);

		// a zoned kind names its zone; anything else can go on any land
		CityGlobals.ZoneType z;
		if (IsZoneName(buildingType, out z)) {
			zone = z;
		}
		else {
			zone = CityGlobals.ZoneType.Default;
		}

		cost = data.GetFloat("cost", 0);
		width = data.GetFloat("width", 10);
		depth = data.GetFloat("depth", width);
		height = data.GetFloat("height", 10);
		variants = Mathf.Max(1, data.GetInt("variants", 1));
		services = Services.FromGrfon(data["services"]);

		// overlays: { CrimeRate: { radius: 60; value: -0.5 } ... }
		GrfonCollection overlays = data.GetCollection("overlays");
		if (overlays != null) {
			foreach (string key in overlays.Keys) {
				CityGlobals.OverlayType type;
				GrfonCollection entry = overlays.GetCollection(key);
				if (!Enum.TryParse(key, true, out type) || entry == null) {
					Debug.LogWarning(source + ": building " + title + " has unknown overlay " + key);
					continue;
				}
				overlayRadius[type] = entry.GetFloat("radius", 0);
				overlayValue[type] = entry.GetFloat("value", 0);
			}
		}

		// icons are art; without one the button gets a blank texture named after the building
		string iconPath = data.GetString("icon", null);
		if (!string.IsNullOrEmpty(iconPath)) {
			buttonIcon = Resources.Load<Texture>(iconPath);
		}
		if (buttonIcon == null) {
			buttonIcon = new Texture2D(64, 64);
			buttonIcon.name = title;
		}
	}

	// true for the names of the zones buildings grow in (Residential, Commercial, Agricultural)
	private static bool IsZoneName(string name, out CityGlobals.ZoneType zone) {
		if (!Enum.TryParse(name, true, out zone) || !Enum.IsDefined(typeof(CityGlobals.ZoneType), zone)) {
			return false;
		}
		return zone != CityGlobals.ZoneType.None && zone != CityGlobals.ZoneType.Default;
	}

	// ------------------------------------------------------------------------

	public string InfoTitle() {
		return displayName;
	}

	// title with the price, for the palette button and the placement caption
	public string InfoMouseover() {
		return displayName + " (" + TextUtils.Dollars(cost) + ")";
	}

	// may hold several lines, split on '\n'; null when the mod gives none
	public string Description() {
		return description;
	}

	public float BuildCost() {
		return cost;
	}

	public float Height() {
		return height;
	}

	// radius of a circle with the footprint's area plus extraArea square metres
	public float CollisionRadius(float extraArea) {
		return Mathf.Sqrt((width * depth + extraArea) / Mathf.PI);
	}

	public float OverlayRadius(CityGlobals.OverlayType type) {
		float radius;
		return overlayRadius.TryGetValue(type, out radius) ? radius : 0;
	}

	public float OverlayValue(CityGlobals.OverlayType type) {
		float val;
		return overlayValue.TryGetValue(type, out val) ? val : 0;
	}

	// Services of one building. colony may be null; the stock numbers don't depend on it. Without
	// water, a building that needs some runs at half its housing, jobs and output, but still
	// asks for its water so the city keeps looking for a supply. Water sources (negative use)
	// are unaffected.
	public Services GetServices(Colony colony, bool hasWater) {
		Services s = services;
		if (!hasWater && s.waterUsePerDay > 0) {
			s.housing /= 2;
			s.jobs /= 2;
			s.municipalJobs /= 2;
			s.lodging /= 2;
			s.entertainment /= 2;
			s.culture /= 2;
			s.taxBasis /= 2;
			s.food /= 2;
		}
		return s;
	}

	// ------------------------------------------------------------------------

	// Makes a new building of this kind, the same way a saved one is loaded.
	public CityPartBuilding CreateCityPart() {
		GrfonCollection data = new GrfonCollection();
		data["class"] = "CityPartBuilding";
		data["prefab"] = "<empty>";
		data["modName"] = title;

		CityPart newPart = CityPart.CreateFromSaveData(data);
		return newPart as CityPartBuilding;
	}

	// Adds the building's model to parent, which must have no children yet, so the model becomes
	// child 0. A variant outside the mod's range (-1 for a new building) is picked at random and
	// handed back. Models are art, so this is a plain box of the building's size, standing on the
	// parent's origin with local y up, unless there is a model prefab "Prefabs/Buildings/<title>"
	// (the police station's carries its patrol car).
	public void LoadModelInto(Transform parent, ref int variant) {
		if (variant < 0 || variant >= variants) {
			variant = UnityEngine.Random.Range(0, variants);
		}
		GameObject prefab = Resources.Load<GameObject>("Prefabs/Buildings/" + title);
		GameObject model = prefab != null ? UnityEngine.Object.Instantiate(prefab) : GameObject.CreatePrimitive(PrimitiveType.Cube);
		model.name = title + " " + variant;
		model.transform.SetParent(parent, false);
		if (prefab != null) {
			return;
		}
		model.transform.localPosition = new Vector3(0, height / 2, 0);
		model.transform.localRotation = Quaternion.identity;
		model.transform.localScale = new Vector3(width, height, depth);
	}

	// Called on the shared mod for every building, so there is no per-building state to save.
	public void AddSaveData(GrfonCollection data) {
	}

	public void LoadSaveData(GrfonCollection data) {
	}
}
