/*
 * Terrain tab with a water level control and toggle buttons for the tree, bulldoze, raise, lower
 * and flatten click modes on CityGlobals. Start builds the control and hooks its Changed event to
 * push new levels to the globals. Update pulls the city's water depth back so the control follows
 * changes made elsewhere. DoContent and Update both use waterLevelCtl, so Start must have run
 * first. Losing focus cancels all five modes.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class LandscapePalette : PaletteContent
{
	Control waterLevelCtl;

	private int landMode = -1;

	private void Update() {
		CityGlobals globals = CityGlobals.instance;
		if (globals == null) {
			return;
		}
		HabPart.InternalDetail info = globals.GetInternalDetail();
		// The value is copied and reformatted only when it differs, so the text is not rebuilt
		// every frame.
		if (info != null && info.waterDepth != waterLevelCtl.curValue) {
			waterLevelCtl.curValue = info.waterDepth;
			waterLevelCtl.value = TextUtils.Format(info.waterDepth);
		}
	}

	private void Start()
	{
		// Water level control
		waterLevelCtl = new Control(string.Empty, "Water Level", 2.5f);
		waterLevelCtl.backgroundStyle = string.Empty;
		waterLevelCtl.minValue = 0;
		waterLevelCtl.maxValue = 10;
		waterLevelCtl.value = TextUtils.Format(2.5f);
		// The displayed text is updated before the globals check, so the control reflects the new
		// value even when there is no CityGlobals instance.
		waterLevelCtl.Changed += delegate(object sender, EventArgs e) {
			Control ctl = sender as Control;
			float newCur = ctl.curValue;
			ctl.value = TextUtils.Format(newCur);
			CityGlobals globals = CityGlobals.instance;
			if (globals == null) {
				return;
			}
			globals.ChangeWaterLevel(newCur);
		};
	}

	public override void DoContent()
	{
		CityGlobals globals = CityGlobals.instance;
		if (globals == null) {
			return;
		}

		// The readout skin is used only for the water control. The palette skin is restored for
		// the buttons and stays set after return.
		GUI.skin = Skins.instance.readout;

		Rect waterRect = new Rect(20, 0, 150, size.y - 20);
		waterLevelCtl.Draw(waterRect);

		GUI.skin = Skins.instance.palette;

		Rect modeRect = new Rect(waterRect.xMax + 20, 0, 80, size.y - 30);
		DoModeButton(modeRect, "Tree", CityGlobals.ClickMode.AddTree);
		modeRect.x = modeRect.xMax + 10;
		DoModeButton(modeRect, "Clear", CityGlobals.ClickMode.Bulldoze);
		modeRect.x = modeRect.xMax + 10;
		modeRect.width = 180;

		// The order of this list matches the label arrays, so a strip index maps straight to a
		// mode.
		List<CityGlobals.ClickMode> modes = new List<CityGlobals.ClickMode>()
		{ CityGlobals.ClickMode.RaiseLand, CityGlobals.ClickMode.LowerLand, CityGlobals.ClickMode.FlattenLand };
		CityGlobals.ClickMode curMode = globals.clickMode;
		// IndexOf gives -1 when the current mode is none of the three land modes.
		int curIndex = modes.IndexOf(curMode);
		int ndx = GUIUtils.ToggleStrip(modeRect, new string[] { "Raise", "Lower", "Flatten" },
			new string[] { "increase land elevation", "decrease land elevation", "flatten land" }, curIndex, new Vector2(0, -60));
		if (ndx != curIndex) {
			globals.SetMode(modes[ndx]);
		}
	}

	public override void LostFocus()
	{
		CityGlobals globals = CityGlobals.instance;
		if (globals == null) {
			return;
		}
		globals.CancelMode(CityGlobals.ClickMode.AddTree);
		globals.CancelMode(CityGlobals.ClickMode.Bulldoze);
		globals.CancelMode(CityGlobals.ClickMode.RaiseLand);
		globals.CancelMode(CityGlobals.ClickMode.LowerLand);
		globals.CancelMode(CityGlobals.ClickMode.FlattenLand);
	}

	/// <summary>
	/// Reads CityGlobals.instance without a null check, relying on DoContent having returned early
	/// when it is null.
	/// </summary>
	private void DoModeButton(Rect r, string label, CityGlobals.ClickMode mode)
	{
		CityGlobals globals = CityGlobals.instance;
		bool curState = globals.clickMode == mode;
		bool newState = GUI.Toggle(r, curState, label, GUI.skin.GetStyle("BevelButton"));
		if (newState != curState) {
			if (newState) {
				globals.SetMode(mode);
			} else {
				globals.CancelMode(mode);
			}
		}
	}

}
