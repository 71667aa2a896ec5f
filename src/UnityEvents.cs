/*
 * Event types that take one argument, used across these components, such as StringEvent in
 * FormatText and FloatEvent in LoadScene. None of them adds anything to its UnityEvent base.
 */
using UnityEngine;
using UnityEngine.Events;

#region UnityEvents with parameters of different types
// Declaring these events at file scope with the [Serializable] attribute makes them appear in the Inspector.
// There's no way to declare this inline as a generic of UnityEvent, apparently, so declare it new class-derived type each time.
[System.Serializable]
public class StringEvent : UnityEvent<string> { }
[System.Serializable]
public class FloatEvent : UnityEvent<float> { }
[System.Serializable]
public class IntEvent : UnityEvent<int> { }
[System.Serializable]
public class BoolEvent : UnityEvent<bool> { }
[System.Serializable]
public class GameObjectEvent : UnityEvent<GameObject> { }
#endregion
