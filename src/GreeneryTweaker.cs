using UnityEngine;
using System.Collections.Generic;

// Tweak the color of greenery based on environmental factors
public class GreeneryTweaker : MonoBehaviour {

	public UnityEngine.Material treeMaterial;

	ManageSceneGlobals manageSceneGlobals;
	float lastUpdateTime = 0;

	List<UnityEngine.Material> groundMats;

	// Use this for initialization
	void Start () {
		manageSceneGlobals = GetComponent<ManageSceneGlobals>();
		if (manageSceneGlobals == null) {
			Debug.LogError("GreeneryTweaker must be on same object as ManageSceneGlobals");
		}
	}
	
	// Update is called once per frame
	void Update () {
		// Limit to once per second
		if (Time.time - lastUpdateTime < 1.1f) {
			return;
		}
		lastUpdateTime = Time.time;
		var colony = manageSceneGlobals.colony;
		if (colony == null) {
			return;
		}
		var grassBlend = Mathf.Clamp01( colony.percentCO2 / 0.03f );
		var waterPerGrass = (colony.waterDeficit / colony.TotalGrassArea());
		var greenHealth = 1 - Mathf.Clamp01( waterPerGrass / 2.8f );
		// Expect that 2.8 kg/m2 or more watering is perfectly healthy, drops off steeply from there
		// greenshoot daylength = 20.6 - .0016 * exp(0.103*waterperday)  kg/sqm/day of water

		var tempBlend = Mathf.Clamp01(colony.temperature / 10f); // Plants don't grow below zero degrees C

		// Tease apart the trees (toward brown) vs the grass (toward dead)
		var treeColor = GlobalProperties.instance.brownGreeneryTint;
		treeMaterial.color = Color.Lerp(treeColor, Color.white, grassBlend * tempBlend);

		if (groundMats != null) {
			var grassColor = Color.Lerp(treeColor, Color.white, grassBlend * greenHealth * tempBlend);
			foreach (UnityEngine.Material mat in groundMats) {
				mat.color = grassColor;   // Nothing green in out Mars colony... yet.
			}
		}

	}

	public void InspectTerrain(GameObject terrain) {
		// Collect all materials whose names start with "Ground"
		groundMats = new List<Material>();
		foreach (var rend in terrain.GetComponentsInChildren<Renderer>()) {
			// Are we sure they'll be named "*GroundMat"? Otherwise, we could
			// throw in a component.
			if (rend.sharedMaterial.name.StartsWith("Ground")) {
				groundMats.Add(rend.sharedMaterial);
			}
		}
	}

}
