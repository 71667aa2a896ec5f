/*
 * Turns an icon each frame so its forward axis points away from the camera, using customCamera
 * when one is set and the main camera otherwise. When blink is on, it also hides the icon
 * periodically.
 */
using UnityEngine;

public class CityPartIcon : MonoBehaviour {

	public Camera customCamera;
	public bool blink = true;

	private Renderer renderer;

	private const float blinkPeriod = 2.0f;
	private const float blinkOn = 1.7f;

	private void Start () {
		renderer = GetComponent<Renderer> ();
	}
		
	private void Update () {
		Transform cameraTransform = customCamera ? customCamera.transform : Camera.main.transform;
		Vector3 camPos = cameraTransform.position;
		Vector3 iconPos = transform.position;
		transform.rotation = Quaternion.LookRotation (iconPos - camPos, cameraTransform.up);

		if (blink) {
			// The icon is visible for the first 1.7 s of every 2 s period and hidden for the
			// remaining 0.3 s.
			float t = Mathf.Repeat (Time.time, blinkPeriod);
			renderer.enabled = t < blinkOn;
		}
	}
}
