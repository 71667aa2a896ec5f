using UnityEngine;

public static class MathUtils {
	/// <summary>
	/// Projects the specified vector onto a plane normal to the plane normal vector.
	public static Vector3 ProjectVectorOnPlane(Vector3 planeNormal, Vector3 vector) {
        planeNormal.Normalize();
        return vector - Vector3.Dot(vector, planeNormal)*planeNormal;
    }

	public static Vector2 Vector2Rotate(Vector2 v, float degrees) {
	    float radians = degrees * Mathf.Deg2Rad;
		
	    float sin = Mathf.Sin(radians);
	    float cos = Mathf.Cos(radians);
		
	    return new Vector2(
			(v.x * cos) - (v.y * sin),
			(v.y * cos) + (v.x * sin)
		);
	}

	/// <summary>
	/// This produces a smooth Gaussian falloff with distance. 1 indicates dead-center and 0 indicates complete falloff.
	public static float GaussFalloff(float distance, float maxRadius) {
	    if (distance >= maxRadius) {
	        return 0.0f;
	    }
	
	    if (distance <= 0.0f) {
	        return 1.0f;
	    }
	
		return Mathf.Clamp01(Mathf.Pow(360, -Mathf.Pow(distance / maxRadius, 2.5f) - 0.01f));
	}

	/// <summary>
	/// Indicates where the given point lies on the given line.
	/// </summary>
	/// <returns>0 at endA and 1 at endB.</returns>
	public static float ProportionAlongLine(Vector2 endA, Vector2 endB, Vector2 p) {
		Vector2 ap = p - endA;
		Vector2 ab = endB - endA;
		float ab2 = ab.sqrMagnitude;

		return Vector2.Dot(ap, ab) / ab2;
	}

	/// <summary>
	/// Gives the nearest point on the line defined by the two given end points to the given point.
	/// </summary>
	/// <returns>The point along the line.</returns>
	public static Vector2 NearestPointOnLine(Vector2 endA, Vector2 endB, Vector2 p) {
		Vector2 ap = p - endA;
		Vector2 ab = endB - endA;
		float ab2 = ab.sqrMagnitude;

		if (ab2 < 0.000001f) {
			return endA;
		}

		float dot = Vector2.Dot(ap, ab);
		float distance = dot / ab2;

		return endA + ab * distance;
	}

	/// <summary>
	/// Gives the nearest point on the line segment defined by the given two endpoints to the specified point.
	/// </summary>
	/// <returns>The <see cref="UnityEngine.Vector2"/>.</returns>
	public static Vector2 NearestPointOnLineSegment(Vector2 endA, Vector2 endB, Vector2 p) {
		Vector2 ap = p - endA;
		Vector2 ab = endB - endA;
		float ab2 = ab.sqrMagnitude;

		if (ab2 < 0.000001f) {
			return endA;
		}

		float dot = Vector2.Dot(ap, ab);
		float distance = Mathf.Clamp01(dot / ab2);

		return endA + ab * distance;
	}

	/// <summary>
	/// Determines where two lines (not segments) intersect. Points A0 and A1 lie on A. Points B0 and B1 lie on B.
	/// </summary>
	public static bool IntersectionProportions(Vector2 a0, Vector2 a1, Vector2 b0, Vector2 b1, out float uA, out float uB) {
		float divisor = (b1.y - b0.y) * (a1.x - a0.x) - (b1.x - b0.x) * (a1.y - a0.y);

		// Special case - parallel lines have no intersection point
		if (divisor == 0) {
			uA = uB = 0;

			return false;
		}

		uA = ((b1.x - b0.x) * (a0.y - b0.y) - (b1.y - b0.y) * (a0.x - b0.x)) / divisor;
		uB = ((a1.x - a0.x) * (a0.y - b0.y) - (a1.y - a0.y) * (a0.x - b0.x)) / divisor;

		return true;
	}
}
