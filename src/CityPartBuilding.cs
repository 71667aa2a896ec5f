/*
 * A CityPart whose model, title, description, services, overlay values and height come from a
 * BuildingMod looked up by name. Loading runs through InitFromSaveData into Initialize, which
 * loads the model, sets layers and adds a collision sphere. The mod name, the variant and the
 * mod's own keys are saved. StartConstruction animates building with a printer, and
 * AnimatedDestroy hands the object to a demolition prefab.
 */
using UnityEngine;
using System.Collections.Generic;
using GRFON;
using System;

// a building whose model and behaviour come from a building mod

public class CityPartBuilding : CityPart {

	/// <summary>
	/// Zero means the layer has not been looked up yet.
	/// </summary>
	private static LayerMask colliderLayer = 0;
	private static LayerMask buildingLayer = 0;

	private string modName;
	private string infoTitle;
	private string description;
	private BuildingMod mod;
	/// <summary>
	/// -1 means no variant chosen; it is passed by ref to LoadModelInto, which may set it.
	/// </summary>
	private int variant = -1;

	protected override void AddSaveData(GRFON.GrfonCollection data) {
		if (!string.IsNullOrEmpty(modName)) {
			data["modName"] = modName;
			// The variant is saved only together with a mod name and only when one has been
			// chosen.
			if (variant >= 0) {
				data["variant"] = variant;
			}
		}
		if (mod != null) {
			mod.AddSaveData(data);
		}
	}

	public override string GetDisplayName() {
		return nonfunctional ? whyNonfunctional + " " + infoTitle : infoTitle;
	}

	protected override List<string> GetInfoLines() {
		List<string> list = base.GetInfoLines();
		// Nonfunctional buildings show only their title. Otherwise each newline-separated part of
		// the description becomes its own info line.
		if (description == null || nonfunctional) {
			return list;
		}
		foreach (string line in description.Split(new char[]{'\n'})) {
			list.Add(line);
		}
		return list;
	}

	public override LayerMask GetLayerMask() {
		return LayerMask.NameToLayer("Buildings");
	}

	public override Services GetServices(Colony colony) {
		if (mod != null && !nonfunctional) {
			// Tells the mod whether this building has water; a nonfunctional building or one
			// without a mod gives the empty base services.
			return mod.GetServices(colony, waterSupplier != null);
		}
		return base.GetServices(colony);
	}

	public override int GetDestroyCost() {
		return 10000;
	}

	public override void AnimatedDestroy(GameObject containingObject) {
		// A Destructor prefab is placed at this building's pose and the containing object is
		// reparented under it. Colliders are turned off so raycasts and physics stop hitting the
		// building while it is torn down.
		GameObject demoObj = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Destructor")) as GameObject;
		demoObj.transform.position = transform.position;
		demoObj.transform.rotation = transform.rotation;
		demoObj.GetComponent<Demolition>().building = this.transform;
		containingObject.transform.SetParent(demoObj.transform, true);

		Collider[] colliders = containingObject.GetComponentsInChildren<Collider>();
		foreach (Collider col in colliders) {
			col.enabled = false;
		}
	}

	protected override string GetPrefabName() {
		return "<empty>";
	}

	protected override float Height() {
		if (mod != null) {
			float h = mod.Height();
			if (h > 0) {
				return h;
			}
		}
		return base.Height();
	}

	public override float OverlayRadius(CityGlobals.OverlayType type) {
		if (mod != null) {
			return mod.OverlayRadius(type);
		}
		return 0;
	}
	
