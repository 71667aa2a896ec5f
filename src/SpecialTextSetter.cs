/*
 * Fills the attached UI Text once at start with the text chosen by setTextTo; for now that is only
 * the version string.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class SpecialTextSetter : MonoBehaviour {
	public enum SpecialText {
		VersionString
	};

	public SpecialText setTextTo;
	
	// Use this for initialization
	void Start () {
		UpdateNow();
	}

	public void UpdateNow() {
		// A SpecialText value with no case leaves the Text set to null.
		string theText = null;
		switch (setTextTo) {
		case SpecialText.VersionString:
			theText = Constants.VersionString(); break;
		}
		GetComponent<Text>().text = theText;
	}
}
