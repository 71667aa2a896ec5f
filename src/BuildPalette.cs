/*
 * Draws a row of category toggle buttons and shares one build popup among them, tracked by a
 * single selected title. Turning a button on moves the popup next to that button and shows the
 * building mods for its category. Turning it off, or losing focus, clears the selection and hides
 * the popup. Categories and their mod lists are built lazily on the first draw from the mod
 * manager's municipal and manual buildings. The five fixed categories come first, and "Other" is
 * appended when some subtype matches none of them.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class BuildPalette : PaletteContent
{
	public float btnWidth = 82;
	public BuildPopup buildPopup;

	private List<string> buttonTitles;
	private Dictionary<string, List<BuildingMod>> buttonModMap;
	private string selButtonTitle;

	public override void DoContent()
	{
		// A null title list means Init has not run yet, so it runs once, and before the globals
		// check.
		if (buttonTitles == null) {
			Init();
		}
		CityGlobals globals = CityGlobals.instance;
		if (globals == null) {
			return;
		}

		GUIStyle btnStyle = GUI.skin.GetStyle("BevelButton");
		// Buttons start 20px in and are stepped right by width plus a 10px gap, so with btnWidth
		// 82 the second button starts at x = 112.
		Rect btnRect = new Rect(20, 0, btnWidth, size.y - 20);
		Vector2 popupOffset = new Vector2(20, -60);
		foreach (string title in buttonTitles) {
			bool wasOn = title == selButtonTitle;
			var isOn = GUIUtils.Toggle(btnRect, wasOn, new GUIContent(title), btnStyle);
			if (isOn) {
				Rect btnRectScreen = new Rect();
				// While a button is on, the popup is repositioned every frame in screen
				// coordinates, because btnRect is relative to the enclosing GUI groups.
				btnRectScreen.min = GUIUtility.GUIToScreenPoint(btnRect.min);
				btnRectScreen.size = btnRect.size;
				buildPopup.AdjustPosition(btnRectScreen);
			}
			if (isOn != wasOn) {
				// An empty title means no selection, the same convention Deselect uses.
				selButtonTitle = isOn ? title : string.Empty;
				buildPopup.gameObject.SetActive(isOn);
				if (isOn) {
					// Every title has a map entry because Init adds titles and lists together.
					buildPopup.Show(buttonModMap[title]);
				} else {
					buildPopup.Hide();
				}
			}
			btnRect.x = btnRect.xMax + 10;
		}
	}

	public override void LostFocus()
	{
		this.Deselect();
	}

	public void Deselect()
	{
		selButtonTitle = string.Empty;
		if (buildPopup != null) {
			buildPopup.Hide();
		}
	}

	private void Init()
	{
		buttonTitles = new List<string>() { "Gov't", "Education", "Safety", "Utility", "Park & Rec" };
		buttonModMap = new Dictionary<string, List<BuildingMod>>();
		// Each fixed category has a list, even one no building falls into.
		foreach (string title in buttonTitles) {
			buttonModMap[title] = new List<BuildingMod>();
		}

		foreach (BuildingMod mod in ModManager.BuildingMods()) {
			// Skip non-muni buildings
			if (mod.buildingType != "municipal" && mod.buildingType != "manual") {
				continue;
			}

			// Figure out what category we fall into
			string category;
			// Subtypes map to the fixed button titles, for example "fire" gives Safety. Any
			// subtype not listed gives "Other".
			switch (mod.buildingSubtype) {
				// Safety
				case "police":
				case "fire":
				case "safety":
					category = "Safety";
					break;
				// Education
				case "education":
				case "school":
					category = "Education";
					break;
				// Government
				case "cityHall":
				case "government":
					category = "Gov't";
					break;
				// Utility
				case "utility":
					category = "Utility";
					break;
				// Parks & Rec
				case "recreation":
					category = "Park & Rec";
					break;
				default:
					category = "Other";
					break;
			}

			// Add category button if necessary
			if (!buttonTitles.Contains(category)) {
				// "Other" is appended after the five fixed titles the first time an unmatched mod
				// appears.
				buttonTitles.Add(category);
			}

			// Add mod to category list
			if (!buttonModMap.ContainsKey(category)) {
				buttonModMap[category] = new List<BuildingMod>();
			}
			buttonModMap[category].Add(mod);
		}
	}
}
