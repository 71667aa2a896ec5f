/*
 * Paths are polylines of map points whose type sets width, cost per metre and display name. They
 * are saved as a point list, and loading builds the road mesh and sets the Paths layer. NewPath
 * builds the same save data and sends it through CityPart.CreateFromSaveData, so new and loaded
 * paths are set up alike. BuildingSites samples positions beside and beyond the path, and
 * BuildingSite records each valid position with the path point it should face.
 */
using UnityEngine;
using System.Collections.Generic;
using GRFON;

public class BuildingSite {
	public Vector3 worldPos;
	public Vector3 faceTowards;

	public BuildingSite(Vector3 worldPos, Vector3 faceTowards) {
		this.worldPos = worldPos;
		this.faceTowards = faceTowards;
	}

	/// <summary>
	/// Points from worldPos horizontally toward the world's vertical axis.
	/// </summary>
	public Vector3 up {
		get {
			return new Vector3(-worldPos.x, 0, -worldPos.z).normalized;
		}
	}
}

public class CityPartPath : CityPart {

	public enum PathType {
		/// <summary>
		/// Saved as an int. Medium is 0, so a missing "pathType" loads as Medium.
		/// </summary>
		Small = 1,
		Medium = 0,
		Plaza = 2,
		Boardwalk = 3
	};

	public PathType pathType;

	// locations of the center line of the path
	public List<Vector2> points = new List<Vector2>();

	// path width, set from the path type when loaded
	private float width = 3.0f;

	protected override void AddSaveData(GRFON.GrfonCollection data) {
		data["pathType"] = (int)pathType;
		GrfonCollection pointsData = new GrfonCollection();
		foreach (Vector2 point in points) {
			pointsData.Add(point.ToGrfon());
		}
		data["points"] = pointsData;
	}

	public override string GetDisplayName() {
		switch (pathType) {
		case PathType.Small:
			return "Footpath";
		case PathType.Boardwalk:
			return "Boardwalk";
		case PathType.Medium:
			return "Mixed Use";
		case PathType.Plaza:
			return "Plaza";
		default: return "Path";
		}
	}

	public override int GetDestroyCost() {
		RoadMesh mesh = GetComponent<RoadMesh>();
		// Total mesh length times width, rounded up: a 10.2 m Medium path gives 30.6, so the cost
		// is 31.
		return Mathf.CeilToInt(mesh.totalLength * width);
	}

	protected override List<string> GetInfoLines() {
		return base.GetInfoLines();
	}

	protected override string GetPrefabName() {
		return "<empty>";
	}

	protected override void InitFromSaveData(GrfonCollection saveData) {
		pathType = (PathType)saveData.GetInt("pathType", 0);
		// The width is set before the mesh is built, which uses it.
		width = WidthForType(pathType);
		GrfonCollection pointsData = saveData.GetCollection("points", true);
		points.Clear();
		foreach (GrfonValue val in pointsData) {
			points.Add(val.ToVector2());
		}
		CityGlobals world = CityGlobals.instance;
		world.CreateRoadMesh(gameObject, points, width, pathType, true);
		gameObject.layer = LayerMask.NameToLayer("Paths");
	}

	// create and return a path given a list of points
	public static CityPartPath NewPath(List<Vector2> points, PathType type) {
		// Building save data and loading it keeps one creation path; the cast returns null if
		// creation fails.
		GrfonCollection data = new GrfonCollection();
		data["class"] = "CityPartPath";
		data["pathType"] = (int)type;
		GrfonCollection pointsData = new GrfonCollection();
		foreach (Vector2 point in points) {
			pointsData.Add(point.ToGrfon());
		}
		data["points"] = pointsData;

		CityPart newPart = CityPart.CreateFromSaveData(data);
		return newPart as CityPartPath;
	}

	public static float PathCostPerMeter(PathType type) {
		switch (type) {
		case PathType.Small: return 50f;
		case PathType.Boardwalk: return 200f;
		case PathType.Medium: return 100f;
		case PathType.Plaza: return 350f;
		default: return 100f;
		}
	}

	public static float WidthForType(PathType pathType) {
		switch (pathType) {
		case PathType.Small: return 2f;
		case PathType.Boardwalk: return 2.5f;
		case PathType.Medium: return 3f;
		case PathType.Plaza: return 5f;
		default: return 4f;
		}
	}

