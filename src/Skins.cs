/*
 * The scene's shared art: GUI skins for dialogs, palettes, readouts and city overlays, and the
 * materials hab parts and trees are drawn with. Set on the scene's Skins object; instance is the
 * one awake now.
 */
using UnityEngine;

public class Skins : MonoBehaviour {
	public static Skins instance;

	public GUISkin dialog;
	public GUISkin palette;
	public GUISkin readout;
	public GUISkin cityOverlays;

	public Material metalMat;
	public Material metalStripesMat;
	public Material radiatorMat;
	public Material rectennaMat;
	public Material shieldMat;
	public Material solarPanelMat;
	public Material windowMat;
	public Material[] treeMats;

	void Awake() {
		instance = this;
	}
}
