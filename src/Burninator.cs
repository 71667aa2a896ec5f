/*
 * Gives a city part its burned look. While burning, the part's materials darken toward
 * burnedColor over the burn time; Extinguish leaves them as scorched as they got. FullyBurnNow
 * gives the finished look at once: the burned material (a placeholder) on every renderer.
 * Children named "Collider" are left alone.
 */
using System.Collections.Generic;
using UnityEngine;

public class Burninator : MonoBehaviour
{
	public Color burnedColor = new Color(0.15f, 0.12f, 0.1f);
	public string burnedMaterialName = "Materials/BurnedMat";

	float burnTime = 1;
	float progress;		// 0 unburnt, 1 burnt out
	bool burning;
	List<Material> materials;
	List<Color> startColors;

	public void StartBurning(float seconds) {
		burnTime = Mathf.Max(seconds, 0.01f);
		burning = true;
	}

	public void Extinguish() {
		burning = false;
	}

	public void FullyBurnNow() {
		burning = false;
		progress = 1;
		Material burned = Resources.Load<Material>(burnedMaterialName);
		foreach (Renderer rend in PartRenderers(transform)) {
			Material[] mats = new Material[rend.sharedMaterials.Length];
			for (int i = 0; i < mats.Length; i++) {
				mats[i] = burned;
			}
			rend.sharedMaterials = mats;
		}
	}

	void Update() {
		if (!burning) {
			return;
		}
		progress = Mathf.MoveTowards(progress, 1, Time.deltaTime / burnTime);
		Tint();
	}

	// darkens every material by progress, from the colour it had when the fire started
	void Tint() {
		if (materials == null) {
			materials = new List<Material>();
			startColors = new List<Color>();
			foreach (Renderer rend in PartRenderers(transform)) {
				foreach (Material mat in rend.materials) {
					materials.Add(mat);
					startColors.Add(mat.color);
				}
			}
		}
		for (int i = 0; i < materials.Count; i++) {
			Color c = Color.Lerp(startColors[i], burnedColor, progress);
			c.a = startColors[i].a;
			materials[i].color = c;
		}
	}

	// renderers of the part, not walking into children named "Collider"
	public static List<Renderer> PartRenderers(Transform part) {
		List<Renderer> result = new List<Renderer>();
		Stack<Transform> stack = new Stack<Transform>();
		stack.Push(part);
		while (stack.Count > 0) {
			Transform t = stack.Pop();
			Renderer rend = t.GetComponent<Renderer>();
			if (rend != null) {
				result.Add(rend);
			}
			for (int i = 0; i < t.childCount; i++) {
				if (t.GetChild(i).name != "Collider") {
					stack.Push(t.GetChild(i));
				}
			}
		}
		return result;
	}
}
