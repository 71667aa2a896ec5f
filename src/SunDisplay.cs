/*
 * Sizes the sun object so it covers the angle a sun of known diameter would cover from distance
 * metres away. It then sets the lens flare brightness and the light intensity from two curves
 * keyed to that distance.
 */
using UnityEngine;

public class SunDisplay : MonoBehaviour {
	public double distance;		// in meters
	public Light sunlight;
	public AnimationCurve flareBrightnessCurve;
	public AnimationCurve lightIntensityCurve;
	
	[ContextMenu("Update Display")]
	public void UpdateDisplay() {
		float pixelDiameter = GetComponent<CircleCollider2D>().radius * 2;
		float myDistance = transform.position.magnitude;
		double sunDiameter = 1.3914e9;		// diameter in meters
		float angle = Geometry.AngleSubtended(distance, sunDiameter);		// in degrees
		// Dividing by about 57.2958 degrees per radian turns the angle into radians. Times
		// myDistance, that gives the width the sun must have at its real distance from the origin.
		float size = angle * myDistance / 57.295834f;
		transform.localScale = Vector3.one * size / pixelDiameter ;
		// Maps 5.7e10 m to 0 and 5.7e10 + 4e12 m to 1. Both curves are keyed to this range, so
		// changing it means re-keying them.
		float scaledTo01range = (float)( (distance - 5.7e10) / (4e12) );		// if you change this you have to fix the curves too
		GetComponent<LensFlare>().brightness = flareBrightnessCurve.Evaluate(scaledTo01range);
		sunlight.intensity = lightIntensityCurve.Evaluate(scaledTo01range);
	}
}
