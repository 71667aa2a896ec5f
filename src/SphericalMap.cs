/*
 * Maps a sphere centered on the origin to a flat strip. x is arc length along the equator and y is
 * world height, not a latitude angle. Heights stay within about 0.707 of the radius either way:
 * Limit and WrapToClosest clamp them and RandomMapPoint draws them uniformly, which keeps the
 * arcsine in WorldPos defined. x wraps every equator circumference exactly as in the cylindrical
 * map, so WrapToClosest returns x within half a circumference of a reference point.
 */
using UnityEngine;

// Sphere centered on the origin, with the "equator" at Y=0.
public class SphericalMap : DimensionMap
{
    private float radius;

    public SphericalMap(float radius)
    {
        this.radius = radius;
    }


    public override Vector2 MapPos(Vector3 worldPos)
    {
        // Only the angle around the Y axis and the height are used. That is why (87.758, 50, 0) in
        // the tests still maps to (0, 50) although it is not on the sphere.
        float angle = Mathf.Atan2(worldPos.z, worldPos.x);
        return new Vector2(radius * angle, worldPos.y);
    }

    public override Vector3 WorldPos(Vector2 mapPos)
    {
        // The angle uses the equator radius at every height, so a step in x covers a shorter world
        // arc away from the equator.
        float angle = mapPos.x / radius;
        Vector3 onCircle = new Vector3(Mathf.Cos(angle), 0, Mathf.Sin(angle));   // 1.0 = does not touch the sphere!
        // Equals the square root of radius squared minus y squared. With radius 100 and y = 50,
        // Asin gives 30 degrees and the cosine is 0.866, so the latitude circle has radius 86.603,
        // matching the tests. Needs |y| no larger than the radius, or Asin returns NaN.
        float curveRadius = radius * Mathf.Cos(Mathf.Asin(mapPos.y / radius));    // Smaller/larger depending on latitude.

        // 3D Pythagorean theorem - it's all right triangles.
        return new Vector3(
            onCircle.x * curveRadius,   // X&Z unique, Y same
            mapPos.y,
            onCircle.z * curveRadius);
    }

    public override Rect MapRange()
    {
        float circ = Geometry.Circumference(radius);
        float height = 1.414214f * radius;      // Half the range 1.414214 (sqrt(2)) in front of the sphere, half behind.
        return new Rect(-circ/2.0f, -height/2.0f, circ, height);
    }

    public override bool InRange(Vector2 mapPos)
    {
        float circMax = Geometry.Circumference(radius) / 2.0f;
        // Same half-height as MapRange, written directly as half of 1.414214.
        float lenMax = 0.707107f * radius;
        return (mapPos.x >= -circMax) && (mapPos.x <= circMax) && (mapPos.y >= -lenMax) && (mapPos.y <= lenMax);
    }

    public override Vector2 Limit(Vector2 mapPos)
    {
        float circ = Geometry.Circumference(radius);
        float circMax = circ / 2.0f;
        float lenMax = 0.707107f * radius;
        mapPos.x = Mathf.Repeat(mapPos.x + circMax, circ) - circMax;
        mapPos.y = Mathf.Clamp(mapPos.y, -lenMax, lenMax);
        return mapPos;
    }

    public override Vector2 WrapToClosest(Vector2 mapPos, Vector2 closeToPoint)
    {
        float circ = Geometry.Circumference(radius);
        float circMax = circ / 2.0f;
        float lenMax = 0.707107f * radius;
        mapPos.x = Mathf.Repeat(mapPos.x + circMax, circ) - circMax;
        mapPos.y = Mathf.Clamp(mapPos.y, -lenMax, lenMax);

        // For radius 100, x = -300 near 310 trails by 610, so one circumference is added to give
        // 328.318.
        while (mapPos.x - closeToPoint.x > circMax)
            mapPos.x -= circ;
        while (closeToPoint.x - mapPos.x > circMax)
            mapPos.x += circ;

        return mapPos;
    }

    public override Vector2 RandomMapPoint()
    {
        float circMax = Geometry.Circumference(radius) / 2.0f;
        float lenMax = 0.707107f * radius;     // Half the range 1.414214 (sqrt(2)) in front of the sphere, half behind.
        return new Vector2(Random.Range(-circMax, circMax), Random.Range(-lenMax, lenMax));
    }

    // Unit tests
    public static void RunUnitTests()
    {
        SphericalMap map = new SphericalMap(100.0f);
            
        TestEqual(map.MapRange().min, new Vector2(-314.159f, -70.711f));
        TestEqual(map.MapRange().max, new Vector2( 314.159f,  70.711f));

        Assert(map.InRange(new Vector2(0, 0)));
        Assert(map.InRange(new Vector2(300, 50)));
        Assert(!map.InRange(new Vector2(400, 50)));
        Assert(!map.InRange(new Vector2(300, 100)));
        Assert(map.InRange(new Vector2(-300, -50)));
        Assert(!map.InRange(new Vector2(-400, -50)));
        Assert(!map.InRange(new Vector2(-300, -100)));

        TestEqual( map.WrapToClosest(new Vector2(300, 50), new Vector2(310, 10)), new Vector2(300, 50));
        TestEqual( map.WrapToClosest(new Vector2(300, 50), new Vector2(-310, 10)), new Vector2(-328.318f, 50));
        TestEqual( map.WrapToClosest(new Vector2(-300, 50), new Vector2(310, 10)), new Vector2(328.318f, 50));

        TestEqual(map.MapPos(new Vector3(100.0f, 0.0f, 0.0f)), new Vector2(0.0f, 0.0f));
        TestEqual(map.MapPos(new Vector3(87.758f, 50.0f, 0.0f)), new Vector2(0.0f, 50.0f));
        TestEqual(map.MapPos(new Vector3(87.758f, -50.0f, 0.0f)), new Vector2(0.0f, -50.0f));
        TestEqual(map.MapPos(new Vector3(0.0f, 0.0f, 100.0f)), new Vector2(157.08f, 0.0f));
        TestEqual(map.MapPos(new Vector3(0.0f, 50.0f, 87.758f)), new Vector2(157.08f, 50.0f));
        TestEqual(map.MapPos(new Vector3(0.0f, -50.0f, 87.758f)), new Vector2(157.08f, -50.0f));
        
        TestEqual(map.WorldPos(new Vector2(0.0f, 0.0f)), new Vector3(100.0f, 0.0f, 0.0f));
        TestEqual(map.WorldPos(new Vector2(0.0f, 50.0f)), new Vector3(86.603f, 50.0f, 0.0f));
        TestEqual(map.WorldPos(new Vector2(0.0f, -50.0f)), new Vector3(86.603f, -50.0f, 0.0f));
        TestEqual(map.WorldPos(new Vector2(157.08f, 0.0f)), new Vector3(0.0f, 0.0f, 100.0f));
        TestEqual(map.WorldPos(new Vector2(157.08f, 50.0f)), new Vector3(0.0f, 50.0f, 86.603f));
        TestEqual(map.WorldPos(new Vector2(157.08f, -50.0f)), new Vector3(0.0f, -50.0f, 86.603f));   
    }

}