	public override float OverlayValue(CityGlobals.OverlayType type) {
		// Example: a crime value of 0.2 with no water doubles to 0.4; if the building is also
		// nonfunctional, it becomes 0.4+0.3 = 0.7. With no water, a positive property value turns
		// negative.
		float val = mod == null ? 0.2f : mod.OverlayValue(type);
		if (waterSupplier == null) {
			if (type == CityGlobals.OverlayType.PropertyValues && val > 0) {
				// houses and businesses inflate value, but not without water
				val *= -1;
			}
			else {
				val *= 2; // more crime, disease, and noise
			}
		}
		if (nonfunctional) {
			if (type == CityGlobals.OverlayType.CrimeRate) {
				val = Mathf.Clamp(val, 0f, 0.7f) + 0.3f;	// crime gets a minimum broken window score of 0.3, then max out at 1.0
			}
			else {
				val *= 0.1f;	// otherwise things get scaled way down
			}
		}
		return val;
	}

	protected override void InitFromSaveData(GRFON.GrfonCollection saveData) {
		// The variant is read before Initialize so that LoadModel uses the saved variant.
		variant = saveData.GetInt("variant", -1);
		Initialize(saveData.GetString("modName", string.Empty));
		if (mod != null) {
			mod.LoadSaveData(saveData);
		}
	}

	// ------------------------------------------------------------------------

	public void Initialize(string modName) {
		// When no mod matches, the building keeps no model or title and gets a collision radius of
		// 10.
		this.modName = modName;
		BuildingMod bm = ModManager.BuildingModWithTitle(modName);
		if (bm == null) {
			Debug.LogWarning ("Unable to find building mod " + modName);
		}
		else {
			LoadModel(bm);
			infoTitle = bm.InfoTitle();
			description = bm.Description();
			mod = bm;
		}

		// Runs after the model is loaded so the new children also get the Buildings layer. The
		// collision sphere is added afterwards, so it keeps its own layer.
		gameObject.SetLayerRecursively((int)GetLayerMask());

		AddCollisionGeometry(bm == null ? 10 : bm.CollisionRadius(20));
	}

	public void StartConstruction() {
		// Expects the loaded model to be the first child. The "Under Construction" reason contains
		// "Construction", so a save made mid-build is not darkened on load.
		Transform buildingModel = transform.GetChild(0);
		nonfunctional = true;
		whyNonfunctional = "Under Construction";

		UnityEngine.Object buildingPrinter = Resources.Load("Prefabs/BuildingPrinter");
		GameObject printerObj = UnityEngine.Object.Instantiate(buildingPrinter, transform.position, transform.rotation) as GameObject;
		BuildingPrinter printer = printerObj.GetComponent<BuildingPrinter>();
		printer.building = buildingModel;
		printer.onBuildComplete = ConstructionComplete;
		printerObj.transform.SetParent(transform);
		printer.Go(3.0f);
		Debug.Log("Set up printer at " + transform.position + " to build " + gameObject.name, gameObject);
	}

	// ------------------------------------------------------------------------

	private void LoadModel(BuildingMod bm) {
		bm.LoadModelInto(this.transform, ref variant);
		this.gameObject.name = bm.title;
	}

	private void AddCollisionGeometry(float radius) {
		GameObject collisionObj = GameObject.CreatePrimitive(PrimitiveType.Sphere);
		collisionObj.name = "Collider";
		// A primitive sphere has diameter 1, so the scale is radius*2. Its SphereCollider is what
		// the base Height finds when the mod gives no positive height.
		collisionObj.transform.localScale = Vector3.one * radius * 2;
		// Parenting keeps the world pose. During load the building is still at its starting pose,
		// so the sphere sits on it.
		collisionObj.transform.parent = transform;
		collisionObj.GetComponent<Renderer>().material = Resources.Load<Material>("Materials/CollisionMat");
		if (colliderLayer == 0) {
			colliderLayer = LayerMask.NameToLayer("BuildingColliders");
		}
		collisionObj.layer = colliderLayer;
	}

	/// <summary>
	/// Callback from the printer after its three-second build: the building becomes functional and
	/// the printer is removed.
	/// </summary>
	private void ConstructionComplete(BuildingPrinter printer) {
		nonfunctional = false;
		Destroy(printer.gameObject);
	}
}
