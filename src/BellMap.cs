/*
 * Maps between 2D map coordinates and points on a sphere: MapPos reads a world point's z and y as
 * map x and y, and WorldPos puts a map point back on the sphere of the given radius centred at
 * xOffset on the x axis, taking the positive root for x. The usable map area is a disc of 0.707107
 * times the radius. InRange tests against it, Limit clamps to it and RandomMapPoint samples inside
 * it, while MapRange is the square that encloses it. The map never wraps.
 */
using UnityEngine;

public class BellMap : DimensionMap
{
	public float radius;
	public float xOffset;
	
	public BellMap(float radius, float xOffset)
	{
		this.radius = radius;
		this.xOffset = xOffset;
	}
	
	public override Vector2 MapPos(Vector3 worldPos)
	{
		return new Vector2(worldPos.z, worldPos.y);
	}
	
	public override Vector3 WorldPos(Vector2 mapPos)
	{
		// Example with radius 100 and xOffset 500: map (0, 0) gives rSq 10000 and world (600, 0,
		// 0). Inside the usable disc rSq stays at least half of radius squared, so the negative
		// branch is only reached for points beyond the disc.
		float rSq = radius*radius - mapPos.x*mapPos.x - mapPos.y*mapPos.y;
		if (rSq < 0)
		{
			// This isn't quite correct, but it stops things from getting all screwed up
			return new Vector3(xOffset, mapPos.y, mapPos.x);
		}
		return new Vector3(xOffset + Mathf.Sqrt(rSq), mapPos.y, mapPos.x);
	}

	public override Rect MapRange()
	{
		float r = 0.707107f * radius;
		return new Rect(-r, -r, 2*r, 2*r);
	}

	public override bool InRange(Vector2 mapPos)
	{
		float r = 0.707107f * radius;
		float sqMag = mapPos.sqrMagnitude;
		return sqMag <= r*r;
	}

	public override Vector2 Limit(Vector2 mapPos)
	{
		float r = 0.707107f * radius;
		float sqMag = mapPos.sqrMagnitude;
		if (sqMag > r*r)
		{
			// Scales the point back onto the rim and keeps its direction: (-600, 600) has length
			// about 848.5 and becomes (-50, 50) when the disc radius is 70.711.
			mapPos = mapPos * r / Mathf.Sqrt(sqMag);
		}
		return mapPos;
	}

    public override Vector2 RandomMapPoint()
    {
        float r = 0.707107f * radius;
        return Random.insideUnitCircle * r;
    }

    public override bool WrapsInX()
    {
        return false;
    }

    public override Vector2 WrapToClosest(Vector2 mapPos, Vector2 closeToPoint)
    {
        // There's nothing for us wrap, so just return the same point
        return Limit(mapPos);
    }

    #region Unit tests

    public static void RunUnitTests()
    {
        BellMap map = new BellMap(100, 500);
        TestEqual(map.MapRange().min, new Vector2(-70.711f, -70.711f), 0.01f);
        TestEqual(map.MapRange().max, new Vector2(70.711f, 70.711f), 0.01f);
        Assert(map.InRange(Vector2.zero));
        Assert(map.InRange(new Vector2(0, 50)));
        Assert(!map.InRange(new Vector2(80, 80)));
        Assert(!map.InRange(new Vector2(0, 80)));
        Assert(!map.InRange(new Vector2(-65, 80)));
        Assert(map.InRange(new Vector2(49, -45)));
        TestEqual(map.Limit(new Vector2(1000, 0)), new Vector2(70.711f, 0), 0.01f);
        TestEqual(map.Limit(new Vector2(0, -666)), new Vector2(0, -70.711f), 0.01f);
        TestEqual(map.Limit(new Vector2(-600, 600)), new Vector2(-50f, 50f), 0.01f);
        TestEqual(map.Limit(new Vector2(0, 40)), new Vector2(0, 40), 0.01f); // unchanged
        TestEqual(map.Limit(new Vector2(49, -45)), new Vector2(49, -45), 0.01f); // unchanged
        TestEqual(map.MapPos(new Vector3(600, 0, 0)), new Vector2(0, 0), 0.01f);
        TestEqual(map.MapPos(new Vector3(500, -40, 10)), new Vector2(10, -40), 0.01f);
        TestEqual(map.MapPos(new Vector3(585, -40, 10)), new Vector2(10, -40), 0.01f);
        TestEqual(map.WorldPos(new Vector2(0, 0)), new Vector3(600, 0, 0), 0.01f);
    }

    #endregion // Unit tests
}
