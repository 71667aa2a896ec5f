/*
 * Makes short-lived visual markers: a sphere primitive and a Vectrosity line, each destroyed after
 * the given duration in seconds.
 */
using System.Collections.Generic;
using UnityEngine;
using Vectrosity;

public static class DebugUtils {

	public static void DrawSphere(Vector3 center, float radius = 1f, float duration = 1f) {
		GameObject sphere = GameObject.CreatePrimitive(PrimitiveType.Sphere);
		sphere.name = "DebugUtils Sphere";
		sphere.transform.localScale = Vector3.one * radius * 2f;	// the unit sphere is 1 across
		sphere.transform.position = center;
		// The sphere removes itself once duration seconds have passed.
		Object.Destroy(sphere, duration);
	}

	public static void DrawLine(Vector3 p0, Vector3 p1, Color color, float duration = 1f) {
		List<Vector3> points = new List<Vector3>() { p0, p1 };
		VectorLine line = new VectorLine("DebugUtils Line", points, 2f);
		line.color = color;
		GameObject holder = new GameObject(line.name);
		VectorManager.ObjectSetup(holder, line, Visibility.Always, Brightness.None);
		Object.Destroy(holder, duration);
		// Also draws the segment with depth testing through the built-in debug line for the same
		// duration.
		Debug.DrawLine(p0, p1, color, duration, true);
	}
}
