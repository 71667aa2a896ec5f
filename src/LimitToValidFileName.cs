/*
 * Meant to run on each edit of the InputField on the same object, removing dots, forward slashes
 * and backslashes from its text.
 */
using UnityEngine;
using UnityEngine.UI;

/// Strips characters that are not allowed in a file name from the attached input field
public class LimitToValidFileName : MonoBehaviour {

	public void TextChanged() {
		InputField field = GetComponent<InputField>();
		string cleaned = field.text;
		cleaned = cleaned.Replace(".", string.Empty);
		cleaned = cleaned.Replace("/", string.Empty);
		cleaned = cleaned.Replace("\\", string.Empty);
		// Assigning only when something was stripped leaves an unchanged field untouched.
		if (cleaned != field.text) {
			field.text = cleaned;
		}
	}
}
