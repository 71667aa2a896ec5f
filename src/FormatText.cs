/*
 * Formats an int or string through the format pattern, then sends the result to a Text on the same
 * object and to textChanged listeners.
 */
using UnityEngine;
using UnityEngine.UI;

public class FormatText : MonoBehaviour
{
    public StringEvent textChanged;
    /// <summary>
    /// The value fills slot {0}; for example, "Score: {0}" with SetInt(5) gives "Score: 5".
    /// </summary>
    public string format = "{0}";

    public void SetInt(int value)
    {
        ApplyText(string.Format(format, value));
    }

    public void SetString(string value)
    {
        ApplyText(string.Format(format, value));
    }

    void ApplyText(string text)
    {
        // If we have a Text attached to the same GameObject, assign the text to that.
        Text t = GetComponent<Text>();
        if (t != null)
            t.text = text;
        // If any UnityEvents were assigned, invoke them with the resulting text
        if (textChanged != null)
            textChanged.Invoke(text);
    }
}
