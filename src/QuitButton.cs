/*
 * Draws a Quit button in the top-left corner and, once it is pressed, a confirmation box with Quit
 * and Cancel buttons in its place.
 */
using UnityEngine;

public class QuitButton : MonoBehaviour {
	
	public bool confirmDialog;
	
	public string title = "Quit";
	public Vector2 size1 = new Vector2(60, 34);
	public Vector2 size2 = new Vector2(400, 160);

	void OnGUI () {
		GUI.skin = Skins.instance.dialog;

		if (confirmDialog) {
			
			// A depth of -100 draws the dialog above OnGUI scripts that have a higher depth.
			GUI.depth = -100;

			// The box is centred across the screen, with its bottom edge at the screen's vertical
			// middle.
			Rect r = new Rect(Screen.width/2 - (size2.x/2), (Screen.height/2) - (size2.y), size2.x, size2.y);

			GUI.Box(r, "Are you sure you want to quit?");

			Rect quitRect = new Rect(r.xMax - 80- 20, r.yMax - 30-20, 80, 30);
			
			if (GUI.Button(quitRect, "Quit")) {
				
				Debug.Log("Quitting");
				
				Application.Quit();
			} 
			Rect cancelRect = new Rect(r.xMax - size2.x  + 20, r.yMax - 30-20, 80, 30);
			if (GUI.Button(cancelRect, "Cancel")) {
				confirmDialog = false;
			}
		} else {
			
			Rect buttonRect = new Rect(5, 5, size1.x, size1.y);
			
			if (GUI.Button(buttonRect, title)) {
				
				confirmDialog = true;
				
			}
		}
	}
}
