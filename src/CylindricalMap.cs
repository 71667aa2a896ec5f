/*
 * Maps points on the side of a vertical cylinder to a flat strip. x is arc length around the Y
 * axis and y is world height. x wraps every circumference and runs from minus to plus half of it,
 * while y is clamped to half the length either way. Limit and WrapToClosest both normalize first.
 * WrapToClosest then shifts x by whole circumferences so the result lies within half a
 * circumference of a reference point, which is what the base Distance relies on.
 */
using UnityEngine;

// Cylinder sides at Y=0, centered on the origin.
public class CylindricalMap : DimensionMap
{
    private float radius;   // Radius of the cylinder.
    private float length;   // Length of the cylinder.

    public CylindricalMap(float radius, float length)
    {
        this.radius = radius;
        this.length = length;
    }

    public override Vector2 MapPos(Vector3 worldPos)
    {
        // Atan2 returns an angle between minus pi and pi, so x stays inside the map range.
        // Distance from the Y axis is ignored, so every point on the same vertical half-plane
        // gives the same x.
        return new Vector2(radius * Mathf.Atan2(worldPos.z, worldPos.x), worldPos.y);
    }

    public override Vector3 WorldPos(Vector2 mapPos)
    {
        // Reverses MapPos for points on the surface: arc length divided by radius gives the angle
        // in radians.
        float angle = mapPos.x / radius;
        return new Vector3(radius * Mathf.Cos(angle), mapPos.y, radius * Mathf.Sin(angle));
    }

    public override Rect MapRange()
    {
        float circ = Geometry.Circumference(radius);
        return new Rect(-circ/2.0f, -length/2.0f, circ, length);
    }

    public override bool InRange(Vector2 mapPos)
    {
        float circMax = Geometry.Circumference(radius) / 2.0f;
        float lenMax = length / 2.0f;
        return (mapPos.x >= -circMax) && (mapPos.x <= circMax) && (mapPos.y >= -lenMax) && (mapPos.y <= lenMax);
    }

    public override Vector2 Limit(Vector2 mapPos)
    {
        float circ = Geometry.Circumference(radius);
        float circMax = circ / 2.0f;
        float lenMax = length / 2.0f;
        // Repeat shifts x into the range. With radius 100 the circumference is 628.318, so x =
        // 324.159 becomes Repeat(638.318, 628.318) - 314.159 = -304.159.
        mapPos.x = Mathf.Repeat(mapPos.x + circMax, circ) - circMax;
        mapPos.y = Mathf.Clamp(mapPos.y, -lenMax, lenMax);
        return mapPos;
    }

    public override Vector2 WrapToClosest(Vector2 mapPos, Vector2 closeToPoint)
    {
        float circ = Geometry.Circumference(radius);
        float circMax = circ / 2.0f;
        float lenMax = length / 2.0f;
        mapPos.x = Mathf.Repeat(mapPos.x + circMax, circ) - circMax;
        mapPos.y = Mathf.Clamp(mapPos.y, -lenMax, lenMax);

        // The result can fall outside MapRange. With radius 100, x = 300 near -310 differs by 610,
        // which is more than 314.159, so one circumference is subtracted to give -328.318.
        while (mapPos.x - closeToPoint.x > circMax)
            mapPos.x -= circ;
        while (closeToPoint.x - mapPos.x > circMax)
            mapPos.x += circ;

        return mapPos;
    }

    public override Vector2 RandomMapPoint()
    {
        float circMax = Geometry.Circumference(radius) / 2.0f;
        float lenMax = length / 2.0f;

        return new Vector2(Random.Range(-circMax, circMax), Random.Range(-lenMax, lenMax));
    }

    // Unit tests
    public static void RunUnitTests()
    {
        CylindricalMap map = new CylindricalMap(100.0f, 500.0f);
            
        TestEqual(map.MapRange().min, new Vector2(-314.159f, -250.0f));
        TestEqual(map.MapRange().max, new Vector2( 314.159f,  250.0f));

        Assert(map.InRange(new Vector2(0, 0)));
        Assert(map.InRange(new Vector2(300, 200)));
        Assert(!map.InRange(new Vector2(400, 200)));
        Assert(!map.InRange(new Vector2(300, 300)));
        Assert(map.InRange(new Vector2(-300, -200)));
        Assert(!map.InRange(new Vector2(-400, -200)));
        Assert(!map.InRange(new Vector2(-300, -300)));

        TestEqual( map.Limit(new Vector2(324.159f, -260)), new Vector2( -304.159f, -250.0f) );
        TestEqual( map.Limit(new Vector2(-324.159f, 260)), new Vector2( 304.159f, 250.0f) );

        TestEqual( map.WrapToClosest(new Vector2(300, 100), new Vector2(310, 200)), new Vector2(300, 100));
        TestEqual( map.WrapToClosest(new Vector2(300, 100), new Vector2(-310, 200)), new Vector2(-328.318f, 100));
        TestEqual( map.WrapToClosest(new Vector2(-300, 100), new Vector2(310, 200)), new Vector2(328.318f, 100));

        TestEqual(map.MapPos(new Vector3(100.0f, 50.0f, 0.0f)), new Vector2(0.0f, 50.0f));
        TestEqual(map.MapPos(new Vector3(0.0f, -20.0f, 100.0f)), new Vector2(157.08f, -20.0f));
        TestEqual(map.MapPos(new Vector3(0.0f, 42.0f, -100.0f)), new Vector2(-157.08f, 42.0f));
        
        TestEqual(map.WorldPos(new Vector2(0.0f, 50.0f)), new Vector3(100.0f, 50.0f, 0.0f));
        TestEqual(map.WorldPos(new Vector2(157.08f, -20.0f)), new Vector3(0.0f, -20.0f, 100.0f));
        TestEqual(map.WorldPos(new Vector2(-157.08f, 42.0f)), new Vector3(0.0f, 42.0f, -100.0f));        
    }
}
