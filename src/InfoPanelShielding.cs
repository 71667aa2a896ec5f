/*
 * Breaks down the shielding per square metre of one hab part, or of the least-shielded hab module
 * in the design when no part is given. Show attaches the panel to a fresh holder, and Init stores
 * the optional part.
 */
using UnityEngine;

public class InfoPanelShielding : InfoPanelBase
{
	HabPart habPart;

	public void Init(Rect pointAt, HabPart habPart)
	{
		this.habPart = habPart;
		Init("Shielding", new Vector2(280, 300), pointAt);
	}

	public static void Show(Rect pointAt, HabPart habPart)
	{
		InfoPanelShielding panel = InfoPanelBase.GetFreshHolder().AddComponent<InfoPanelShielding>();
		panel.Init(pointAt, habPart);
	}
	

	protected override void DrawContent()
	{
		GUIStyle infoStyle = GUI.skin.GetStyle("Info Panel Text");
		GUILayout.BeginVertical();
		GUILayout.Label("Any mass between the sky and the residents protects them from solar and cosmic radiation.", infoStyle);
        GUILayout.Space(8);

		HabPart h = habPart;
		if(h == null)
		{
			// Find the least-shielded habitat that houses people.
			float shield = 0f;
			foreach(HabPart hp in GetDesign().parts)
			{
				if(!hp.IsHabModule())
				{
					continue;
				}
				if(h == null || hp.TotalShieldPerM2() < shield)
				{
					h = hp;
					shield = hp.TotalShieldPerM2();
				}
			}
			// No hab module was found. The vertical group is closed before returning so
			// GUILayout's begin and end calls stay paired, and only the intro text is left.
			if(h == null)
			{
				GUILayout.EndVertical();
				return;
			}
			GUILayout.Label("Your least-shielded living module is protected by:", infoStyle);
		}
		else
		{
			GUILayout.Label("This part of your habitat is shielded by the following:", infoStyle);
		}

        GUILayout.Space(8);
	
		float val = h.PressureShellMassPerM2();
		GUILayout.Label("Pressure Shell: " + TextUtils.Mass(val) + " " + TextUtils.MassUnits(val) + "/m²", infoStyle);

		val = h.SoilMassPerM2();
		GUILayout.Label("Soil: " + TextUtils.Mass(val) + " " + TextUtils.MassUnits(val) + "/m²", infoStyle);


		// Extra shielding is read from the part's shielding field, while the other rows come from
		// per-m² methods.
		val = h.shielding;
		GUILayout.Label("Extra Shielding: " + TextUtils.Mass(val) + " " + TextUtils.MassUnits(val) + "/m²", infoStyle);

		val = h.TotalShieldPerM2();
		GUILayout.Label("Total Shielding: " + TextUtils.Mass(val) + " " + TextUtils.MassUnits(val) + "/m²", infoStyle);
		GUILayout.EndVertical();
	}
}
