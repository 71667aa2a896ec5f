/*
 * Draws a circle of the given radius in the object's local XZ plane, both as a Vectrosity line at
 * runtime and as gray gizmo segments in the editor. OnEnable creates the line and OnDisable
 * destroys it. In between, Update recomputes every point from the transform each frame, so the
 * circle follows the object's movement, rotation and scale.
 */
using UnityEngine;
using System.Collections.Generic;
using Vectrosity;

public class OrbitLine : MonoBehaviour
{
	public string orbitName = "Orbit";
	public float radius = 1.0f;
	public int lineSegments = 100;
	public Color color = Color.gray;
	public Texture texture;

	private VectorLine line = null;						/* < The line we are going to draw */

	void Start()
	{
	}

	void Update()
	{
		if (this.line == null) {
			return;
		}

		// Draw the line from origin (this is where we will place our parent)
		for (int i = 0; i <= this.lineSegments; ++i) {
			// When i equals lineSegments, theta is 2π, so the last point lands on the first and
			// the loop closes.
			var theta = (2.0f * Mathf.PI * i) / lineSegments;

			this.line.points3 [i] = this.transform.TransformPoint (new Vector3 ((this.radius * Mathf.Cos (theta)), 0, (this.radius * Mathf.Sin (theta))));
		}

		// Draw the line
		this.line.Draw3D ();
	}

	void OnEnable()
	{
		// Create Vector Line object with our orbit
		this.line = new VectorLine (this.orbitName, new List<Vector3> (this.lineSegments + 1), this.texture, 2.0f, LineType.Continuous);

		// Make circle
		this.line.MakeCircle (this.transform.position, this.transform.up, this.radius);

		this.line.SetColor (this.color);
	}

	void OnDisable()
	{
		VectorLine.Destroy (ref this.line);
	}

	void OnDrawGizmos()
	{
		Gizmos.color = Color.gray;
		// The gizmo starts at angle zero, (radius, 0, 0), so the loop from i = 1 draws exactly
		// lineSegments segments.
		Vector3 prevPos = this.transform.TransformPoint (new Vector3 (this.radius, 0, 0));

		for (int i = 1; i <= this.lineSegments; ++i) {
			var theta = (2.0f * Mathf.PI * i) / lineSegments;

			Vector3 offsetPos = this.transform.TransformPoint (new Vector3 ((this.radius * Mathf.Cos (theta)), 0, (this.radius * Mathf.Sin (theta))));

			// Draw the line
			Gizmos.DrawLine (prevPos, offsetPos);

			prevPos = offsetPos;
		}
	}
}
