/*
 * Shows moments of inertia for an optional hab part, and always for the whole design, next to the
 * stability rule. The rule says the spin-axis moment should be at least 1.2 times the others. It
 * is only stated as text; no ratio is computed here.
 */
using UnityEngine;

public class InfoPanelStability : InfoPanelBase
{
	HabPart habPart;

	public void Init(Rect pointAt, HabPart habPart)
	{
		this.habPart = habPart;
		Init("Stability", new Vector2(320, 380), pointAt);
	}

	public static void Show(Rect pointAt, HabPart habPart)
	{
		InfoPanelStability panel = InfoPanelBase.GetFreshHolder().AddComponent<InfoPanelStability>();
		panel.Init(pointAt, habPart);
	}
	

	protected override void DrawContent()
	{
		GUIStyle infoStyle = GUI.skin.GetStyle("Info Panel Text");
		HabDesign design = GetDesign();

		GUILayout.BeginVertical();
		GUILayout.Label("A rotating part has a different \"moment of inertia\" around each axis."
		                + "  To be stable, the moment of inertia around the spin axis (Y) should be "
		                + "at least 1.2 times that of the other axes (X and Z).", infoStyle);
		GUILayout.Space(8);
		
		// Without a part, only the whole-habitat block is drawn.
		if(habPart != null)
		{
			GUILayout.Label("This part of your habitat has the following moments of inertia:", infoStyle);
			GUILayout.Space(8);

			Vector3 i = habPart.MomentsOfInertia();
	
			// Y, the spin axis, is listed first so it can be compared with X and Z. Values use the
			// mass formatter with m² appended, which gives mass times area.
			GUILayout.Label("I_y: " + TextUtils.Mass(i.y) + " " + TextUtils.MassUnits(i.y) + " m²", infoStyle);
			GUILayout.Label("I_x: " + TextUtils.Mass(i.x) + " " + TextUtils.MassUnits(i.x) + " m²", infoStyle);
			GUILayout.Label("I_z: " + TextUtils.Mass(i.z) + " " + TextUtils.MassUnits(i.z) + " m²", infoStyle);
			GUILayout.Space(12);
		}

		GUILayout.Label("The whole habitat's inertia is:", infoStyle);
		GUILayout.Space(8);

		Vector3 inertia = design.TotalI();
	
		GUILayout.Label("I_y: " + TextUtils.Mass(inertia.y) + " " + TextUtils.MassUnits(inertia.y) + " m²", infoStyle);
		GUILayout.Label("I_x: " + TextUtils.Mass(inertia.x) + " " + TextUtils.MassUnits(inertia.x) + " m²", infoStyle);
		GUILayout.Label("I_z: " + TextUtils.Mass(inertia.z) + " " + TextUtils.MassUnits(inertia.z) + " m²", infoStyle);
		GUILayout.Space(8);
		GUILayout.EndVertical();
	}
}
