/*
 * Recolours every child Text whenever the attached Toggle flips, using colorWhenOn or
 * colorWhenOff.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleLabelColor : MonoBehaviour {
	Toggle toggle;
	bool wasOn;
	public Color colorWhenOn = new Color(102/255.0f, 1, 1, 1); // 0x66FFFFFF
	public Color colorWhenOff = new Color(102/255.0f, 204/255.0f, 1, 1); // 0x66CCFFFF
	// Use this for initialization
	void Start () {
		toggle = GetComponent<Toggle>();
		// Starting from the opposite state makes the first Update see a change and apply the right
		// colour at once.
		wasOn = !toggle.isOn;
	}
	
	// Update is called once per frame
	void Update () {
		if (toggle.isOn != wasOn) {
			foreach (Text text in transform.GetComponentsInChildren<Text>()) {
				text.color = (toggle.isOn) ? colorWhenOn : colorWhenOff;
			}
			wasOn = toggle.isOn;
		}
	}
}
