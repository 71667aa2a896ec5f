/*
 * Shows a panel of the colony's carbon dioxide producers, consumers and net daily balance. Show
 * attaches the panel to a fresh holder, and Init stores the scene globals and fetches the figures
 * at once. DrawContent fetches them again at most every 3.5 seconds and lays them out. The lists
 * and the net value are state shared between the two, and only UpdateData writes them.
 */
using System.Collections.Generic;
using UnityEngine;

public class InfoPanelCO2 : InfoPanelBase
{
	#region Member Variables
	ManageSceneGlobals		manageSceneGlobals;
	/// <summary>
	/// Net kilograms per day, filled by GetCO2Details through its out parameter; it stays zero when
	/// no colony is available.
	/// </summary>
	float					netKgCO2PerDay;
	/// <summary>
	/// Time.time of the last successful fetch. UpdateData leaves it unchanged when no colony is
	/// found, so each draw then tries again.
	/// </summary>
	float					lastUpdateTime;
	List<string>			producers = new List<string>();
	List<string>			consumers = new List<string>();
	#endregion Member Variables

	public void Init(Rect pointAt, ManageSceneGlobals manageSceneGlobals)
	{
		Init("CO2", new Vector2(300, 380), pointAt);
		this.manageSceneGlobals = manageSceneGlobals;
		UpdateData();
	}

	public static void Show(Rect pointAt, ManageSceneGlobals manageSceneGlobals)
	{
		InfoPanelCO2 panel = InfoPanelBase.GetFreshHolder().AddComponent<InfoPanelCO2>();
		panel.Init(pointAt, manageSceneGlobals);
	}

	protected override void DrawContent()
	{
		// Limits how often the colony is queried: after a fetch at 10.0 s, the data is refreshed
		// on the first draw after 13.5 s.
		if(Time.time - lastUpdateTime > 3.5f)
		{
			UpdateData();
		}

		GUIStyle infoStyle = GUI.skin.GetStyle("Info Panel Text");
        GUIStyle summaryStyle = GUI.skin.GetStyle("Centered Text");
		GUIStyle sectionStyle = GUI.skin.GetStyle("Centered Underlined Text");
		Colony colony = null;

		if(manageSceneGlobals != null)
		{
			colony = manageSceneGlobals.colony;
		}

		GUILayout.BeginVertical();

		GUILayout.Label("Carbon dioxide (CO2) is good for plants, but not so great for people and animals.  Try to keep it between 0.03% and 1%.", infoStyle);
        GUILayout.Space(16);

		// A section with an empty list is skipped completely, heading included.
		if(producers.Count > 0)
		{
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.Label("CO2 Producers (kg/day)", sectionStyle, GUILayout.ExpandWidth(false));
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();

			foreach(string item in producers)
			{
				GUILayout.Label(item, summaryStyle);
			}

			GUILayout.Space(12);
		}

		if(consumers.Count > 0)
		{
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.Label("CO2 Consumers (kg/day)", sectionStyle);
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();

			foreach(string item in consumers)
			{
				GUILayout.Label(item, summaryStyle);
			}

			GUILayout.Space(12);
		}

		GUILayout.Label(string.Format("Net CO2 kg/day: {0:0}", netKgCO2PerDay), summaryStyle);
		GUILayout.FlexibleSpace();
		GUILayout.Label("(*) Value for local hab part only.", infoStyle);

		GUILayout.EndVertical();
	}

	void UpdateData()
	{
		// Init data fields
		netKgCO2PerDay = 0.0f;
		producers.Clear();
		consumers.Clear();
		if(manageSceneGlobals == null || manageSceneGlobals.colony == null)
		{
			return;
		}
		manageSceneGlobals.colony.GetCO2Details(producers, consumers, out netKgCO2PerDay);
		lastUpdateTime = Time.time;
	}
}
