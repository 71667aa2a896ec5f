using UnityEngine;

/// <summary>
/// Rotates the object each frame by Euler angles read from three named input axes, each scaled by
/// its speed and frame time.
/// </summary>
public class InputRotate : MonoBehaviour {
	public string xAxisInput = "Horizontal";
	public float xAxisSpeed = 1;
	public string yAxisInput = "Vertical";
	public float yAxisSpeed = 1;
	public string zAxisInput = "";
	public float zAxisSpeed = 1;
	public bool localAxes = true;
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		Vector3 axes;
		
		axes = new Vector3();
		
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
		
		Vector3 rot = axes * Time.deltaTime;
		
		// Local axes turn the object around its own axes, otherwise around world axes; for
		// example, an axis at 1 with speed 90 turns 90 degrees per second.
		if (localAxes) {
			transform.Rotate(rot);
		} else {
			transform.Rotate(rot, Space.World);
		}

	}
}
