/*
 * Shows message centred on the screen for displayTime seconds after Show, fading it out. Update
 * counts timeLeft down and rebuilds curColorHex from color with a shrinking alpha. While time
 * remains, OnGUI draws the text on every GUI event, wrapped in a rich-text color tag.
 */
using UnityEngine;

/// <summary>
/// A message displayed on the screen for a brief period of time,
/// commonly used to communicate what's happening to the player.
/// </summary>
public class FeedbackMessage : MonoBehaviour
{
    public string message;
    public float displayTime = 1;
    public Color color = new Color(0.7f, 1, 1);

    // GUI implementation details
    public string curColorHex = "#FFFFFFFF";
    public float timeLeft = 0;

	// Update is called once per frame
	void Update()
    {
        if (timeLeft > 0)
        {
            timeLeft -= Time.deltaTime;
            // Once the count passes zero, the last colour is left unchanged, and OnGUI stops
            // drawing.
            if (timeLeft > 0.0f)
            {
                // fade out in last portion of the lifespan
                int r = (int)(color.r * 255);
                int g = (int)(color.g * 255);
                int b = (int)(color.b * 255);
                // The 0.2 power keeps alpha high until near the end: with half the time left it is
                // about 0.87, and with a tenth left about 0.63.
                float alphaScale = Mathf.Pow(timeLeft / displayTime, 0.2f);
                int a = (int)(alphaScale * 255);
                // Each channel becomes two lowercase hex digits; for example, 0.7 × 255 = 178
                // gives b2.
                curColorHex = string.Format("#{0:x2}{1:x2}{2:x2}{3:x2}", r, g, b, a);
            }
        }
    }

    /// <summary>
    /// I couldn't get this to work with Unity 4.6's new GUI elements, so custom GUI it is.
    /// </summary>
    void OnGUI()
    {
        if (timeLeft <= 0)
            return;

        GUI.skin = Skins.instance.dialog;
        GUIStyle labelStyle = GUI.skin.FindStyle("label");
        GUIContent label = new GUIContent(string.Format("<color={0}>{1}</color>",
            curColorHex, message.Replace("\\n", "\n")));
        Vector2 size = labelStyle.CalcSize(label);
        // Centred by taking half the leftover screen space on each axis.
        Rect r = new Rect(
            (Screen.width - size.x) * 0.5f,
            (Screen.height - size.y) * 0.5f,
            size.x, size.y
        );
        GUI.Label(r, label);
    }

    public void Show()
    {
        // Calling Show again while a message is showing restarts the full display time.
        timeLeft = displayTime;
    }
}
