/*
 * Gives an abandoned city part its look: FullyDarkenNow dims every material of the part to
 * darkness times its colour and turns self-lit ones (lit windows) off. Children named "Collider"
 * are left alone.
 */
using UnityEngine;

public class Darkener : MonoBehaviour
{
	[Tooltip("Fraction of its colour an abandoned part keeps")]
	public float darkness = 0.4f;

	public void FullyDarkenNow() {
		foreach (Renderer rend in Burninator.PartRenderers(transform)) {
			foreach (Material mat in rend.materials) {
				Color c = mat.color;
				float keep = mat.name.StartsWith("SelfLit") ? 0 : darkness;
				mat.color = new Color(c.r * keep, c.g * keep, c.b * keep, c.a);
			}
		}
	}
}
