using UnityEngine;

/*
 * Palette for emergency/security/transport dispatch commands (fire, police, engineering)
 */
public class OpsPalette : PaletteContent {

	public float btnWidth = 115f;

	public override void DoContent() {

		CityGlobals g = CityGlobals.instance;
		if (g == null) {
			return;
		}

		Rect r = new Rect(20f, 0f, btnWidth, size.y - 20f);
		DoModeButton(r, "Fire", CityGlobals.ClickMode.DispatchFire);
		r.x = r.xMax + 20;
		DoModeButton(r, "Police", CityGlobals.ClickMode.DispatchPolice);
		r.x = r.xMax + 20;
		DoModeButton(r, "Engineers", CityGlobals.ClickMode.DispatchEngineers);
	}

	public override void LostFocus() {
		CityGlobals g = CityGlobals.instance;
		if (g == null) {
			return;
		}

		g.CancelMode(CityGlobals.ClickMode.DispatchFire);
		g.CancelMode(CityGlobals.ClickMode.DispatchPolice);
		g.CancelMode(CityGlobals.ClickMode.DispatchEngineers);
	}

	// Draw a bevel-button toggle for a particular mode, and set or cancel the mode accordingly.
	void DoModeButton(Rect r, string label, CityGlobals.ClickMode mode) {

		CityGlobals g = CityGlobals.instance;

		bool selected = GUI.Toggle(r, g.clickMode == mode, label, GUI.skin.GetStyle("BevelButton"));
		if (selected) {
			g.SetMode(mode);
		} else {
			g.CancelMode(mode);
		}
	}
}
