/*
 * Integrates velocity from radial gravity, rotor thrust and drag in LateUpdate, after the model's
 * controls have stepped in Update. It then clamps the position to maxRadius and yaws by the turn
 * control.
 */
using UnityEngine;

public class PoliceCarMotion : MonoBehaviour {

	public float maxRadius;

	PoliceCarModel model;

	public Vector3 velocity;
	public Vector3 gravity   = Vector3.down;

	public float maxThrust = 2f;

	public float turnRate = 180f;

	public float drag = 0.001f;

	// Use this for initialization
	void Start () {
		model = GetComponentInChildren<PoliceCarModel>();
	}
	
	// Update is called once per frame
	void LateUpdate () {
		var cityGlobals = CityGlobals.instance;
		if (cityGlobals != null) {
			// Gravity points outward from the y axis with magnitude GAtRadius at the car's radius;
			// without CityGlobals the serialized vector is kept.
			gravity = new Vector3(transform.position.x, 0f, transform.position.z);
			float distanceFromCenter = gravity.magnitude;
			gravity *= cityGlobals.GetHabPart().GAtRadius(distanceFromCenter) / distanceFromCenter;
		}

		// Compute thrust
		float thrust = maxThrust*model.rotorSpeed.value*model.rotorSpeed.value;

		// Gravity
		velocity = velocity + gravity*9f*Time.deltaTime;

		// Forward 1 with no strafe tilts thrust 45° away from opposing gravity. Thrust grows with
		// rotorSpeed squared, so half speed yields a quarter of maxThrust.
		Vector3 thrustDirection = (-gravity.normalized + transform.forward*model.forward.value + transform.right*model.strafe.value).normalized;
		velocity = velocity + thrustDirection*thrust*9f*Time.deltaTime;

		// Drag is quadratic: at speed 10 with drag 0.001, 0.1 is removed this frame.
		velocity -= velocity.normalized * velocity.sqrMagnitude * drag;

		transform.position += velocity * Time.deltaTime;

		if (maxRadius > 0f) {
			Vector3 p = transform.position;
			float r = Mathf.Sqrt(p.x*p.x + p.z*p.z);
			if (r > maxRadius) {
				// Scales x and z back to maxRadius, keeping y along the axis, and zeroes velocity.
				transform.position = new Vector3(p.x * maxRadius / r, p.y, p.z * maxRadius / r);
				velocity = Vector3.zero;
			}
		}

		if (model.rightTurn.value != 0f) {
			transform.RotateAround(transform.position, -gravity, model.rightTurn.value * turnRate * Time.deltaTime);
		}
	}
}
