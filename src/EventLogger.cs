/*
 * Writes a given string to the Unity console, so that events can call it.
 */
using UnityEngine;

public class EventLogger : MonoBehaviour
{
    public void Log(string msg)
    {
        Debug.Log(msg);
    }
}
