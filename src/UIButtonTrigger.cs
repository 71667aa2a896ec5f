/*
 * Turns pointer events into button feedback. Hover, normal and press events change the look, and
 * onClick fires only when a press that began on this object is released while the pointer is still
 * over it.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class UIButtonTrigger : MonoBehaviour,
    IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{
    public UnityEvent showHover;
    public UnityEvent showNormal;
    public UnityEvent showPress;
    public UnityEvent onClick;

    /// <summary>
    /// Set by a press on this object and cleared on release, so moving back over the object during
    /// a press shows the pressed look again.
    /// </summary>
    bool tracking = false;
    bool inBounds = false;

    public void OnPointerEnter(PointerEventData eventData)
    {
        inBounds = true;
        if (tracking)
        {
            showPress.Invoke();
        }
        else
        {
            showHover.Invoke();
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        inBounds = false;
        showNormal.Invoke();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        tracking = true;
        inBounds = true;
        showPress.Invoke();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // A release after the pointer has left, or without a press here, only resets the state and
        // gives no click.
        if (!tracking || !inBounds)
        {
            tracking = false;
            inBounds = false;
            return;
        }

        showNormal.Invoke();
        if (inBounds)
        {
            showHover.Invoke();
        }
        onClick.Invoke();

        tracking = false;
        inBounds = false;
    }
}
