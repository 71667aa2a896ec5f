/*
 * A uGUI button drawn as a sprite with a child Text. Disable makes it ignore clicks and dims its
 * label; Enable restores both.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpriteTextButton : MonoBehaviour {
	public Color enabledColor = Color.white;
	public Color disabledColor = Color.gray;

	public void Enable() {
		SetEnabled(true);
	}

	public void Disable() {
		SetEnabled(false);
	}

	void SetEnabled(bool on) {
		Button button = GetComponent<Button>();
		if (button != null) {
			button.interactable = on;
		}
		Text label = GetComponentInChildren<Text>();
		if (label != null) {
			label.color = on ? enabledColor : disabledColor;
		}
	}
}
