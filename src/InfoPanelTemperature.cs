/*
 * Shows the design's temperature at minimum and maximum power for the designer's analysis orbit.
 * Show attaches the panel to a fresh holder, and DrawContent works out both temperatures from the
 * design on every draw.
 */
using UnityEngine;

public class InfoPanelTemperature : InfoPanelBase
{
	public void Init(Rect pointAt)
	{
		Init("Temperature", new Vector2(320, 310), pointAt);
	}

	public static void Show(Rect pointAt)
	{
		InfoPanelTemperature panel = InfoPanelBase.GetFreshHolder().AddComponent<InfoPanelTemperature>();
		panel.Init(pointAt);
	}

	protected override void DrawContent()
	{
		GUIStyle infoStyle = GUI.skin.GetStyle("Info Panel Text");
		GUIStyle locationStyle = GUI.skin.GetStyle("Centered Text");
		HabDesign design = GetDesign();
		Orbit orbit = GetDesigner().analysisOrbit;

		GUILayout.BeginVertical();

		GUILayout.Label("A colony is heated by the sun, and by all the power it uses.  " + 
			"It's cooled by radiation, which is reduced by a thick skin, soil, or radiation shielding, but greatly increased by radiators.", infoStyle);
		GUILayout.Space(16);

		GUILayout.Label("Temperature shown for:", infoStyle);
		GUILayout.Label(orbit.longName, locationStyle);
		GUILayout.Space(16);

		// Low power and full power give two figures for the same orbit, both shown in degrees
		// Celsius.
		GUILayout.Label("Temp at Minimum Power:   " + TextUtils.Format(design.CalcTempAtLowPower(orbit)) + " °C", infoStyle);
		GUILayout.Label("Temp at Maximum Power:  " + TextUtils.Format(design.CalcTempAtFullPower(orbit)) + " °C", infoStyle);
		GUILayout.Space(16);
		GUILayout.Label("Residents prefer a comfortable 23 °C.", infoStyle);
		GUILayout.EndVertical();
	}
}
