/*
 * Maps the outer side of a torus around the Y axis to a flat strip. x is arc length along the
 * tube's outermost circle, whose radius is major plus minor, and y is world height within the
 * tube. WorldPos rebuilds a point from the tube center at the major radius plus an outward offset,
 * while MapPos reads back only the angle and height. x wraps every circumference of that outer
 * circle and heights are limited to about 0.707 of the minor radius. WrapToClosest moves x to
 * within half a circumference of a reference point.
 */
using UnityEngine;

// Map embedded on a toroid, like a giant donut hole.
public class ToroidalMap : DimensionMap
{
    private float majorRadius;
    private float minorRadius;

    public ToroidalMap(float majorRadius, float minorRadius)
    {
        this.majorRadius = majorRadius;
        this.minorRadius = minorRadius;
    }


    public override Vector2 MapPos(Vector3 worldPos)
    {
        float xAngle = Mathf.Atan2(worldPos.z, worldPos.x);
        // With radii 90 and 10 the outer circumference equals that of a radius 100 cylinder, which
        // is why the tests repeat its wrap values.
        float xMapPos = (majorRadius + minorRadius) * xAngle;
        return new Vector2(xMapPos, worldPos.y);
    }

    public override Vector3 WorldPos(Vector2 mapPos)
    {
        float totalRadius = majorRadius + minorRadius;
        float xAngle = mapPos.x / totalRadius;
        // Center of the tube's cross-section at this angle, on a circle of the major radius in the
        // XZ plane.
        Vector3 circleCenter = new Vector3(majorRadius * Mathf.Cos(xAngle), 0, majorRadius * Mathf.Sin(xAngle));
        // Vector3 is a struct, so this is a separate copy. Normalized, it becomes a unit direction
        // outward from the Y axis, used to push the point to the outside of the tube.
        Vector3 onCircle = circleCenter;
        onCircle.Normalize();
        // Asin needs |y| no larger than the minor radius; the height limit keeps y at about 0.707
        // of it.
        float yAngle = Mathf.Asin(mapPos.y / minorRadius);
        // Horizontal reach from the tube center at this height. With radii 90 and 10 and y = 5,
        // the angle is 30 degrees and the reach is 8.66, giving world x 98.66 as in the tests.
        float circleRadius = minorRadius * Mathf.Cos(yAngle);

        // 3D Pythagorean theorem - it's all right triangles.
        return new Vector3(
            circleCenter.x + (onCircle.x * circleRadius),    // X unque, Y same, Z unique
            mapPos.y,
            circleCenter.z + (onCircle.z * circleRadius));
    }

    public override Rect MapRange()
    {
        float totalRadius = majorRadius + minorRadius;
        float circ = Geometry.Circumference(totalRadius);
        float height = 1.414214f * minorRadius;     // Half-in, half-out of the donut.
        return new Rect(-circ/2.0f, -height/2.0f, circ, height);
    }

    public override bool InRange(Vector2 mapPos)
    {
        float totalRadius = majorRadius + minorRadius;
        float circMax = Geometry.Circumference(totalRadius) / 2.0f;
        float lenMax = 0.707107f * minorRadius; // Half-in, half-out of the donut
        return (mapPos.x >= -circMax) && (mapPos.x <= circMax) && (mapPos.y >= -lenMax) && (mapPos.y <= lenMax);
    }

    public override Vector2 Limit(Vector2 mapPos)
    {
        float circ = Geometry.Circumference(majorRadius + minorRadius);
        // The full height is 1.414214 times the minor radius, so lenMax gets the same 0.707107
        // factor used by InRange and RandomMapPoint.
        float len = 1.414214f * minorRadius;
        float circMax = circ / 2.0f;
        float lenMax = len / 2.0f;
        mapPos.x = Mathf.Repeat(mapPos.x + circMax, circ) - circMax;
        mapPos.y = Mathf.Clamp(mapPos.y, -lenMax, lenMax);
        return mapPos;
    }

