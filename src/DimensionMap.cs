using UnityEngine;

// Maps between 3D world coordinates and 2D map coordinates.
// Different subclasses provide different dimensional configurations.
// Each unitless unit (1.0) in 3D world space maps onto a single kilometer in space.
public abstract class DimensionMap
{
    // The world coordinate <-> map coordinate conversions.
    public abstract Vector2 MapPos(Vector3 worldPos);
    public abstract Vector3 WorldPos(Vector2 mapPos);

    // The size and edges of the map.
    public abstract Rect MapRange();
    public abstract bool InRange(Vector2 mapPos);

    // Trim the given map point into the legal range.
    public abstract Vector2 Limit(Vector2 mapPos);

    // Some maps wrap and have to beware of getting distances right by not crossing boundaries.
    public virtual bool WrapsInX() { return true; }

    // Overwrite the given map point value with a version that is within the legal range.
    // The closeToPoint parameter shifts the value to avoid large jumps, should you need
    // to do a lot of updates along connected paths and you want them to flow properly.
    public abstract Vector2 WrapToClosest(Vector2 mapPos, Vector2 closeToPoint);

    // Return a random point within the legal map range.
    public abstract Vector2 RandomMapPoint();
    public Vector3 RandomWorldPoint()
    {
        return WorldPos(RandomMapPoint());
    }

    // Return the shortest distance between the two points.
    public float Distance(Vector2 pt1, Vector2 pt2)
    {
        pt2 = WrapToClosest(pt2, pt1);
        return (pt2 - pt1).magnitude;
    }

    // Unit tests
    public static void RunUnitTests()
    {
        CylindricalMap.RunUnitTests();
        ToroidalMap.RunUnitTests();
        SphericalMap.RunUnitTests();
        BellMap.RunUnitTests();
    }

    protected static void TestEqual(Vector3 a, Vector3 b, float eps = 0.01f)
    {
        if (Mathf.Abs(a.x - b.x) > eps || Mathf.Abs(a.y - b.y) > eps || Mathf.Abs(a.z - b.z) > eps)
            Debug.LogError("Unit test failed: " + a + " == " + b);
    }

    protected static void Assert(bool condition)
    {
        if (!condition)
            Debug.LogError("Assert failed");
    }
}
