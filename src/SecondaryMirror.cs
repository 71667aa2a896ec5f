/*
 * The ring of secondary mirrors on the "Prefabs/SecondaryMirrors" object that a barbell or torus
 * with windows carries. It turns the light from the main mirror into the windows; the part sets the
 * ring's size, and its light calculation takes the band from radius - height/2 to radius + height/2
 * as the window band and as a shadow cast on other parts.
 */
using UnityEngine;

public class SecondaryMirror : MonoBehaviour {
	public float radius;	// m from the part's axis to the middle of the ring
	public float height;	// m, the ring's width across that radius
}
