/*
 * Moves a walking figure along a list of map points and shows an animated sprite picked from eight
 * view angles. Create builds the object, randomizes its look, speed and side offset, and loads the
 * shared sprite table once. The caller assigns path before Start runs, and Start aims at the
 * second point. Update walks point to point and destroys the object at the end, while LateUpdate
 * advances the animation frame, faces the camera and picks the sprite for the current angle.
 */
using System.Collections.Generic;
using UnityEngine;

public class CityDweller : MonoBehaviour
{
    public const int kNumAngles = 8;
    public const float kStandardScale = 1.2f;
    [Tooltip("What the actual sprite should turn to face as much as possible (e.g. the camera)")]
    public Transform facingTarget;
    [Tooltip("Which way our virtual character is heading")]
    public Vector3 heading;
    [Tooltip("Animation rate")]
    public float framesPerSec = 4;
    [Tooltip("First frame of our animation loop")]
    public int baseFrameNum;
    [Tooltip("Movement speed")]
    public float moveSpeed = 1;
    [Tooltip("How much they walk right of center (meters)")]
    public float rightOfCenter = 0.75f;

    Vector2 mapPos;
    public List<Vector2> path;
    Vector3 up;
    SpriteRenderer spriteRenderer;
    /// <summary>
    /// Shared by all dwellers and indexed as baseFrameNum + angle * 4 + frame.
    /// </summary>
    static Sprite[] sprites;
    int animFrameNum;
    float nextFrameTime;
    int qtyAnimFrames = 4;
    int nextPathPt = 1;
    int pathDirection = 1; // starts at 0, moving forward

    void Start()
    {
        // Needs a path of at least two points, since it reads path[1].
        mapPos = path[0];
        heading = ( CityGlobals.instance.MapToGroundPoint(path[1], 0f)-transform.position ).normalized;
    }

    void Update()
    {
        if (path != null)
        {
            // Exact equality holds because MoveTowards returns the target itself once it is within
            // one step.
            if (mapPos == path[nextPathPt])
            {
                // Reaching the last index in the travel direction removes the dweller, which also
                // lowers the manager's live count.
                if (nextPathPt == (pathDirection>0 ? path.Count-1 : 0))
                {
                    Destroy(gameObject);
                    return;
                }
                nextPathPt += pathDirection;
                heading = ( CityGlobals.instance.MapToGroundPoint(path[nextPathPt], 0f)-transform.position ).normalized;
            }
            mapPos = Vector2.MoveTowards(mapPos, path[nextPathPt], moveSpeed * Time.deltaTime);
            UpdatePosition();
        }
    }

    void LateUpdate()
    {
        if (Time.time > nextFrameTime)
        {
            // Frames cycle 0 to 3. At 4 fps the deadline moves by 0.25 s, but only one frame per
            // call, so after a stall the animation catches up over several frames.
            animFrameNum = (animFrameNum + 1) % qtyAnimFrames;
            nextFrameTime += 1f / framesPerSec;
        }
        if (facingTarget == null)
        {
            return;
        }
        Vector3 toCam = facingTarget.position - transform.position;
        // Flattened onto the ground plane so the tilt below is the only lean.
        toCam = Vector3.ProjectOnPlane(toCam, up);
        Quaternion lookRot = Quaternion.LookRotation(-toCam, up);
        Quaternion heightTilt = Quaternion.Euler(45, 0, 0);
        transform.rotation = lookRot * heightTilt;
        float relativeHeading = VectorExtensions.SignedAngleTo(heading, toCam, up);
        // A relativeHeading of 0 gives (4 + 4) % 8 = 0, 90 gives 6 and -180 gives 4.
        int angleIndex = (Mathf.RoundToInt((180 - relativeHeading) / 45) + 4) % kNumAngles;
        // Each look has 32 sprites, 8 angles of 4 frames. Base 64, angle 6 and frame 2 give sprite
        // 90.
        spriteRenderer.sprite = sprites[baseFrameNum + angleIndex * qtyAnimFrames + animFrameNum];
    }

    public static CityDweller Create(Vector2 mapPos)
    {
        GameObject gobj = new GameObject();
        gobj.name = "City Dweller";
        gobj.transform.localScale = Vector3.one * kStandardScale;
        CityDweller cityDweller = gobj.AddComponent<CityDweller>();
        cityDweller.mapPos = mapPos;
        cityDweller.facingTarget = Camera.main.transform;
        // Start later replaces heading with the direction to path[1].
        cityDweller.heading = Vector3.Cross(cityDweller.up, UnityEngine.Random.onUnitSphere);
        cityDweller.baseFrameNum = 32 * UnityEngine.Random.Range(0, 16); // 0, 32, ..., 480
        cityDweller.animFrameNum = UnityEngine.Random.Range(0, cityDweller.qtyAnimFrames);
        cityDweller.moveSpeed = UnityEngine.Random.Range(.8f, 1.1f);
        cityDweller.rightOfCenter = UnityEngine.Random.Range(.25f, 1.25f);
        cityDweller.UpdatePosition();
        cityDweller.spriteRenderer = gobj.AddComponent<SpriteRenderer>();
        if (sprites == null)
        {
            sprites = Resources.LoadAll<Sprite>("CityDwellerSprites");
            if (sprites == null)
            {
                Debug.LogError("Unable to find CityDwellerSprites");
            }
        }
        cityDweller.spriteRenderer.sprite = sprites[0]; // placeholder initial state
        // The random first deadline keeps dwellers from changing frames in step.
        cityDweller.nextFrameTime = Time.time + UnityEngine.Random.Range(0, 1f / cityDweller.framesPerSec); // time for first advance
        return cityDweller;
    }

    void UpdatePosition()
    {
        // The right vector uses the up from the previous call, and up is then refreshed for this
        // position.
        Vector3 groundPt = CityGlobals.instance.MapToGroundPoint(mapPos, 1.5f); // 1.5 measures from "foot" of building blueprint
        Vector3 right = Vector3.Cross(up, heading);
        transform.position = groundPt + right * rightOfCenter;
        // Up is the horizontal direction from the ground point toward the world Y axis.
        up = new Vector3(-groundPt.x, 0, -groundPt.z).normalized;
    }
}