    public override Vector2 WrapToClosest(Vector2 mapPos, Vector2 closeToPoint)
    {
        float circ = Geometry.Circumference(majorRadius + minorRadius);
        float len = 1.414214f * minorRadius;
        float circMax = circ / 2.0f;
        float lenMax = len / 2.0f;
        mapPos.x = Mathf.Repeat(mapPos.x + circMax, circ) - circMax;
        mapPos.y = Mathf.Clamp(mapPos.y, -lenMax, lenMax);

        // With radii 90 and 10, x = 300 near -310 is 610 ahead, more than 314.159, so it becomes
        // 300 - 628.318 = -328.318.
        while (mapPos.x - closeToPoint.x > circMax)
            mapPos.x -= circ;
        while (closeToPoint.x - mapPos.x > circMax)
            mapPos.x += circ;

        return mapPos;
    }

    public override Vector2 RandomMapPoint()
    {
        float circMax = Geometry.Circumference(majorRadius + minorRadius) / 2.0f;
        float lenMax = 0.707107f * minorRadius;     // Half-in, half-out of the donut.
        return new Vector2(Random.Range(-circMax, circMax), Random.Range(-lenMax, lenMax));
    }

    // Unit tests
    public static void RunUnitTests()
    {
        ToroidalMap map = new ToroidalMap(90.0f, 10.0f);

        TestEqual(map.MapRange().min, new Vector2(-314.159f, -7.07107f));
        TestEqual(map.MapRange().max, new Vector2( 314.159f,  7.07107f));

        Assert(map.InRange(new Vector2(0, 0)));
        Assert(map.InRange(new Vector2(300, 5)));
        Assert(!map.InRange(new Vector2(400, 5)));
        Assert(!map.InRange(new Vector2(300, 10)));
        Assert(map.InRange(new Vector2(-300, -5)));
        Assert(!map.InRange(new Vector2(-400, -5)));
        Assert(!map.InRange(new Vector2(-300, -10)));

        // These replicate those from the version 1 vector engine.
        TestEqual(map.WrapToClosest(new Vector2(300, 1), new Vector2(310, 2)), new Vector2(300, 1));
        TestEqual(map.WrapToClosest(new Vector2(300, 1), new Vector2(-310, 2)), new Vector2(-328.318f, 1));
        TestEqual(map.WrapToClosest(new Vector2(-300, 1), new Vector2(310, 2)), new Vector2(328.318f, 1));

        // Test over center of torus hole.

        TestEqual( map.MapPos(new Vector3(100, 0, 0)), new Vector2(0, 0) );       // X = angle of tube around torus
        // MapPos ignores how far the point is from the tube, so 98.776 here still maps to x = 0,
        // although WorldPos gives 98.66 for this height.
        TestEqual( map.MapPos(new Vector3(98.776f, 5, 0)), new Vector2(0, 5) );    // 3rd Y = angle of circle around tube
        TestEqual( map.MapPos(new Vector3(98.776f, -5, 0)), new Vector2(0, -5) );    // 3rd Y = angle of circle around tube
        TestEqual( map.MapPos(new Vector3(0, 0, 100)), new Vector2(157.08f, 0) );
        TestEqual( map.MapPos(new Vector3(0, 5, 98.776f)), new Vector2(157.08f, 5) );
        TestEqual( map.MapPos(new Vector3(0, -5, 98.776f)), new Vector2(157.08f, -5) );

        TestEqual( map.WorldPos(new Vector2(0, 0)), new Vector3(100, 0, 0) );       // On outside of tube
        TestEqual( map.WorldPos(new Vector2(0, 5)), new Vector3(98.66f, 5, 0) );    // On outside of tube
        TestEqual( map.WorldPos(new Vector2(0, -5)), new Vector3(98.66f, -5, 0) );    // On outside of tube
        TestEqual( map.WorldPos(new Vector2(157.08f, 0)), new Vector3(0, 0, 100) ); // Rotate around tube
        TestEqual( map.WorldPos(new Vector2(157.08f, 5)), new Vector3(0, 5, 98.66f) ); // Rotate around tube
        TestEqual( map.WorldPos(new Vector2(157.08f, -5)), new Vector3(0, -5, 98.66f) ); // Rotate around tube
    }

}
