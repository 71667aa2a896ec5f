/*
 * Each frame, when a DimensionMap is assigned, the camera control turns mouse and key input into a
 * map position, yaw, pitch and height. It then places the camera relative to the mapped world
 * point. showCompass is cleared first, set by the input handlers and read last by
 * UpdateCompassRose, so the compass fades in only on frames with movement or rotation. Input also
 * reports to Advisor which controls were used. During the first second of each minute, it also
 * reports each control that was left unused.
 */
using System;
using UnityEngine;

public class CityCamControl : MonoBehaviour
{
    public Vector2 mapPos;
    public float rotation;
    public DimensionMap dimensionMap;
    public Transform compassRose;
    public float height = 75;
    public float pitch = 35;
    public float compassDist = 10;

    public float panSpeed = 100;
    public float rotSpeed = 180;
    public float pitchSpeed = 60;
    public float zoomSpeed = 10;
    public float compassAlpha = 1;

    public float edgeScrollArea = 4;
    /// <summary>
    /// Set only by panning or rotation, not by pitch or zoom.
    /// </summary>
    bool showCompass;

    void Start()
    {
    }

    void Update()
    {
        if (dimensionMap == null)
        {
            return;
        }

        showCompass = false;

        HandleEdgeScrolling();
        HandleKeyInput();
        UpdatePosition();

        UpdateCompassRose();
    }

    private void HandleEdgeScrolling()
    {
        Vector2 direction = Vector2.zero;
        Vector2 mousePos = Input.mousePosition;
        // A pointer within edgeScrollArea pixels of the left edge pans +x and the right edge -x,
        // the same sign flip applied to key movement. A later check overrides an earlier one if
        // both hold.
        if (mousePos.x >= 0 && mousePos.x <= edgeScrollArea)
        {
            direction.x = 1;
        }
        if (mousePos.x <= Screen.width && mousePos.x >= Screen.width - edgeScrollArea)
        {
            direction.x = -1;
        }
        if (mousePos.y >= 0 && mousePos.y <= edgeScrollArea)
        {
            direction.y = -1;
        }
        if (mousePos.y <= Screen.height && mousePos.y >= Screen.height - edgeScrollArea)
        {
            direction.y = 1;
        }

        if (direction != Vector2.zero)
        {
            direction = MathUtils.Vector2Rotate(direction, rotation);
            // At panSpeed 100 and 60 fps this moves about 1.67 map units per frame. The result is
            // then passed through dimensionMap.Limit.
            mapPos += direction * panSpeed * Time.deltaTime;
            mapPos = dimensionMap.Limit(mapPos);
            showCompass = true;
        }
    }

    private void HandleKeyInput()
    {
        // True for every frame whose whole-second time is a multiple of 60. Time 120.4 gives true
        // and 121.0 gives false, so NeedToKnow can fire on many frames in that second.
        bool isTeachingTime = (int)Time.time % 60 == 0;

        float rotateView = InputUtils.GetRotateView();
        rotation += rotateView * rotSpeed * Time.deltaTime;
        if (rotateView != 0)
        {
            showCompass = true;
            Advisor.Demonstrated("cityRotateView");
        }
        else if (isTeachingTime)
        {
            Advisor.NeedToKnow("cityRotateView", 1);
        }

        Vector2 camMove = InputUtils.GetCamMovement();
        if (camMove != Vector2.zero)
        {
            // Negating x keeps key panning in the same direction as edge scrolling.
            camMove.x *= -1;
            camMove = MathUtils.Vector2Rotate(camMove, rotation);
            mapPos += camMove * panSpeed * Time.deltaTime;
            mapPos = dimensionMap.Limit(mapPos);
            showCompass = true;
            Advisor.Demonstrated("cityMoveCameraKeys");
        }
        else if (isTeachingTime)
        {
            Advisor.NeedToKnow("cityMoveCameraKeys", 1);
        }

        float pitchView = InputUtils.GetPitchView();
        // Pitch is kept within 10 to 80 degrees. At 79 with input 1, speed 60 and a 0.05 s frame,
        // the sum of 82 becomes 80.
        pitch = Mathf.Clamp(pitch + pitchView * pitchSpeed * Time.deltaTime, 10, 80);
        if (pitchView != 0)
        {
            Advisor.Demonstrated("cityPitchCamera");
        }
        else if (isTeachingTime)
        {
            Advisor.NeedToKnow("cityPitchCamera", 1);
        }

        float camZoom = InputUtils.GetCamZoom();
        // Zoom is not scaled by frame time, and positive input lowers the camera. At height 55
        // with input 1, the result of 45 is clamped up to 50.
        height = Mathf.Clamp(height - camZoom * zoomSpeed, 50, 500);
        if (camZoom != 0)
        {
            Advisor.Demonstrated("cityZoom");
        }
        else if (isTeachingTime)
        {
            Advisor.NeedToKnow("cityZoom", 1);
        }
    }

    private void UpdateCompassRose()
    {
        // The compass sits compassDist ahead along the camera's forward axis. It is turned toward
        // the horizontal direction of that point from the world origin.
        Vector3 forward = transform.TransformPoint(Vector3.forward * compassDist);
        compassRose.position = forward;
        compassRose.rotation = Quaternion.LookRotation(new Vector3(forward.x, 0, forward.z), Vector3.up);

        if (showCompass)
        {
            // Fades in at 4 per second, full within 0.25 s, and out at 0.75 per second, about 1.33
            // s.
            compassAlpha = Mathf.Clamp01(compassAlpha + Time.deltaTime * 4);
        }
        else
        {
            compassAlpha = Mathf.Clamp01(compassAlpha - Time.deltaTime * 0.75f);
        }
        // Reading material gives this renderer its own material instance, so the tint affects only
        // the compass.
        compassRose.GetComponent<Renderer>().material.color = new Color(1, 1, 1, compassAlpha);
    }

    void UpdatePosition()
    {
        Vector3 worldPos = dimensionMap.WorldPos(mapPos);
        // The horizontal vector toward the world Y axis serves as the local up. For worldPos (100,
        // 5, 0) and height 75, the camera ends at (25, 5, 0).
        Vector3 backward = new Vector3(-worldPos.x, 0, -worldPos.z);
        backward.Normalize();
        transform.position = worldPos + backward * height;
        // The base rotation points forward along world +Y with up toward the axis. Pitch and yaw
        // are then applied in that frame.
        transform.rotation = Quaternion.LookRotation(Vector3.up, backward) * Quaternion.Euler(pitch, rotation, 0);
    }
}
