/*
 * Flies the car by writing targets onto the child PoliceCarModel's controls each frame, while
 * PoliceCarMotion turns those values into movement. FollowWaypoints restarts the route. Update
 * then steers toward the current waypoint, holds its altitude through altitudePID, dwells when
 * asked and advances until done. Land overrides the route: it descends toward a spot, caps the
 * car's radius there, and calls Shutdown on arrival.
 */
using UnityEngine;

public class PoliceCarDriver : MonoBehaviour {

	public PIDController altitudePID;

	[System.Serializable]
	public class Waypoint {
		public Vector3 position;
		public float dwellTime;
		public bool precise;

		public Waypoint(Vector3 position = default(Vector3), float dwellTime = 0f, bool precise = false) {
			this.position = position;
			this.dwellTime = dwellTime;
			this.precise = precise;
		}
	}

	public Waypoint[] waypoints;

	public bool done;

	enum State {Off, Flying, Pausing, Landing}

	PoliceCarDriver.State state;
	PoliceCarModel model;
	int nextWaypoint;
	float pauseUntil;
	Vector3 landingPos;
	float landingProgressAlt;

	// Use this for initialization
	void Start () {
		model = GetComponentInChildren<PoliceCarModel>();
	}
	
	// Update is called once per frame
	void Update () {
		if (state == State.Landing) {
			float targetAlt = AltitudeOf(landingPos);
			float currentAlt = AltitudeOf(transform.position);

			landingProgressAlt = Mathf.MoveTowards(landingProgressAlt, targetAlt, 2f * Time.deltaTime);
			AdjustAltitude(landingProgressAlt);

			// Altitude is minus the radius, so this fires once the car is within half a unit of
			// the landing radius or beyond it.
			if (currentAlt < targetAlt+0.5f) {
				Shutdown();
				return;
			}

			Vector3 target = landingPos;
			// Scaling by current radius over landing radius keeps the target at the car's own
			// radius above the spot; e.g. landing radius 100 and current radius 80 give a factor
			// of 0.8.
			target.x *= currentAlt / targetAlt;
			target.z *= currentAlt / targetAlt;

			transform.position = Vector3.MoveTowards(transform.position, target, 4f*Time.deltaTime);

			return;
		}

		if (nextWaypoint >= waypoints.Length  ||  done)
			return;

		var waypoint = waypoints[nextWaypoint];

		AdjustAltitude(AltitudeOf(waypoint.position));

		float angle = transform.forward.SignedAngleTo(waypoint.position - transform.position, transform.up);
		// The angle is in degrees and Lerp clamps, so 45° gives half right turn and 90° or more
		// gives full turn.
		if (angle > 0f)
			model.rightTurn.target = Mathf.Lerp(0f, 1f, angle / 90f);
		else
			model.rightTurn.target = Mathf.Lerp(0f, -1f, -angle / 90f);

		float distance = Vector3.Distance(transform.position, waypoint.position);

		// Speed fades with distance: 50 units gives 0.5, and 100 or more gives 1.
		model.forward.target = Mathf.Lerp(0f, 1f, distance / 100f);

		// Steering and altitude keep updating while pausing; the waypoint only advances once the
		// dwell ends.
		if (state == State.Pausing) {
			if (Time.time < pauseUntil)
				return;
			state = State.Flying;
			nextWaypoint++;
		}
		else if (distance < (waypoint.precise ? 1f : 10f)) {
			if (waypoint.dwellTime > 0f) {
				state = State.Pausing;
				pauseUntil = Time.time + waypoint.dwellTime;
			}
			else 
				nextWaypoint++;
		}

		if (nextWaypoint >= waypoints.Length) {
			model.forward.target = 0f;
			model.rightTurn.target = 0f;
			model.rotorSpeed.target = 0.5f;
			done = true;
		}
	}

	protected void OnDrawGizmosSelected() {
		if (waypoints == null  ||  waypoints.Length < 1)
			return;

		Gizmos.color = new Color(1f, 0.6f, 0.2f);

		Vector3 prev = transform.position;
		foreach (var waypoint in waypoints) {
			Gizmos.DrawLine(prev, waypoint.position);
			prev = waypoint.position;
		}
	}

	public void FollowWaypoints() {
		nextWaypoint = 0;
		done = false;
		state = State.Flying;
	}

	public void Shutdown() {
		model.rotorSpeed.target = 0f;
		state = State.Off;
	}

	public void Land(Vector3 landingPos) {
		state = State.Landing;
		this.landingPos = landingPos;
		landingProgressAlt = AltitudeOf(transform.position);
		model.forward.target = 0f;
		model.rightTurn.target = 0f;

		Vector3 v = landingPos;
		// Capping PoliceCarMotion's radius at the landing radius stops the descent from carrying
		// the car past it.
		GetComponent<PoliceCarMotion>().maxRadius = Mathf.Sqrt(v.x*v.x + v.z*v.z);
	}

	void AdjustAltitude(float targetAltitude) {
		float currentAltitude = AltitudeOf(transform.position);
		float offset = targetAltitude - currentAltitude;
		model.rotorSpeed.target = Mathf.Clamp01(altitudePID.Update(offset));
	}

	float AltitudeOf(Vector3 worldPos) {
		// Altitude is the negative distance from the y axis, so (30, y, 40) has altitude -50, and
		// moving outward lowers it.
		return -Mathf.Sqrt(worldPos.x*worldPos.x + worldPos.z * worldPos.z);
	}
}
