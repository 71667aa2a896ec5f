/*
 * Shows a panel with a title, size and fixed text supplied by the caller. Show attaches it to a
 * fresh holder, and Init passes the title and size to the base class.
 */
using UnityEngine;

public class InfoPanelStatic : InfoPanelBase
{
	string content;

	public void Init(Rect pointAt, Vector2 size, string title, string content)
	{
		Init(title, size, pointAt);
		this.content = content;
	}

	public static void Show(Rect pointAt, Vector2 size, string title, string content)
	{
		InfoPanelStatic panel = InfoPanelBase.GetFreshHolder().AddComponent<InfoPanelStatic>();
		panel.Init(pointAt, size, title, content);
	}

	protected override void DrawContent()
	{
		GUIStyle infoStyle = GUI.skin.GetStyle("Info Panel Text");
		GUILayout.BeginVertical();

		GUILayout.Label(content, infoStyle);

		GUILayout.EndVertical();
	}
}
