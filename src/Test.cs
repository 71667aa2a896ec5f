/*
 * Billboards the object each frame: it takes the x tilt that points toward the main camera and
 * keeps its own y and z rotation.
 */
using UnityEngine;

public class Test : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// see http://answers.unity3d.com/questions/439902/billboard-effect.html
		Quaternion camRotation = Quaternion.LookRotation(transform.position - Camera.main.transform.position, Vector3.up);
		Vector3 euler = transform.eulerAngles;
		transform.rotation = Quaternion.Euler(camRotation.eulerAngles.x, euler.y, euler.z);
	}
}
