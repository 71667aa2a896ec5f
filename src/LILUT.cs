/*
 * A piecewise linear lookup table over points with strictly increasing x, plus a self-test. Lookup
 * finds the segment holding x by a linear scan and interpolates with TwoPointLerp. Inputs outside
 * the table extend the first or last segment rather than clamping.
 */
using UnityEngine;

public class LILUT {

	Vector2[] dataPoints;
	
	/// <summary>
	/// Bad input is only logged: the array is still stored, and by reference, so later edits to it
	/// change lookups.
	/// </summary>
	public LILUT(Vector2[] dataPoints) {
		this.dataPoints = dataPoints;
		if (dataPoints.Length < 2) {
			Debug.LogError("LILUT needs at least 2 data points");
		}
		
		for (int i=1;i<dataPoints.Length; i++) {
			if (dataPoints[i].x <= dataPoints[i-1].x) {
				Debug.LogError("LILUT needs data points with monotonically increasing x");
			}
		}
	}
	
	// Do only static linear interpolation based on two points
	public static float TwoPointLerp(Vector2 p0, Vector2 p1, float x) {
		// Equation for slope where M = 0
		// y = y0 + (y1 - y0)*(x - x0)/(x1 - x0)
		return p0.y + (p1.y - p0.y) * (x - p0.x)/ (p1.x - p0.x); 
	}
	
	// Do an interpolated lookup based on my points
	public float Lookup(float x) {
		// Example with points (0,0), (3,3), (5,7): x = 4 stops at i = 2, the first point above 4,
		// giving 3 + 4*(4-3)/(5-3) = 5. x = 6 uses the last pair for 3 + 4*3/2 = 9, and x = -1
		// uses the first pair for -1.
		int last = dataPoints.Length - 1;

		if (x <= dataPoints[0].x) {
			// Too low: take first pair
			return TwoPointLerp(dataPoints[0], dataPoints[1], x);
		} else if (x >= dataPoints[last].x) {
			// Too high: take last pair
			return TwoPointLerp(dataPoints[last-1], dataPoints[last], x);
		} else {
			// Search for pair
			for (int i=0; i<=last; i++) {
				// An exact float match returns the stored y. Otherwise the first point beyond x
				// closes the segment, and i is at least 1 here because x exceeds the first point.
				if (dataPoints[i].x == x) {
					// Exact
					return dataPoints[i].y;
				} else if (dataPoints[i].x > x) {
					// Take (previous, this)
					return TwoPointLerp(dataPoints[i-1], dataPoints[i], x);
				}
			}
			return 0;
		}
	}

	// Test utility function
	// Call this function once to cause unit tests to execute
	public static void RunUnitTests() {
		float result;
		// Trivial unit tests
		result = LILUT.TwoPointLerp(new Vector2(0,0), new Vector2(10,5), 2);
		if (result != 1) {
			Debug.LogError ("LILUT error: expected 1, got "+result);
		}
		result = LILUT.TwoPointLerp(new Vector2(0,0), new Vector2(10,5), -2);
		if (result != -1) {
			Debug.LogError ("LILUT error: expected -1, got "+result);
		}
		result = LILUT.TwoPointLerp(new Vector2(0,0), new Vector2(10,5), 12);
		if (result != 6) {
			Debug.LogError ("LILUT error: expected 6, got "+result);
		}
		
		// Simple case with 3 points
		LILUT straight = new LILUT(new Vector2[]{new Vector2(0,0), new Vector2(3,3), new Vector3(5,7)});
		result = straight.Lookup(0);
		if (result != 0) {
			Debug.LogError ("LILUT error: expected 0, got "+result);
		}
		result = straight.Lookup(-1);
		if (result != -1) {
			Debug.LogError ("LILUT error: expected -1, got "+result);
		}
		result = straight.Lookup(2);
		if (result != 2) {
			Debug.LogError ("LILUT error: expected 2, got "+result);
		}
		result = straight.Lookup(4);
		if (result != 5) {
			Debug.LogError ("LILUT error: expected 5, got "+result);
		}
		result = straight.Lookup(6);
		if (result != 9) {
			Debug.LogError ("LILUT error: expected 9, got "+result);
		}
	}
}
