/*
 * Turns a bool into one of two events: true invokes invokeIfTrue and false invokes invokeIfFalse,
 * so one bool-valued event can lead to two different actions.
 */
using UnityEngine;
using UnityEngine.Events;

public class TrueOrFalseRelay : MonoBehaviour {
    public UnityEvent invokeIfTrue;
    public UnityEvent invokeIfFalse;
	
    // Invoke a UnityEvent depending on the value passed to this function
    public void InvokeTrueOrFalse(bool condition)
    {
        if (condition)
        {
            invokeIfTrue.Invoke();
        }
        else
        {
            invokeIfFalse.Invoke();
        }
    }
}
