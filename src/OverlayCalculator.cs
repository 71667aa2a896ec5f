using System.Collections.Generic;

using UnityEngine;

public class OverlayCalculator
{
	public Color zeroColor;		// overlay color for no-effect spots; contribution == 0
	public Color halfColor;		// overlay color for 50% effect spots; contribution == 0.5
	public Color fullColor;		// overlay color for 100% effect spots; contribution == 1

	private CityGlobals.OverlayType type;
	private Texture2D texture;
	private DimensionMap dmap;

	private float[,] totals;
	private Dictionary<CityPart, float> lastPartValues = new Dictionary<CityPart, float>();

	public OverlayCalculator(CityGlobals.OverlayType type, Texture2D texture, DimensionMap dmap)
	{
		this.type = type;
		this.texture = texture;
		this.dmap = dmap;
		this.totals = new float[texture.width, texture.height];
		zeroColor = Color.clear;

		switch (type) {
		case CityGlobals.OverlayType.CrimeRate:
			halfColor = new Color(0.7f, 0, 0.7f, 0.5f);
			fullColor = new Color(1, 0, 0, 0.75f);
			break;
		case CityGlobals.OverlayType.FireHazard:
			halfColor = new Color(1, 1, 0, 0.5f);
			fullColor = new Color(1, 0.5f, 0, 0.75f);
			break;
		default:
			halfColor = new Color(0.5f, 0.5f, 1, 0.5f);
			fullColor = new Color(1, 1, 0.5f, 0.75f);
			break;
		}

		ImageUtils.Clear(texture, Color.clear);
	}

	public void Recalculate(HabPart.InternalDetail details)
	{
		TexPixels pixels = new TexPixels(texture, 0, 0, texture.width, texture.height);

		Debug.Log("Recalculating " + texture.width + "x" + texture.height + " map of " + type);
		float startTime = Time.realtimeSinceStartup;

		System.Array.Clear(totals, 0, totals.Length);
		lastPartValues.Clear();

		foreach (CityPart part in details.cityParts) {
			UpdatePart(part, pixels);
		}

		pixels.Apply();
		float endTime = Time.realtimeSinceStartup;
		Debug.Log("Calculated map in " + (endTime - startTime) + " sec");
	}

	// Updates the overlay for the given part.
	public void UpdatePart(CityPart part, TexPixels pixels = null)
	{
		// Get relevant info for part
		float radius = part.OverlayRadius(type);
		if (radius < 1) {
			return;
		}

		float newValue = part.OverlayValue(type);

		// Get current value of part
		float lastValue;
		if (!lastPartValues.TryGetValue(part, out lastValue)) {
			lastValue = 0;
		}

		float delta = newValue - lastValue;
		if (Mathf.Approximately(delta, 0)) {
			return;
		}
		// Apply delta to totals, adjust texture
		Vector2 center = dmap.MapPos(part.transform.position);
		ApplyValueDelta(center, radius, delta, pixels);

		// Record new part value for future adjustments
		lastPartValues[part] = newValue;
	}

	public void RemovePart(CityPart part)
	{
		// Get relevant info for part
		float radius = part.OverlayRadius(type);
		if (radius < 1) {
			return;
		}
		Vector2 center = dmap.MapPos(part.transform.position);
		float lastValue;
		if (!lastPartValues.TryGetValue(part, out lastValue)) {
			lastValue = 0;
		}

		float delta = -lastValue;
		if (Mathf.Approximately(delta, 0)) {
			return;
		}

		// Apply delta to totals, adjust texture
		ApplyValueDelta(center, radius, delta);

		// Forget the part's value
		lastPartValues.Remove(part);
	}

	public float GetValue(Vector2 mapPos)
	{
		mapPos = dmap.Limit(mapPos);
		Rect mapRange = dmap.MapRange();
		int x = (int)((mapPos.y - mapRange.yMin) / mapRange.height * texture.width);
		int z = (int)(mapPos.x / mapRange.width * texture.height);

		if (z < 0) {	// bleedover
			z += texture.height;
		}
		if (x < 0 || x >= texture.width || z < 0 || z >= texture.height) {
			Debug.LogWarning("Can't get overlay value for " + mapPos + ", because " + x + "," + z + " is out of bounds for our " + texture.width + "x" + texture.height + " map");
			return 0;
		}
		return totals[x, z];
	}

	public void ApplyValueDelta(Vector2 center, float radius, float delta, TexPixels pixels = null)
	{
		if (radius < 1) {
			return;
		}

		if (Mathf.Approximately(delta, 0)) {
			return;
		}

		float halfRadius = radius / 2;

		// Get affected portion of total & texture arrays
		Rect mapRange = dmap.MapRange();

		int xMin = (int)((center.y - radius - mapRange.yMin) / mapRange.height * texture.width);
		int zMin = (int)((center.x - radius) / mapRange.width * texture.height);
		int xMax = (int)((center.y + radius - mapRange.yMin) / mapRange.height * texture.width);
		int zMax = (int)((center.x + radius) / mapRange.width * texture.height);

		// Range may wrap around the edge of the map, so deal with that by processing overlapping ranges
		int zMinB = zMin < 0 ? zMin + texture.height : zMin - texture.height;
		int zMaxB = zMinB + (zMax - zMin);

		// Clamp affected range to bounds of texture/array
		if (xMin < 0) {
			xMin = 0;
		}
		if (xMax > texture.width - 1) {
			xMax = texture.width - 1;
		}
		if (zMin < 0) {
			zMin = 0;
		}
		if (zMax > texture.height - 1) {
			zMax = texture.height - 1;
		}
		if (zMinB < 0) {
			zMinB = 0;
		}
		if (zMaxB > texture.height - 1) {
			zMaxB = texture.height - 1;
		}
		// Loop over two ranges, so as to deal with wrap-around
		bool deferredUpdatesPossible = (pixels == null);
		for (int i = 0; i < 2; i++) {
			int zMinX = (i > 0 ? zMinB : zMin);
			int zMaxX = (i > 0 ? zMaxB : zMax);
			
			if (deferredUpdatesPossible) {
				pixels = new TexPixels(texture, xMin, zMinX, xMax - xMin + 1, zMaxX - zMinX + 1);
			}

			for (int z = zMinX; z <= zMaxX; z++) {
				Vector2 pos = new Vector2((float)z / texture.height * mapRange.width, center.y);
				pos = dmap.WrapToClosest(pos, center);	// handle case where center is near edge of world, and this value is on the opposite edge of world
				for (int x = xMin; x <= xMax; x++) {
					pos.y = mapRange.yMin + (float)x / texture.width * mapRange.height;
					// pos should now represent the center of this specific total/pixel in the overall world
					float distance = Vector2.Distance(pos, center);

					totals[x, z] += delta * MathUtils.GaussFalloff(distance - halfRadius, radius - halfRadius);
					
					float newTotal = totals[x, z];
					Color color;
					if (newTotal < 0.5f) {
						color = Color.Lerp(zeroColor, halfColor, newTotal * 2);
					} else {
						color = Color.Lerp(halfColor, fullColor, (newTotal - 0.5f) * 2);
					}

					pixels.SetPixel(x, z, color);
				}
			}

			if (deferredUpdatesPossible) {
				pixels.Apply();
			}
		}
	}

}
