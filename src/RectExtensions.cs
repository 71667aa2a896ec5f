/*
 * Rect helpers that return a modified copy: area, growing to include a point, and shrinking on
 * every side.
 */
using UnityEngine;

public static class RectExtensions 
{
	public static float Area(this Rect r)
	{
		return r.width * r.height;
	}

	public static Rect ExtendToContain(this Rect r, Vector2 point)
	{
		if (point.x < r.xMin)
			r.xMin = point.x;
		if (point.x > r.xMax)
			r.xMax = point.x;
		if (point.y < r.yMin)
			r.yMin = point.y;
		if (point.y > r.yMax)
			r.yMax = point.y;
		return r;
	}

	/// <summary>
	/// A negative amount grows the rect; for example, an inset of 1 turns 10 by 10 into 8 by 8.
	/// </summary>
	public static Rect Inset(this Rect r, float amount)
	{
		r.xMin += amount;
		r.xMax -= amount;
		r.yMin += amount;
		r.yMax -= amount;
		return r;
	}
}
