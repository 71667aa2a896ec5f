/*
 * Sets the zone type and density used for zone painting through two toggle strips, storing the
 * choice in the CityGlobals instance and switching it to PaintZone mode. When the palette gains
 * focus, existing zones are shown. When it loses focus, the paint mode is cancelled and zones are
 * hidden. When there is no CityGlobals instance, nothing is drawn.
 */
using UnityEngine;
using System.Collections.Generic;

/*
 * Palette for choosing the zone type for painting new or changing the density/zone of an existing zone.
 */
public class ZonePalette : PaletteContent {

	/// <summary>
	/// Icons for the two toggle strips; the None icon is shown on the button whose tooltip reads
	/// Dezone.
	/// </summary>
	public Texture zoneResIcon;
	public Texture zoneComIcon;
	public Texture zoneAgrIcon;
	public Texture zoneNoneIcon;
	public Texture zoneLowDensityIcon;
	public Texture zoneMedDensityIcon;
	public Texture zoneHiDensityIcon;


	public override void DoContent() {

		CityGlobals g = CityGlobals.instance;
		if (g == null) {
			return;
		}

		Rect r = new Rect(20f, 0f, 220f, size.y - 20f);
		List<CityGlobals.ZoneType> zoneTypes = new List<CityGlobals.ZoneType>() {CityGlobals.ZoneType.Residential,
																				 CityGlobals.ZoneType.Commercial,
																				 CityGlobals.ZoneType.Agricultural,
																				 CityGlobals.ZoneType.None};
		// The strip index follows this list's order, so zoneTypes and zoneLabels must stay in
		// step.
		int selZoneType = zoneTypes.IndexOf(g.zoneType);
		// Outside PaintZone mode no button appears selected, even though g.zoneType keeps its last
		// value.
		if (g.clickMode != CityGlobals.ClickMode.PaintZone) {
			selZoneType = -1;
		}
		GUIContent[] zoneLabels = { new GUIContent("Res", zoneResIcon, "Residential"),
									new GUIContent("Com", zoneComIcon, "Commercial"),
									new GUIContent("Agr", zoneAgrIcon, "Agricultural"),
									new GUIContent("None", zoneNoneIcon, "Dezone") };
		int selectedZoneType = GUIUtils.ToggleStrip(r, zoneLabels, selZoneType, new Vector2(0f, -60f));
		// Any change of index, including clicking a button while in another mode, switches to
		// PaintZone.
		if (selectedZoneType != selZoneType) {
			g.SetMode(CityGlobals.ClickMode.PaintZone);
			// A result of -1 stores ZoneType.Default.
			if (selectedZoneType == -1) {
				g.zoneType = CityGlobals.ZoneType.Default;
			} else {
				g.zoneType = zoneTypes[selectedZoneType];
			}
		}

		r.x = r.xMax + 40;
		// zoneDensity runs 1 to 3 and the strip index 0 to 2; for example, density 2 gives index
		// 1, the Medium button.
		int selZoneDensity = g.zoneDensity - 1;
		if (g.clickMode != CityGlobals.ClickMode.PaintZone) {
			selZoneDensity = -1;
		}
		GUIContent[] densityLabels = { new GUIContent("Low", zoneLowDensityIcon, "Low Density"),
									   new GUIContent("Medium", zoneMedDensityIcon, "Medium Density"),
									   new GUIContent("High", zoneHiDensityIcon, "High Density") };
		selectedZoneType = GUIUtils.ToggleStrip(r, densityLabels, selZoneDensity, new Vector2(0f, -60f));
		if (selectedZoneType != selZoneDensity) {
			g.SetMode(CityGlobals.ClickMode.PaintZone);
			// Maps the index back to a density; choosing High (index 2) stores 3.
			g.zoneDensity = selectedZoneType + 1;
		}
	}

	public override void GotFocus() {
		CityGlobals g = CityGlobals.instance;
		if (g != null) {
			g.ShowZones(true);
		}
	}

	public override void LostFocus() {
		CityGlobals g = CityGlobals.instance;
		if (g == null) {
			return;
		}

		g.CancelMode(CityGlobals.ClickMode.PaintZone);
		// Hides the zones that GotFocus showed.
		g.ShowZones(false);
	}
}
