/*
 * Orbits the manage scene's main camera around the colony. SetTargetObject names the object to
 * watch and backs the camera off far enough to see all of it; target, the point looked at, eases
 * toward that object's position. Dragging with the right mouse button (or Ctrl and the left one),
 * the camera-movement keys and the rotate-view keys turn the view around the target; the wheel
 * and the zoom keys move the camera in and out.
 */
using UnityEngine;

public class CameraControl : MonoBehaviour {
	public Vector3 target;				// the point the camera looks at
	public float yaw = 30;				// degrees around the vertical axis
	public float pitch = 20;			// degrees above the horizontal
	public float distance = 500;		// metres from target
	public float minDistance = 10;
	public float maxDistance = 200000;

	public float easeSpeed = 2;			// how quickly target follows the target object
	public float dragSpeed = 30;		// degrees per unit of mouse drag
	public float keySpeed = 90;			// degrees per second while a key is held
	public float zoomStep = 0.05f;		// fraction of the distance per unit of zoom

	GameObject targetObject;

	// Watch obj, far enough away to see all of it
	public void SetTargetObject(GameObject obj) {
		targetObject = obj;
		if (obj == null) {
			return;
		}
		Renderer[] renderers = obj.GetComponentsInChildren<Renderer>();
		if (renderers.Length == 0) {
			return;
		}
		Bounds bounds = renderers[0].bounds;
		foreach (Renderer r in renderers) {
			bounds.Encapsulate(r.bounds);
		}
		Camera cam = GetComponent<Camera>();
		float halfFov = (cam != null ? cam.fieldOfView : 60) * 0.5f * Mathf.Deg2Rad;
		float radius = bounds.extents.magnitude;
		if (radius > 0) {
			distance = Mathf.Clamp(radius / Mathf.Sin(halfFov), minDistance, maxDistance);
		}
	}

	void LateUpdate() {
		if (targetObject != null) {
			target = Vector3.Lerp(target, targetObject.transform.position, Mathf.Clamp01(easeSpeed * Time.deltaTime));
		}
		HandleInput();
		transform.rotation = Quaternion.Euler(pitch, yaw, 0);
		transform.position = target - transform.rotation * Vector3.forward * distance;
	}

	void HandleInput() {
		// Turn the view
		if (InputUtils.CamControlClick()) {
			Vector2 drag = InputUtils.GetMouseDrag();
			yaw += drag.x * dragSpeed;
			pitch -= drag.y * dragSpeed;
		}
		Vector2 camMove = InputUtils.GetCamMovement();
		yaw -= (camMove.x + InputUtils.GetRotateView()) * keySpeed * Time.deltaTime;
		pitch += camMove.y * keySpeed * Time.deltaTime;
		pitch = Mathf.Clamp(pitch, -85, 85);

		// Move in and out
		float zoom = InputUtils.GetCamZoom();
		if (zoom != 0) {
			distance = Mathf.Clamp(distance * Mathf.Clamp(1 - zoom * zoomStep, 0.5f, 1.5f), minDistance, maxDistance);
		}
	}
}
