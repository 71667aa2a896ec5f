/*
 * Moves the object at a constant velocity while switched on, through a CharacterController, else a
 * Rigidbody, else the transform.
 */
using UnityEngine;

public class MoveSteady : MonoBehaviour
{
	public ActionTrigger onTrigger;
	public ActionTrigger offTrigger;
	public Vector3 velocity = new Vector3(1, 0, 0);
	public bool localAxes = true;

	private CharacterController charController;
	private bool moving;


	void Start()
	{
		this.charController = GetComponent<CharacterController>();
	}
	
	void Update()
	{
		// The on trigger is checked last, so if both fire in one frame the object moves.
		if (this.offTrigger.IsTriggered(this.gameObject))
			this.moving = false;
		if (this.onTrigger.IsTriggered(this.gameObject))
			this.moving = true;
		
		if (!this.moving)
			return;
		// Scaling by deltaTime makes velocity units per second, and localAxes turns it to follow
		// the object's rotation.
		Vector3 diff = this.velocity * Time.deltaTime;
		if (this.localAxes)
			diff = this.transform.TransformDirection(diff);
		if (this.charController != null)
		{
			this.charController.Move(diff);
		}
		else if (GetComponent<Rigidbody>() != null)
		{
			GetComponent<Rigidbody>().MovePosition(GetComponent<Rigidbody>().position + diff);
		}
		else
		{
			this.transform.position += diff;
		}
	}

}
