/*
 * Renders the attached camera into an offscreen texture at a fixed size when space is pressed,
 * then writes the image as a PNG. The size is set by imageWidth and imageHeight, not by the
 * screen. It can keep an alpha channel for transparent icons.
 */
using UnityEngine;
using System.IO;

public class IconMaker : MonoBehaviour
{
	public bool transparent = false;
	public string fileName = "ButtonIcon.png";
	public int imageWidth = 128;
	public int imageHeight = 96;

	// Use this for initialization
	void Start()
	{
		Debug.Log("Press spacebar to capture image.");
	}

	// Update is called once per frame
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Space))
			Capture("/Users/exampleuser/DailyPurge/" + fileName);
	}

	private void Capture(string path)
	{
		// get exact resolution we want, ignoring the screensize
		int resWidth = imageWidth;
		int resHeight = imageHeight;

		Debug.Log("camera.aspect: " + GetComponent<Camera>().aspect);
		Camera cam = GetComponent<Camera>();
		RenderTexture rt;
		if (transparent)
		{
			cam.backgroundColor = Color.clear;
			cam.clearFlags = CameraClearFlags.Color;
			rt = new RenderTexture(resWidth, resHeight, 32);
		}
		else
		{
			cam.clearFlags = CameraClearFlags.Color;
			rt = new RenderTexture(resWidth, resHeight, 24);
		}

		cam.targetTexture = rt;
		cam.Render();
		// ReadPixels copies from the active RenderTexture, so the render target has to be made
		// active before the read.
		RenderTexture.active = rt;

		// ARGB32 keeps the alpha channel, which holds the clear background in transparent mode.
		// RGB24 drops it.
		Texture2D screenshot = new Texture2D(resWidth, resHeight, (transparent ? TextureFormat.ARGB32 : TextureFormat.RGB24), false);

		screenshot.ReadPixels(new Rect(0, 0, resWidth, resHeight), 0, 0);

		// undo changes to the rendering camera
		RenderTexture.active = null;
		cam.targetTexture = null;
		Destroy(rt);

		// encode to PNG and save
		byte[] bytes = screenshot.EncodeToPNG();
		Destroy(screenshot);
		File.WriteAllBytes(path, bytes);

		Debug.Log("Wrote " + bytes.Length + " bytes PNG file to: " + path);

		cam.clearFlags = CameraClearFlags.Color;
	}
}
