/*
 * Renders poses of this object's Animation into one PNG sprite sheet. Start stops the animation,
 * allocates a sheet with one row per FrameDef and one column per angle, then starts a coroutine.
 * For each FrameDef the coroutine freezes the named clip, spins the object about Y in equal steps,
 * renders the main camera into a temporary render texture and copies it into that cell. Frames are
 * skipped between steps so each change shows up in the next render, and the finished sheet is
 * written to disk last.
 */
using System.Collections;
using UnityEngine;

public class CharSpriteMaker : MonoBehaviour
{
    public string fileName = "Sprite.png";
    public int frameWidth = 64;
    public int frameHeight = 128;
    public int angles = 8;
    public FrameDef[] frames;

    int rows { get { return frames.Length; } }
    int columns { get { return angles; } }

    Animation anim;
    Texture2D outputImage;

    void Start()
    {
        anim = GetComponent<Animation>();
        if (anim == null)
        {
            Debug.LogError("Unable to find Animation", this);
            return;
        }
        anim.Stop();

        // With the default 64x128 cells, 8 angles and three FrameDefs, the sheet is 512x384.
        outputImage = new Texture2D(frameWidth * columns, frameHeight * rows, TextureFormat.ARGB32, false);

        StartCoroutine(Process());
    }

    void Update()
    {
    }

    IEnumerator Process()
    {
        yield return null; // skip the initial frame, allowing animator to start

        for (int frameNum = 0; frameNum < frames.Length; frameNum++)
        {
            SetPose(frames[frameNum].animation, frames[frameNum].fraction);

            int col = 0;
            // The step uses integer division, so 8 angles gives 45 and rotations 0, 45, ..., 315.
            for (int rot = 0; rot < 360; rot += 360 / angles)
            {
                transform.rotation = Quaternion.Euler(0, rot, 0);
                yield return null; // skip a frame for transform to apply
                // Texture rows count up from the bottom, so frame 0 fills the bottom row. For
                // example, frame 2 at column 3 lands at x 192, y 256.
                Capture(col++ * frameWidth, frameNum * frameHeight);
                yield return null; // skip a frame for the capture to occur
            }
        }

        SaveToFile("/Users/talvalio/DailyPurge/" + fileName);
    }

    void SetPose(string clipName, float fraction)
    {
        AnimationState state = anim[clipName];
        // Speed 0 holds the clip at one time, so fraction 0.5 of a 2 s clip freezes it at 1 s.
        state.time = fraction * state.length;
        state.speed = 0;
        anim.Play(clipName);
    }

    void Capture(int x, int y)
    {
        int frameWidth = this.frameWidth;
        int frameHeight = this.frameHeight;
        Camera cam = Camera.main;
        cam.backgroundColor = Color.clear;
        cam.clearFlags = CameraClearFlags.Color;
        RenderTexture rt = new RenderTexture(frameWidth, frameHeight, 32);
        cam.targetTexture = rt;
        cam.Render();

        // ReadPixels reads from whichever render texture is active. It copies the cell-sized block
        // at the bottom-left of rt to (x, y) in the sheet.
        RenderTexture.active = rt;
        outputImage.ReadPixels(new Rect(0.0f, 0.0f, frameWidth, frameHeight), x, y);
        RenderTexture.active = null;

        cam.targetTexture = null;
        Destroy(rt);
        cam.clearFlags = CameraClearFlags.Color;
    }

    void SaveToFile(string path)
    {
        byte[] fileContents = outputImage.EncodeToPNG();
        System.IO.File.WriteAllBytes(path, fileContents);

        Debug.Log("Wrote " + fileContents.Length + " bytes PNG file to: " + path);
    }

    /// <summary>
    /// Names a clip and a position within it as a fraction of its length.
    /// </summary>
    [System.Serializable]
    public struct FrameDef
    {
        public string animation;
        public float fraction;
    }
}
