/*
 * Draws a centered box holding the message while visible is true, using the dialog skin; its OK
 * button sits 20 pixels in from the box's bottom-right corner and hides the box when clicked.
 */
using UnityEngine;

public class MessageBox : MonoBehaviour {
    public string message;
    public bool visible = false;

    public Vector2 size = new Vector2(400, 160);

    private void OnGUI() {
        if (!visible) return;

        GUI.skin = Skins.instance.dialog;

        Rect boxBounds = new Rect(Screen.width / 2 - size.x / 2, Screen.height / 2 - size.y / 2, size.x, size.y);
        GUI.Box(boxBounds, message);

        Rect okBounds = new Rect(boxBounds.xMax - 100, boxBounds.yMax - 50, 80, 30);
        if (GUI.Button(okBounds, "OK")) visible = false;
    }
}
