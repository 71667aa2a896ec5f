using UnityEngine;

public class QuitButton : MonoBehaviour {
	
	public bool confirmDialog;
	
	public string title = "Quit";
	public Vector2 size1 = new Vector2(60, 34);
	public Vector2 size2 = new Vector2(400, 160);

	void OnGUI () {
		GUI.skin = Skins.instance.dialog;

		if (confirmDialog) {
			
			GUI.depth = -100;

			Rect r = new Rect(Screen.width/2 - (size2.x/2), (Screen.height/2) - (size2.y), size2.x, size2.y);

			GUI.Box(r, "Are you sure you want to quit?");

			Rect r2 = new Rect(r.xMax - 80- 20, r.yMax - 30-20, 80, 30);
			
			if (GUI.Button(r2, "Quit")) {
				
				Debug.Log("Quitting");
				
				Application.Quit();
			} 
			Rect r3 = new Rect(r.xMax - size2.x  + 20, r.yMax - 30-20, 80, 30);
			if (GUI.Button(r3, "Cancel")) {
				confirmDialog = false;
			}
		} else {
			
			Rect r1 = new Rect(5, 5, size1.x, size1.y);
			
			if (GUI.Button(r1, title)) {
				
				confirmDialog = true;
				
			}
		}
	}
}
