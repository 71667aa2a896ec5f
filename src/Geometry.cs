/*
 * Closed-form surface areas, volumes and principal moments of inertia for boxes, cylinders,
 * spheroids and tori, plus sphere latitude conversions and a small-angle size estimate. Inertia
 * functions take a density, turn the shape's volume into a mass, and return the moments about x, y
 * and z, with y as the symmetry axis. The shell variants subtract an inner solid from an outer
 * one. The static constructor runs the self-checks on first use of the class, logging an error for
 * each mismatch rather than throwing.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

public static class Geometry 
{
	static Geometry()
	{
		RunUnitTests();
	}

	public static float BoxSurfaceArea(Vector3 size)
	{
		return 2f*size.x*size.y + 2f*size.x*size.z + 2f*size.y*size.z;
	}

	public static float BoxVolume(Vector3 size)
	{
		return size.x * size.y * size.z;
	}

	public static float Circumference(float radius)
	{
		return radius * Mathf.PI * 2f;
	}

	public static float CircleArea(float radius)
	{
		return Mathf.PI * radius * radius;
	}
	
	/// <summary>
	/// Side wall only; the two end caps are not included.
	/// </summary>
	public static float CylinderArea(float radius, float length)
	{
		return Circumference(radius) * length;
	}
	
	public static float CylinderVolume(float radius, float length)
	{
		return CircleArea(radius) * length;
	}

	// Inertia tensor of a solid cylinder whose length is along y.
	// Note that z and x are both valid outputs for the height, so hC should be = hP.
	public static Vector3 CylinderI(float radius, float length, float density)
	{
		float mass = CylinderVolume(radius, length) * density;

		float areaFactor = radius * radius * 0.5f * mass;
		float heightFactor = (3f * radius * radius + length * length) / 12f * mass;
		return new Vector3 {
			y = areaFactor,
			z = heightFactor,
			x = heightFactor
		};
	}
	
	/// <summary>
	/// The inner cylinder gets density shellDensity − innerDensity, so the difference is a shell at
	/// shellDensity plus a core at innerDensity. The inner cylinder keeps the full length, so the
	/// shell has no ends.
	/// </summary>
	public static Vector3 CylinderShellI(float radius, float thickness, float length, 
	                                     float shellDensity, float innerDensity = 0f)
	{
		Vector3 i1 = CylinderI(radius, length, shellDensity);
		Vector3 i2 = CylinderI(radius - thickness, length, shellDensity - innerDensity);
		return i1-i2;
	}

	/// <summary>
	/// Inverse hyperbolic tangent in its log form; x must lie strictly between −1 and 1.
	/// </summary>
	public static float ATanH(float x)
	{
		return 0.5f * (Mathf.Log(1f + x) - Mathf.Log(1f - x));
	}

	/// <summary>
	/// Branches on shape. Exactly equal axes give the sphere 4πr². halfHeight &lt; radius is
	/// oblate, with eccentricity e = √(1 − c²/a²) and the atanh form. Otherwise the shape is
	/// prolate, with e = √(1 − a²/c²) and the asin form.
	/// </summary>
	public static float SpheroidArea(float radius, float halfHeight)
	{
		if(radius == halfHeight)
			return 4f * Mathf.PI * radius * radius;
		if(halfHeight < radius)
		{
			float rSq = radius * radius;
			float eSq = 1f - halfHeight * halfHeight / rSq;
			float e = Mathf.Sqrt(eSq);
			return 2f * Mathf.PI * rSq * (1f + (1 - eSq)/e * ATanH(e));
		}
		else
		{
			float rSq = radius * radius;
			float eSq = 1f - rSq / (halfHeight * halfHeight);
			float e = Mathf.Sqrt(eSq);
			return 2f * Mathf.PI * rSq * (1f + halfHeight / (radius * e) * Mathf.Asin(e));
		}
	}

	public static float SpheroidVolume(float radius, float halfHeight)
	{
		return (4f / 3f) * Mathf.PI * radius * radius * halfHeight;
	}

	// Compute inertia tensor of a solid (3rd power) ellipsoid, given its axis parameters.
	// See http://en.wikipedia.org/wiki/List_of_moments_of_inertia for more detail.
	public static Vector3 EllipsoidI(float a, float b, float c, float m)
	{
		float aSq = a * a;
		float bSq = b * b;
		float cSq = c * c;
		
		return new Vector3(
			0.2f * m * (bSq + cSq),
			0.2f * m * (aSq + cSq),
			0.2f * m * (aSq + bSq)
			);
	}

	// Compute inertia tensor of a solid spheroid, where halfHeight is the measurement along Y,
	// and (z == x).
	public static Vector3 SpheroidI(float radius, float halfHeight, float density)
	{
		float mass = SpheroidVolume(radius, halfHeight) * density;
		return EllipsoidI(radius, halfHeight, radius, mass);
	}

	// The same as above, but for a spheroid shell of consistent thickness.
	public static Vector3 SpheroidShellI(float radius, float thickness, float halfHeight, 
	                                     float shellDensity, float innerDensity = 0f)
	{
		Vector3 i1 = SpheroidI(radius, halfHeight, shellDensity);
		
		Vector3 i2 = SpheroidI(radius - thickness, halfHeight - thickness, shellDensity - innerDensity);
		return i1-i2;
	}

	public static float SphereArea(float radius)
	{
		return SpheroidArea(radius, radius);
	}

	public static float SphereVolume(float radius)
	{
		return SpheroidVolume(radius, radius);
	}
	
	/// <summary>
	/// Half-chord at distFromAxis from the centre, by Pythagoras; a distance beyond the radius
	/// makes Mathf.Sqrt return NaN.
	/// </summary>
	public static float XAtSphereRadius(float sphereRadius, float distFromAxis)
	{
		return Mathf.Sqrt(sphereRadius * sphereRadius - distFromAxis * distFromAxis);
	}
	
	// Latitude should be 90 at north pole, -90 at south pole.
	public static float SphereLatitudeToDistAlongAxis(float sphereRadius, float latInDegrees)
	{
		return sphereRadius * Mathf.Sin (latInDegrees * Mathf.Deg2Rad);
	}
	
	// Latitude should be 90 at poles, 0 at equator.
	public static float SphereLatitudeToDistToAxis(float sphereRadius, float latInDegrees)
	{
		return sphereRadius * Mathf.Cos(latInDegrees * Mathf.Deg2Rad);
	}
	
	// Returns latitude in the same manner as above.
	public static float DistAlongAxisToLatitude(float sphereRadius, float distAlongAxis)
	{
		// Inverse of SphereLatitudeToDistAlongAxis; |distAlongAxis| must not exceed sphereRadius.
		return Mathf.Asin(distAlongAxis / sphereRadius) * Mathf.Rad2Deg;
	}
	
	/// <summary>
	/// The area depends only on the zone's height, not on where the zone sits; a height of 2·radius
	/// gives the whole sphere.
	/// </summary>
	public static float SphereZoneArea(float sphereRadius, float zoneHeight)
	{
		// The formula of the surface area of one of these is: (2) * PI * sphereRadius * zoneHeight;
		return 2f * Mathf.PI * sphereRadius * zoneHeight;
	}

	/// <summary>
	/// (2πR)(2πr); R = 20 and r = 5 give 4π²·100 ≈ 3947.84.
	/// </summary>
	public static float TorusArea(float majorR, float minorR)
	{
		return 2f * Mathf.PI * majorR * 2f * Mathf.PI * minorR;
	}
	
	public static float TorusVolume(float majorR, float minorR)
	{
		return Mathf.PI * minorR * minorR * 2f * Mathf.PI * majorR;
	}
	
	// Inertia tensor of a solid torus. Remember that R1=majorR=line <--middle--> hole,
	// R2=minorR=rad of the clay itself.
	public static Vector3 TorusI(float majorR, float minorR, float density)
	{
		float mass = TorusVolume(majorR, minorR) * density;
		float ip, ix, iz;
		ix = iz = (0.5f * majorR * majorR + 5f / 8f * minorR * minorR) * mass;
		ip = (majorR * majorR + 3f / 4f * minorR * minorR) * mass;
		return new Vector3(ix, ip, iz);
	}
	
	/// <summary>
	/// Only the tube radius shrinks for the inner solid; the major radius stays.
	/// </summary>
	public static Vector3 TorusShellI(float majorR, float minorR, float thickness, 
	                                  float shellDensity, float innerDensity = 0f)
	{
		Vector3 i1 = TorusI(majorR, minorR, shellDensity);
		Vector3 i2 = TorusI(majorR, minorR - thickness, shellDensity - innerDensity);
		return i1-i2;
	}

	// Inertia tensor of a box.
	public static Vector3 BoxI(Vector3 size, float density)
	{
		float mass = BoxVolume(size) * density;
		float fac = mass / 12f;
		return new Vector3(
			fac * (size.y * size.y + size.z * size.z),
			fac * (size.x * size.x + size.z * size.z),
			fac * (size.x * size.x + size.y * size.y)
			);
	}

	public static Vector3 BoxShellI(Vector3 outerSize, float thickness, float shellDensity, float innerDensity = 0f)
	{
		Vector3 i1 = BoxI(outerSize, shellDensity);
		Vector3 i2 = BoxI(outerSize - thickness * Vector3.one, shellDensity - innerDensity);
		return i1-i2;
	}

	/// <summary>
	/// Small-angle approximation in degrees; distance and diameter must share a unit. Example:
	/// 137e3 at 9.43e8 gives 57.2958·1.4528e-4 ≈ 0.008324.
	/// </summary>
	public static float AngleSubtended(double distance, double diameter)
	{
		// Use Degree-Radian conversion factor (actually, close to it).
		return (float)(57.295833 * diameter / distance);
	}

	/// <summary>
	/// Absolute tolerance of 0.001; a failure is only logged and execution continues.
	/// </summary>
	private static void AssertEqual(float f1, float f2)
	{
		double difference = (double)f1 - (double)f2;
		if(difference > 0.001 || difference < -0.001)
			Debug.LogError ("Assertion failure: " + f1.ToString("N3") + " != " + f2.ToString("N3"));
	}

	public static void RunUnitTests()
	{
		AssertEqual (SphereLatitudeToDistAlongAxis (100f, 0f), 0f);
		AssertEqual (SphereLatitudeToDistAlongAxis (100f, 90f), 100f);
		AssertEqual (SphereLatitudeToDistAlongAxis(100f, 45f), Mathf.Sqrt(5000f));
		AssertEqual (SphereLatitudeToDistToAxis (100f, 0f), 100f);
		AssertEqual (SphereLatitudeToDistToAxis (100f, 90f), 0f);
		AssertEqual (SphereLatitudeToDistAlongAxis(100f, 45f), Mathf.Sqrt(5000f));
		AssertEqual (DistAlongAxisToLatitude (100f, 0f), 0f);
		AssertEqual (DistAlongAxisToLatitude (100f, 100f), 90f);
		AssertEqual (DistAlongAxisToLatitude (100f, Mathf.Sqrt (5000f)), 45f);
		AssertEqual (SphereZoneArea(100f, 0f), 0);
		AssertEqual (SphereZoneArea(100f, 100f), SphereArea(100f) / 2f);
		AssertEqual (SphereZoneArea(100f, 200f), SphereArea(100f));
		AssertEqual (XAtSphereRadius (100f, 100f), 0f);
		AssertEqual (XAtSphereRadius (100f, 0f), 100f);
		AssertEqual (XAtSphereRadius (100f, Mathf.Sqrt (5000f)), Mathf.Sqrt (5000f));
		AssertEqual (TorusArea (20f, 5f), 3947.842f);
		AssertEqual (TorusVolume (20f, 5f), 9869.604f);

		Vector3 I;
		I = CylinderI (3f, 5f, 2f);
		AssertEqual (I.x, I.z);
		AssertEqual (I.y, 1272.345f);
		AssertEqual (I.x, 1225.2212f);
		I = CylinderShellI(3f, 0.5f, 5f, 2f);
		AssertEqual (I.x, I.z);
		AssertEqual (I.y, 658.7527f);
		AssertEqual (I.x, 509.36343f);
		I = SpheroidI (2f, 2f, 3f); // sphere.
		AssertEqual (I.x, I.z);
		AssertEqual (I.y, I.z);
		AssertEqual (I.x, 160.84955f);
		I = SpheroidI (2f, 1f, 3f);
		AssertEqual (I.x, I.z);
		AssertEqual (I.y, 80.424774f);
		AssertEqual (I.x, 50.265484f);
		I = SpheroidShellI (2f, 0.5f, 2f, 3f);
		AssertEqual (I.x, 122.67919f);
		AssertEqual (I.y, I.x);
		AssertEqual (I.z, I.x);
		I = TorusI (20f, 5f, 1f);
		AssertEqual (I.x, I.z);
		AssertEqual (I.y, 4132897f);
		AssertEqual (I.x, 2128133.5f);
		
		AssertEqual (AngleSubtended (9.43e8, 137e3), 0.008324f);
	}
}
