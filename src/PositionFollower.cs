using UnityEngine;

// Basically just follow one transform in space, for cases where parenting
// one transform under another doesn't work for some reason.  Typically
// a gameobject with this behavior should also include an autohiding script
// to prevent horrible hoverboard-like effects when its target transform
// is disappearing.
public class PositionFollower : MonoBehaviour {
	public Transform target;

	public void UpdateNow() {
		transform.position = target.position;
	}
}