	// find building sites along both sides of the path and around its ends,
	// keeping only those that match the requested zone and density
	public List<BuildingSite> BuildingSites(float radius, CityGlobals.ZoneType zone, int density) {
		List<BuildingSite> sites = new List<BuildingSite>();
		// Spacing is a quarter of the radius, rounded, and at least 5. Radius 12 gives 3, raised
		// to 5. The side offset clears half the path width plus the radius: radius 12 on a Medium
		// path gives 13.7.
		float pointSeparator = Mathf.Round(radius / 4);
		if (pointSeparator < 5) {
			pointSeparator = 5;
		}
		float distance = radius + width / 2 + 0.2f;	// some epsilon just so the points are not quite sitting on the road
		CityGlobals globe = CityGlobals.instance;
		if (globe == null) {	// can't do this in a unit test
			return sites;
		}
		// Each segment is walked in steps of pointSeparator, with one candidate tested on each
		// side. A segment shorter than one step still gets its pair at the start, and fewer than
		// two points yields no sites.
		for (int n = 0; n < this.points.Count - 1; n++) {
			Vector3 fromPos = globe.MapToGroundPoint(this.points[n]);
			Vector3 toPos = globe.MapToGroundPoint(this.points[n + 1]);
			Vector3 diff = toPos - fromPos;
			double total = diff.magnitude;
			Vector3 unitDiff = diff.normalized;
			float pos = 0;
			while (pos < total) {	// walking along the line
				// this point is along the line
				Vector3 curPointLine = globe.GroundAtPosition(fromPos + pos * unitDiff);
				Vector3 nextPoint = globe.GroundAtPosition(curPointLine + unitDiff);
				Vector3 lineToEdge = new Vector3(-curPointLine.x, 0, -curPointLine.z).normalized;
				// lineToEdge x unitDiff == diff to side
				Vector3 edgeAdd = Vector3.Cross(lineToEdge, (nextPoint - curPointLine).normalized);
				AddSiteIfValid(sites, globe.GroundAtPosition(curPointLine + edgeAdd * distance), curPointLine, radius, zone, density);
				AddSiteIfValid(sites, globe.GroundAtPosition(curPointLine - edgeAdd * distance), curPointLine, radius, zone, density);

				pos += pointSeparator;
			}
			// extra pass on first and last segment for closer buildings at end of segments
			if (n == 0) {
				Vector3 lineToEdge = new Vector3(-fromPos.x, 0, -fromPos.z).normalized;
				Vector3 edgeAdd = Vector3.Cross(lineToEdge, unitDiff);
				AddSiteIfValid(sites, 
				               globe.GroundAtPosition(fromPos - unitDiff * distance),
				               fromPos, radius, zone, density);
				AddSiteIfValid(sites, 
				               globe.GroundAtPosition(fromPos - (unitDiff * 0.7f + edgeAdd * 0.7f).normalized * distance),
				               fromPos, radius, zone, density);
				AddSiteIfValid(sites, 
				               globe.GroundAtPosition(fromPos - (unitDiff * 0.7f - edgeAdd * 0.7f).normalized * distance),
				               fromPos, radius, zone, density);
			}
			if (n == this.points.Count - 2) {
				Vector3 lineToEdge = new Vector3(-toPos.x, 0, -toPos.z).normalized;
				Vector3 edgeAdd = Vector3.Cross(lineToEdge, unitDiff);
				AddSiteIfValid(sites, globe.GroundAtPosition(toPos + unitDiff * distance),
				               toPos, radius, zone, density);
				AddSiteIfValid(sites, globe.GroundAtPosition(toPos + (unitDiff * 0.7f + edgeAdd * 0.7f).normalized * distance),
				               toPos, radius, zone, density);
				AddSiteIfValid(sites, globe.GroundAtPosition(toPos + (unitDiff * 0.7f - edgeAdd * 0.7f).normalized * distance),
				               toPos, radius, zone, density);
			}
		}
		return sites;
	}

	// looks for a point on the path, in mapPos terms, closer to mapPos than bestDist; returns true if one was found
	public bool CloserPointTo(Vector2 mapPos, DimensionMap dmap, ref Vector2 bestPt, ref float bestDist) {
		// The caller seeds bestDist, and values change only when a strictly closer point is found.
		// points must be non-empty because points[0] is read. mapPos is re-wrapped against each
		// segment start so that distances on the wrapping map use the nearest copy.
		bool found = false;

		Vector2 last = points[0];
		for (int n = 1; n < points.Count; ++n) {
			Vector2 current = points[n];
			mapPos = dmap.WrapToClosest(mapPos, last);

			Vector2 point = MathUtils.NearestPointOnLineSegment(last, current, mapPos);
			float dist = (point - mapPos).magnitude;
			if (dist < bestDist) {
				found = true;
				bestPt = point;
				bestDist = dist;
			}

			last = current;
		}

		return found;
	}

	private void AddSiteIfValid(List<BuildingSite> list, Vector3 worldPos, Vector3 faceTo, float buildingRadius, CityGlobals.ZoneType zone, int density) {
		int siteDensity;
		// Default zone and density 0 match any site.
		CityGlobals.ZoneType kind = CityGlobals.instance.ValidBuildingZone(worldPos, buildingRadius, out siteDensity);
		bool zoneOK = (kind == zone || zone == CityGlobals.ZoneType.Default);
		bool densityOK = (siteDensity == density || density == 0);
		if (zoneOK && densityOK) {
			list.Add(new BuildingSite(worldPos, faceTo));
		}
	}
}
