/*
 * Lists a hab part's pressure shell thickness and the mass of its shell, soil and extra shielding.
 * DrawContent reads habPart directly, so Show must be given a part.
 */
using UnityEngine;

public class InfoPanelMass : InfoPanelBase
{
	HabPart habPart;

	public void Init(Rect pointAt, HabPart habPart)
	{
		this.habPart = habPart;
		Init("Part Mass", new Vector2(250, 180), pointAt);
	}

	public static void Show(Rect pointAt, HabPart habPart)
	{
		InfoPanelMass panel = InfoPanelBase.GetFreshHolder().AddComponent<InfoPanelMass>();
		panel.Init(pointAt, habPart);
	}
	

	protected override void DrawContent()
	{
		GUIStyle infoStyle = GUI.skin.GetStyle("Info Panel Text");
		GUILayout.BeginVertical();

		// Thickness is formatted as a length. The next three values reuse val and are formatted as
		// masses with their own units.
		float val = habPart.PressureShellThickness();
		GUILayout.Label("    Pressure Shell: " + TextUtils.Length(val) + " " + TextUtils.LengthUnits(val), infoStyle);
        GUILayout.Space(8);

		
		val = habPart.PressureShellMass();
		GUILayout.Label("    Shell Mass: " + TextUtils.Mass(val) + " " + TextUtils.MassUnits(val), infoStyle);

		val = habPart.SoilMass();
		GUILayout.Label("    Soil: " + TextUtils.Mass(val) + " " + TextUtils.MassUnits(val), infoStyle);

		val = habPart.ExtraShieldMass();
		GUILayout.Label("    Extra Shielding: " + TextUtils.Mass(val) + " " + TextUtils.MassUnits(val), infoStyle);

		GUILayout.EndVertical();
	}
}
