/*
 * Drives a police car through a four-state cycle of resting, patrolling, responding and
 * investigating, with Update sending each frame to the Continue method of the current state. Each
 * Start method sets the state and resets stateStartTime, and the travel states also fill
 * PoliceCarDriver.waypoints. The Continue methods poll driver.done to decide when to land and move
 * on. A pending police call cuts short a rest or a patrol, and the car destroys itself when its
 * station is nonfunctional for any reason but construction.
 */
using UnityEngine;

[RequireComponent(typeof(PoliceCarDriver))]
public class PolicePatrol : MonoBehaviour {
    [Tooltip("Where it's OK to land between patrols")]
    public Transform[] landingPads;  // where it's OK to land between patrols
    [Tooltip("How long we wait in between patrol runs")]
    public float restTime = 5;       // how long we wait in between patrol runs
    [Tooltip("How long to investigate when called")]
    public float investigationTime = 20;    // how long to investigate when called
    enum State {Resting, Patrolling, Responding, Investigating};
    State state;
    PoliceCarDriver driver;
    Vector3 landingPos;
    float stateStartTime;
    CityPartBuilding station;

    float timeInState { get { return Time.time - stateStartTime; } }

    void Start() {
        driver = GetComponent<PoliceCarDriver>();
        Vector3 pad0 = landingPads[0].position;
        // The motion limit is the first pad's horizontal distance from the world origin; a pad at
        // (30, 10, 40) gives 50. At least one pad must be assigned, or indexing landingPads
        // throws.
        GetComponent<PoliceCarMotion>().maxRadius = Mathf.Sqrt( pad0.x*pad0.x + pad0.z*pad0.z );
        station = GetComponentInParent<CityPartBuilding>();
        StartRest();
    }


    void Update() {
        switch (state) {
            case State.Resting: ContinueRest(); break;
            case State.Patrolling: ContinuePatrol(); break;
            case State.Responding: ContinueResponding(); break;
            case State.Investigating: ContinueInvestigation(); break;
        }
    }


    void StartRest() {
        state = State.Resting;
        stateStartTime = Time.time;
    }
    void ContinueRest() {
        if (CheckForDestroyedStation()) return;
        // Calls are checked before the rest timer, so a call ends the rest at once.
        if (CallBeacon.qtyPoliceCalls > 0) { StartResponding(); return; }
        if (timeInState < restTime) return;
        StartPatrol();
    }


    void StartPatrol() {
        CityGlobals cg = CityGlobals.instance;
        // With no CityGlobals the state is left unchanged, so the caller's Continue method retries
        // this on the next frame.
        if (cg == null) return;

        if (CheckForDestroyedStation()) return;

        // pick landing pad from one of a set of options
        landingPos = landingPads[ Random.Range(0, landingPads.Length) ].position;

        Vector3 up = transform.parent.up;

        // get a sequence of intermediate points to form a smooth path
        var waypoints = cg.GetAirPatrolRoute( transform.position );
        // The extra slot holds the final approach to the landing pad.
        driver.waypoints = new PoliceCarDriver.Waypoint[ waypoints.Count + 1 ];

        int j = 0;
        foreach (Vector3 p in waypoints) {
            // About 30% of route points get 2 in the second argument, and the rest get 0.
            driver.waypoints[j++] = new PoliceCarDriver.Waypoint(p, Random.value < 0.3f ? 2:0, false);
        }

        // finish with the landing pad
        driver.waypoints[j++] = new PoliceCarDriver.Waypoint(landingPos + up * 20, 3, false);

        driver.FollowWaypoints();

        state = State.Patrolling;
        stateStartTime = Time.time;
    }


    void ContinuePatrol() {
        if (CallBeacon.qtyPoliceCalls > 0) { StartResponding(); return; }
        // make sure car stays upright as it wanders through homes
        CityGlobals cg = CityGlobals.instance;
        if (cg != null) cg.FixRotation(transform);
        if (!driver.done) return;

        driver.Land(landingPos);
        StartRest();
    }


    void StartResponding() {
        var beacons = CallBeacon.BeaconsOfType(CallBeacon.Type.Police);
        // If the call count is positive but no police beacon is found, the car patrols instead.
        if (beacons == null || beacons.Count == 0) { StartPatrol(); return; }

        CityGlobals cg = CityGlobals.instance;
        if (cg == null) return;

        // find the closest beacon in need of police response
        float minDist = 0;
        CallBeacon closest = null;
        foreach (var b in beacons) {
            float dist = Vector3.Distance( b.transform.position, transform.position );
            // The null test lets the first beacon seed minDist, so its starting value of 0 never
            // wins.
            if (closest == null || dist < minDist) {
                closest = b;
                minDist = dist;
            }
        }

        // break up the trip with some waypoints every 50 meters
        int numSegments = (int) (minDist / 50);
        if (numSegments < 2) numSegments = 2;
        driver.waypoints = new PoliceCarDriver.Waypoint[ numSegments ];
        Vector3 start = transform.position;
        Vector3 end = closest.transform.position;
        for (int i = 0; i < numSegments; i++) {
            Vector3 p = Vector3.Lerp(start, end, (float)i / (numSegments-1));
            // Each point is moved to ground level at this position, with 20 as the height
            // argument.
            p = cg.GroundAtPosition(p, 20);
            driver.waypoints[i] = new PoliceCarDriver.Waypoint(p, 0, false);
        }
        driver.FollowWaypoints();

        state = State.Responding;
        stateStartTime = Time.time;
    }


    void ContinueResponding() {
        CityGlobals cg = CityGlobals.instance;
        if (cg != null) cg.FixRotation(transform);
        if (!driver.done) return;

        // The car sets down on the ground directly below wherever the responding route ended.
        Vector3 landingPos = cg.GroundAtPosition(transform.position, 0);
        driver.Land(landingPos);

        StartInvestigation();
    }


    void StartInvestigation() {
        state = State.Investigating;
        stateStartTime = Time.time;
        // make the occupants upset
        Vector2 mapPos = CityGlobals.instance.WorldToMapPoint(transform.position);
        CrimeManager.instance.NotePoliceArrived( mapPos );
    }


    void ContinueInvestigation() {
        // When the investigation ends, the car starts a new patrol rather than resting.
        if (timeInState < investigationTime) return;
        StartPatrol();
    }


    bool CheckForDestroyedStation() {
        // if the PD burns down, just abandon this patrol car
        if (station != null && station.nonfunctional && !station.whyNonfunctional.Contains("Construction") ) {
            // Returning true tells the caller to stop its state logic for this frame.
            Destroy(gameObject);
            return true;
        }
        return false;
    }
}
