/*
 * Each frame pulls the object back, along the chosen axes, to the position saved at Start or by
 * ResetLockPos. It moves through a CharacterController, else a Rigidbody, else the transform.
 */
using UnityEngine;

public class LockAxis : MonoBehaviour
{
	public bool lockX = true;
	public bool lockY;
	public bool lockZ;

	private Vector3 lockPos;
	private CharacterController charController;


	public void ResetLockPos()
	{
		this.lockPos = this.transform.position;
	}


	void Start()
	{
		this.charController = GetComponent<CharacterController>();
		this.ResetLockPos();
	}

	void Update()
	{
		// Unlocked axes are zeroed so that movement along them is left alone.
		Vector3 diff = this.lockPos - transform.position;
		if (!this.lockX)
			diff.x = 0;
		if (!this.lockY)
			diff.y = 0;
		if (!this.lockZ)
			diff.z = 0;
		if (diff == Vector3.zero)
			return;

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
