/*
 * Moves the object each frame by three named input axes, each scaled by its speed and frame time,
 * optionally along the object's own axes. The move goes through a CharacterController if there is
 * one, otherwise a Rigidbody, otherwise the transform.
 */
using UnityEngine;

public class InputMoveAxis : MonoBehaviour {
	public string xAxisInput = "Horizontal";
	public float xAxisSpeed = 1.0f;
	public string yAxisInput = "Vertical";
	public float yAxisSpeed = 1.0f;
	public string zAxisInput = "";
	public float zAxisSpeed = 1.0f;
	public bool localAxes = true;
	
	CharacterController charController;
	
	// Use this for initialization
	void Start () {
		charController = GetComponent<CharacterController>();
	}
	
	// Update is called once per frame
	void Update () {
		Vector3 axes;
		
		axes = new Vector3();
		
		// An empty axis name leaves that component at zero; z is empty by default, so only x and y
		// move the object.
		if (!string.IsNullOrEmpty(xAxisInput)) 
		{
			axes.x = Input.GetAxis(xAxisInput) * xAxisSpeed;
		}
		if (!string.IsNullOrEmpty(yAxisInput)) 
		{
			axes.y = Input.GetAxis(yAxisInput) * yAxisSpeed;
		}
		if (!string.IsNullOrEmpty(zAxisInput))
		{
			axes.z = Input.GetAxis(zAxisInput) * zAxisSpeed;
		}
		
		if (axes == Vector3.zero)
			return;
		
		Vector3 move = axes * Time.deltaTime;
		
		if (localAxes) {
			move = transform.TransformDirection(move);
		}
		
		if (charController != null) {
			charController.Move(move);
		} else if (GetComponent<Rigidbody>() != null) {
			GetComponent<Rigidbody>().MovePosition(GetComponent<Rigidbody>().position + move);
		} else {
			transform.position = transform.position + move;
		}
		
	}
}
