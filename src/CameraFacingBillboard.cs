/*
 * Turns this object every frame to face a camera, the main camera unless one is assigned,
 * optionally keeping its own up axis.
 */
using UnityEngine;

public class CameraFacingBillboard : MonoBehaviour
{
    public Camera m_Camera;
    public bool keepLocalUp;

    void Start()
    {
        if (m_Camera == null)
        {
            m_Camera = Camera.main;
        }
    }

    void Update()
    {
        if (keepLocalUp)
        {
            transform.LookAt(m_Camera.transform.position, transform.up);
        }
        else
        {
            transform.LookAt(m_Camera.transform.position);
        }

        // LookAt aims local +Z at the camera, so this half turn leaves local -Z facing it instead.
        transform.Rotate(0f, 180f, 0f);
    }
}
