/*
 * Wraps application calls as public one-argument methods so that events can call them: open a
 * link, save a screenshot, call a page script, or quit.
 */
using UnityEngine;

public class AppFunctions : MonoBehaviour
{
    public void OpenURL(string url)
    {
        Application.OpenURL(url);
    }
    
    public void CaptureScreenshot(string path)
    {
        // Null or empty falls back to a fixed file name.
        if (string.IsNullOrEmpty(path))
        {
            path = "Screenshot.png";
        }
        Application.CaptureScreenshot(path);
    }

    public void ExternalCall(string jsFunctionName)
    {
        Application.ExternalCall(jsFunctionName);
    }

    public void Quit()
    {
        Application.Quit();
    }
}
