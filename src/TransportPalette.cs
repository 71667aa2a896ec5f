using UnityEngine;

/*
 * Palette to support editing paths: you can switch between path types to paint
 * new path, or switch other kinds of path while selecting a single path to change it's type.
 */
public class TransportPalette : PaletteContent {

	public override void DoContent() {
		CityGlobals g = CityGlobals.instance;
		if (g == null) {
			return;
		}

		float separation = 12f;

		Rect r = new Rect(20f, 0f, 120f, size.y - 20f);
		DoModeButton(r, "Footpath", CityGlobals.ClickMode.AddPath, CityPartPath.PathType.Small);
		r.x = r.xMax + separation;
		DoModeButton(r, "Boardwalk", CityGlobals.ClickMode.AddPath, CityPartPath.PathType.Boardwalk);
		r.x = r.xMax + separation;
		DoModeButton(r, "Mixed Use", CityGlobals.ClickMode.AddPath, CityPartPath.PathType.Medium);
		r.x = r.xMax + separation;
		DoModeButton(r, "Plaza", CityGlobals.ClickMode.AddPath, CityPartPath.PathType.Plaza);
	}

	// Draw a button for a particular mode and path type, and set mode/type if clicked.
	// You can toggle the button off again by clicking it a second time, restoring 
	// the city selection mode.
	void DoModeButton(Rect r, string label, CityGlobals.ClickMode mode, CityPartPath.PathType pathType) {

		CityGlobals g = CityGlobals.instance;
		if (g == null) {
			return;
		}

		bool wasSelected = (g.clickMode == mode && g.pathType == pathType);
		bool isSelected = GUI.Toggle(r, wasSelected, label, GUI.skin.GetStyle("BevelButton"));
		if (wasSelected == isSelected) {
			return;
		}

		if (isSelected) {
			g.SetMode(mode);
			g.pathType = pathType;
		} else {
			g.CancelMode(mode);
		}
	}
}
