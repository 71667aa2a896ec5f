/*
 * Shows one category's add-part buttons in the habitat designer palette and sends the chosen part
 * type name to a HabDesigner. Init must run first: it stores the category, designer and skin and
 * sets the inherited path, tab index and tab name. DoContent then runs each GUI pass. It draws a
 * stack of buttons for that category, and a click calls NewPart, which passes a type name such as
 * "HabPartTorus" to the designer's AddNewPart.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

// The parts menu that pops up when clicking on the add-part button in the
// habitat design scene

public class PartsMenu : PaletteContent {

	// Which category menu is this?
	public enum Category {
		/// <summary>
		/// Declaration order here is not tab order: kUtility comes before kPower, but Init gives
		/// Power tab 2 and Utility tab 3.
		/// </summary>
		kShells,
		kStructure,
		kUtility,
		kPower
	}
	/// <summary>
	/// Set only by Init; it selects both the tab settings and the buttons DoContent draws.
	/// </summary>
	private Category category;

	// The designer that receives new parts
	public HabDesigner designer;

	// GUI Style
	public GUISkin skin;


	// ---
	// Initialization
	public void Init(Category cat, HabDesigner designer, GUISkin skin) {
		category = cat; 
		this.designer = designer;
		this.skin = skin;

		// A category outside these four cases leaves path, tabIndex and tabName at their inherited
		// values.
		switch (category) {
			case Category.kShells:
				this.path = "parts/shells";
				this.tabIndex = 0;
				this.tabName = "Living";
				break;
			case Category.kStructure:
				this.path = "parts/struct";
				this.tabIndex = 1;
				this.tabName = "Structure";
				break;
			case Category.kPower:
				this.path = "parts/power";
				this.tabIndex = 2;
				this.tabName = "Power";
				break;
			case Category.kUtility:
				this.path = "parts/util";
				this.tabIndex = 3;
				this.tabName = "Utility";
				break;
		}
	}


	// Draw the GUI
	public override void DoContent() {
		// Sets the global GUI skin on every pass, so any GUI drawn after this palette also uses
		// this skin.
		GUI.skin = this.skin;


		// Each button is 20 high and each step moves the next one to yMax + 24, a 44-pixel pitch:
		// buttons start at y = 10, 54, 98 and 142.
		Rect r = new Rect(10, 10, size.x - 20, 20f);		// The button rect inside the paletter, below the tab
		// Passed as the fourth argument of every GUIUtils.Button call in this method.
		Vector2 offset = new Vector2(r.width, -10);

		switch (category) {

			// Habitat components

			case Category.kShells:
				if (GUIUtils.Button(r, "Cylinder", "Cylindrical shell with adjustable endcaps.  Provides a large living area, but unstable if too long.", offset)) {
					NewPart("HabPartCylinder");
				}
				r.y = r.yMax + 24;
				if (GUIUtils.Button(r, "Sphere", "Ball-shaped habitat shell.  Strong, but gravity varies, and a bit unstable.", offset)) {
					NewPart("HabPartSphere");
				}
				r.y = r.yMax + 24;
				if (GUIUtils.Button(r, "Torus", "Donut-shaped habitat shell.  Very stable, but relatively short sight lines.", offset)) {
					NewPart("HabPartTorus");
				}
				r.y = r.yMax + 24;
				if (GUIUtils.Button(r, "Barbell", "A series of spheres connected by spokes.  A bit cramped, but stable and cheap.", offset)) {
					NewPart("HabPartBarbell");
				}
				break;


			// Structural components

			case Category.kStructure:
				if (GUIUtils.Button(r, "Box", "Basic structural component.  Lousy for living, but great for connecting other parts together.", offset)) {
					NewPart("HabPartBox");
				}
				r.y = r.yMax + 24;
				if (GUIUtils.Button(r, "Tube", "Basic structural component.  Good for hamsters, good for people too.", offset)) {
					NewPart("HabPartTube");
				}
				r.y = r.yMax + 24;
				if (GUIUtils.Button(r, "Bearing", "Place between two rotating parts so they can rotate at different speeds.", offset)) {
					NewPart("HabPartBearing");
				}
				r.y = r.yMax + 24;
				break;


			// Power components

			case Category.kPower:
				if (GUIUtils.Button(r, "Solar Panel", "Harvests clean, steady energy from the Sun.  Not for use at night.", offset)) {
					NewPart("HabPartSolarPanel");
				}
				r.y = r.yMax + 24;
				// The power plants appear only once the named project is complete, and r.y
				// advances only for a drawn button. With only "Fusion" done, the Fusion Plant sits
				// right below Solar Panel with no gap.
				if (GlobalGameState.HasProject("NukePower")) {
					if (GUIUtils.Button(r, "Nuclear Plant", "Need power?  Nuclear fission produces lots of it!", offset)) {
						NewPart("HabPartNukePlant");
					}
					r.y = r.yMax + 24;
				}
				if (GlobalGameState.HasProject("Fusion")) {
					if (GUIUtils.Button(r, "Fusion Plant", "Clean, nearly limitless energy where you need it, with no pesky radioactive waste.", offset)) {
						NewPart("HabPartFusionPlant");
					}
					r.y = r.yMax + 24;
				}
				if (GlobalGameState.HasProject("SSP")) {
					if (GUIUtils.Button(r, "Rectenna", "Receives energy from solar power satellites run by space power companies, as far out as Mars.", offset)) {
						NewPart("HabPartRectenna");
					}
					r.y = r.yMax + 24;
				}
				break;


			// Utility parts

			case Category.kUtility:
				if (GUIUtils.Button(r, "Mirror", "Reflect sunlight into your habitat windows! (Windows sold separately.)", offset)) {
					NewPart("HabPartMirror");
				}
				r.y = r.yMax + 24;
				if (GUIUtils.Button(r, "Comm Dish", "Connect your residents to the rest of the solar system with a nice big communications dish.", offset)) {
					NewPart("HabPartCommDish");
				}
				r.y = r.yMax + 24;
				if (GUIUtils.Button(r, "Radiator", "Radiates heat away from a toasty colony.  Stay cool!", offset)) {
					NewPart("HabPartRadiator");
				}
				r.y = r.yMax + 24;
				if (GUIUtils.Button(r, "Docking Ports", "Ensure that residents and visitors can reach your colony.  (Seriously.  You need one of these.)", offset)) {
					NewPart("HabPartDocks");
				}
				r.y = r.yMax + 24;
				break;
		}
	}


	// Add new part through the designer
	void NewPart(string type) {
		// The type name is passed through unchanged, so it must match a part type the designer
		// accepts.
		designer.AddNewPart( type );
	}
}
