/*
 * Watches keys each frame and maps them to events: every element pairs a key with an event for its
 * press and an event for its release.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

public class KeyTrigger : MonoBehaviour
{
    [Tooltip("List of key/event combinations.")]
    public List<Element> elements = new List<Element>(1);

    [System.Serializable]
    public class Element
    {
        [Tooltip("Key this event is triggered by.")]
        public KeyCode keyCode;
        [Tooltip("Event to fire when the key is pressed.")]
        public UnityEvent keyDownEvent;
        [Tooltip("Event to fire when the key is released.")]
        public UnityEvent keyUpEvent;
    }

	void Update()
	{
        // Each element is checked on its own, so two elements with the same key both fire.
        foreach (Element e in elements)
        {
            if (Input.GetKeyDown(e.keyCode))
            {
                e.keyDownEvent.Invoke();
            }
            if (Input.GetKeyUp(e.keyCode))
            {
                e.keyUpEvent.Invoke();
            }
        }
	}
}
