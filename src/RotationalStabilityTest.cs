/*
 * Spins the Rigidbody at 5 radians per second about y, logs its inertia tensor, and adds a random
 * torque of size 100 each time Poke is clicked.
 */
using UnityEngine;

public class RotationalStabilityTest : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		GetComponent<Rigidbody>().angularVelocity = new Vector3(0, 5, 0);
		Debug.Log("Inertia tensor: "+GetComponent<Rigidbody>().inertiaTensor);
	}
	
	void OnGUI() {
	    if (GUI.Button (new Rect (10,10,80,20), "Poke"))
	    {
			GetComponent<Rigidbody>().AddTorque(Random.onUnitSphere * 100);
	    }
	}
}
