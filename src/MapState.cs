/*
 * Represents one map view whose camera position and orthographic size are eased in over
 * transitionTime. Begin snapshots the current camera, marks the state as transitioning on and
 * tells the parent MapManager, which ends whichever other state was active. Update drives the
 * transition each frame. objectsVisible are shown only when the camera arrives and are hidden as
 * soon as End is called.
 */
using UnityEngine;

[ExecuteInEditMode]
public class MapState : MonoBehaviour
{
	public enum State {Off, TransitioningOn, On, TransitioningOff};
	
	public float cameraSize = 5.0f;
	public float transitionTime = 3.0f;
	
	public string description;
	public Vector3 cameraPosition;
	public GameObject[] objectsVisible;
	
	public State state;
	private float startTime;
	private Vector3 startCamPos;
	private float startCamSize;
	
	private MapManager manager;

	void Start()
	{
		manager = GetComponentInParent<MapManager>();
		if (state == State.On)
			ActivateImmediately();
		else
			ShowObjects(objectsVisible, false);
	}
	
	void Update()
	{
		if (state == State.TransitioningOn)
		{
			// With a transitionTime of 3 and 0.75 s elapsed, progress is 0.25 and SmoothStep gives
			// 0.15625, so the camera starts slowly. SmoothStep clamps the value, so overshooting
			// frames land exactly on the target.
			float progress = (Time.time - startTime) / transitionTime;
			float easedProgress = Mathf.SmoothStep(0,1, progress);
			
			Camera.main.transform.position = Vector3.Lerp(startCamPos, cameraPosition, easedProgress);
			Camera.main.orthographicSize = Mathf.Lerp(startCamSize, cameraSize, easedProgress);
			
			if (progress >= 1)
			{
				ShowObjects(objectsVisible);
				state = State.On;
			}
		}
		else if (state == State.TransitioningOff)
		{
			float progress = (Time.time - startTime) / transitionTime;
			
			if (progress >= 1)
				state = State.Off;
		}
	}
	
	public void Begin()
	{
		startTime = Time.time;
		startCamPos = Camera.main.transform.position;
		startCamSize = Camera.main.orthographicSize;
		state = State.TransitioningOn;

		if (manager != null)
			manager.NoteBegan(this);
	}
	
	[ContextMenu("Activate")]
	public void ActivateImmediately()
	{
		Begin();
		// Backdating the start by more than transitionTime makes the Update call below see
		// progress above 1, which snaps the camera to its target and shows the objects in a single
		// step.
		startTime =  Time.time - transitionTime - 1;
		Update();
	}
	
	[ContextMenu("Define From Current State")]
	public void DefineFromCurrentState()
	{
		cameraPosition = Camera.main.transform.position;
		cameraSize = Camera.main.orthographicSize;
	}
	
	public void End()
	{
		startTime = Time.time;
		state = State.TransitioningOff;
		// Objects disappear at the start of the off transition, while the incoming state shows its
		// own objects only when it finishes, so the two sets never appear together.
		ShowObjects(objectsVisible, false);
	}
	
	private void ShowObjects(GameObject[] objects, bool showEm = true)
	{
		foreach (var obj in objects)
			obj.SetActive(showEm);
	}
}
