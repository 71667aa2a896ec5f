/*
 * Spins this object about its local Y axis by rotateSpeed degrees per second, independent of frame
 * rate.
 */
using UnityEngine;

public class Rotate : MonoBehaviour {

	public float rotateSpeed = 0.1f;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

		this.transform.Rotate (new Vector3 (0.0f, this.rotateSpeed * Time.deltaTime, 0.0f));
	}
}
