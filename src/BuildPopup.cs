/*
 * Draws a bar of toggle buttons, one for each add-on given to Show, and keeps each toggle in step
 * with the shared placement mode. Show must come first, because the bar draws only its background
 * while the list is null.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class BuildPopup : MonoBehaviour {

    public Rect bounds = new Rect(100, 100, 600, 80);
    public UnityEvent buildingChosen;

    private List<BuildingMod> mods;

    void OnGUI()
    {
        GUI.skin = Skins.instance.palette;
        GUI.depth = -1;
        GUI.Box(bounds, string.Empty);
        GUI.BeginGroup(bounds);

        CityGlobals globals = CityGlobals.instance;
        if (globals == null || mods == null)
        {
            GUI.EndGroup();
            return;
        }

        GUIStyle style = GUI.skin.GetStyle("BevelButton");
        Rect r = new Rect(20, 10, 80, bounds.height - 20);
        Vector2 tipOffset = new Vector2(20, -60);
        foreach (BuildingMod mod in mods) {
            GUIContent content = new GUIContent(mod.buttonIcon, mod.InfoMouseover());

            // Only the add-on now being placed shows as ticked, so when placement ends elsewhere
            // its button unticks.
            bool selected = globals.clickMode == CityGlobals.ClickMode.AddBuildingMod && globals.buildModToAdd == mod;
            bool clicked = GUIUtils.Toggle(r, selected, content, style, tipOffset);
            // Ticking a new button switches placement to that add-on, and unticking the active one
            // cancels placement.
            if (clicked && !selected)
            {
                globals.CancelMode(CityGlobals.ClickMode.AddBuildingMod);
                globals.buildModToAdd = mod;
                globals.SetMode(CityGlobals.ClickMode.AddBuildingMod);
                buildingChosen.Invoke();
            }
            else if (!clicked && selected) {
                globals.CancelMode(CityGlobals.ClickMode.AddBuildingMod);
            }
            r.x = r.xMax + 10;
        }

        GUI.EndGroup();

    }

    public void Show(List<BuildingMod> mods)
    {
        this.mods = mods;
        // Each button is 80 wide with a 10 gap, plus 20 padding on each side, so three add-ons
        // give 310.
        bounds.width = 40 + 90 * mods.Count;
        this.gameObject.SetActive(true);
    }

    public void Hide()
    {
        this.gameObject.SetActive(false);
    }

    public void AdjustPosition(Rect sourceRect)
    {
        // For a control in the lower half of the screen, the bar goes above it.
        if (sourceRect.yMin > Screen.height / 2)
            bounds.y = sourceRect.yMin - bounds.height;
        else
            bounds.y = sourceRect.yMax;
        bounds.x = sourceRect.x;
        if (bounds.xMax > Screen.width)
            bounds.x = Screen.width - bounds.width;
    }

}
