/*
 * Sticks the object into whatever it touches: it stops MoveSteady, removes the Rigidbody, turns
 * off its own collider and parents itself to the other object so it follows it from then on.
 */
using UnityEngine;

public class EmbedOnCollision : MonoBehaviour
{
	void OnCollisionEnter(Collision collision) {
		this.Log("embedding OnCollisionEnter");
		GameObject otherObj = collision.gameObject;
		
		// Disable any further movement
		MoveSteady mover = transform.GetComponent<MoveSteady>();
		if (mover) {
			mover.enabled = false;
		}

		// Drop physics and stick to the other object
		Destroy(transform.GetComponent<Rigidbody>());
		// With this collider off, no further collision or trigger messages reach it, so embedding
		// happens once.
		transform.GetComponent<Collider>().enabled = false;
		transform.parent = otherObj.transform;
	}

	void OnTriggerEnter(Collider collider) {
		this.Log("embedding OnTriggerEnter");
		GameObject otherObj = collider.gameObject;
		if (otherObj == this.gameObject) {
			return;
		}
		
		// Disable any further movement
		MoveSteady mover = transform.GetComponent<MoveSteady>();
		if (mover) {
			mover.enabled = false;
		}

		// Drop physics and stick to the other object
		Destroy(transform.GetComponent<Rigidbody>());
		transform.GetComponent<Collider>().enabled = false;
		transform.parent = otherObj.transform;
	}
}
