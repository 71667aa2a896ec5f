/*
 * Fires onEnabled or onDisabled whenever this component or its object becomes active or inactive,
 * including when it first starts active.
 */
using UnityEngine;
using UnityEngine.Events;

public class EnableDisableTrigger : MonoBehaviour {
    public UnityEvent onEnabled;
    public UnityEvent onDisabled;

    void OnEnable()
    {
        if (onEnabled != null)
            onEnabled.Invoke();
    }

    void OnDisable()
    {
        if (onDisabled != null)
            onDisabled.Invoke();
    }
}
