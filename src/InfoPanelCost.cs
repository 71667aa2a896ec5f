/*
 * Shows the base, delivery and total cost either of one hab part or, when no part is given, of the
 * whole design, priced for the designer's analysis orbit. Show attaches the panel to a fresh
 * holder, and Init picks the title from whether a part was passed.
 */
using System.Linq;
using UnityEngine;

public class InfoPanelCost : InfoPanelBase
{
	HabPart habPart;
	HabDesigner designer;

	public void Init(Rect pointAt, HabPart habPart, HabDesigner designer)
	{
		this.habPart = habPart;
		this.designer = designer;
		Init(habPart == null ? "Total Cost" : "Part Cost", new Vector2(320, 275), pointAt);
	}

	public static void Show(Rect pointAt, HabPart habPart, HabDesigner designer)
	{
		InfoPanelCost panel = InfoPanelBase.GetFreshHolder().AddComponent<InfoPanelCost>();
		panel.Init(pointAt, habPart, designer);
	}

	protected override void DrawContent()
    {
		GUIStyle infoStyle = GUI.skin.GetStyle("Info Panel Text");
		GUIStyle labelStyle = GUI.skin.GetStyle("Centered Text");
		GUIStyle digitsStyle = GUI.skin.GetStyle("Right-Aligned Text");

		GUILayout.BeginVertical();

		double baseCost;
		double cost;
		// A null part means the whole design: the base cost is summed over every part, while the
		// total comes from the design itself.
		if(habPart == null)
		{
			baseCost = designer.design.parts.Sum(p => p.BaseCost());
			cost = designer.design.TotalCost(designer.analysisOrbit);
		}
		else
		{
			baseCost = habPart.BaseCost();
			cost = habPart.Cost(designer.analysisOrbit);
		}

		// Delivery is whatever the orbit adds to the base price: a base of 100 and an orbit cost
		// of 250 give 150.
		double deliveryCost = cost - baseCost;

		GUILayout.Label("Cost of materials at the build site can vary dramatically with the orbit.  These " +
				"costs will change over time as new sources of materials are developed.", infoStyle);
		GUILayout.Space(16);
		GUILayout.Label("Costs shown for: " + GetDesigner().analysisOrbit.longName, infoStyle);
		GUILayout.Space(16);

		GUILayout.BeginHorizontal();

		GUILayout.BeginVertical();
		GUILayout.Label("Base Cost: ", digitsStyle);
		GUILayout.Label("Delivery Cost: ", digitsStyle);
		GUILayout.Label("Total Cost: ", digitsStyle);
		GUILayout.EndVertical();

		GUILayout.Space(20);

		GUILayout.BeginVertical();
		GUILayout.Label(TextUtils.Dollars(baseCost), infoStyle);
		GUILayout.Label(TextUtils.Dollars(deliveryCost), infoStyle);
		GUILayout.Label(TextUtils.Dollars(cost), infoStyle);
		GUILayout.EndVertical();

		GUILayout.EndHorizontal();

		GUILayout.EndVertical();
	}
}
