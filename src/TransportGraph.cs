/*
 * The walking network of a city, in map coordinates. Its nodes are the points of the path parts and
 * the places where two paths cross; edges join neighbouring nodes along each path, and gap edges
 * join the end of a path to the nearest point of another path that it stops short of (within
 * gapDistance). SetPaths and AddPath only queue paths: Update, called every frame, works them into
 * the graph a bounded amount of comparison work per call, so a big city is joined up over several
 * frames. FindPath snaps both ends to the nearest path and searches the graph with
 * AI.PathFinderDelegator, using the map distance as step cost and estimate. Maps wrap around, so
 * node positions are kept in the map's range (Limit) and the route returned is unwrapped point by
 * point (WrapToClosest), so consecutive points never jump across the seam.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TransportGraph {

	// A node on one path: where along the path it lies (segment index plus the fraction of that
	// segment) and the node it is.
	class Stop {
		public float param;
		public Vector2 key;

		public Stop(float param, Vector2 key) {
			this.param = param;
			this.key = key;
		}
	}

	// An edge that is not a stretch of path: a gap edge, or a join of two nodes at one spot.
	class Link {
		public Vector2 a, b;
		public bool gap;

		public Link(Vector2 a, Vector2 b, bool gap) {
			this.a = a;
			this.b = b;
			this.gap = gap;
		}
	}

	// How close a path's end must come to another path to be joined to it by a gap edge.
	const float gapDistance = 10f;
	// Points closer than this along one path are the same node.
	const float sameNodeDistance = 0.05f;
	// Segment comparisons Update may do in one call.
	const int workPerUpdate = 500;

	DimensionMap map;
	// The stops of every path in the graph, sorted by param; includes the path being worked in.
	Dictionary<CityPartPath, List<Stop>> stops = new Dictionary<CityPartPath, List<Stop>>();
	// Paths already compared with each other.
	List<CityPartPath> joined = new List<CityPartPath>();
	Queue<CityPartPath> pending = new Queue<CityPartPath>();
	// The path being compared with the joined paths, and the index of the next one to compare.
	CityPartPath current;
	int nextOther;
	List<Link> links = new List<Link>();

	// Built from stops and links when first needed after a change; null means out of date.
	Dictionary<Vector2, List<Vector2>> adjacency;
	List<Link> edges;


	/// <summary>
	/// Forgets the graph and queues every path; Update then builds the graph anew.
	/// </summary>
	public void SetPaths(List<CityPartPath> paths, DimensionMap dimensionMap) {
		map = dimensionMap;
		stops.Clear();
		joined.Clear();
		pending.Clear();
		links.Clear();
		current = null;
		adjacency = null;
		foreach (CityPartPath path in paths) {
			AddPath(path);
		}
	}


	/// <summary>
	/// Queues one more path; one already in the graph or queued is ignored.
	/// </summary>
	public void AddPath(CityPartPath path) {
		if (path == null || path == current || stops.ContainsKey(path) || pending.Contains(path)) {
			return;
		}
		pending.Enqueue(path);
	}


	/// <summary>
	/// Works queued paths into the graph: each is compared with every path already in it, for
	/// crossings and for ends that come near. Stops after about workPerUpdate segment comparisons.
	/// </summary>
	public void Update() {
		if (map == null) {
			return;
		}
		int work = 0;
		while (work < workPerUpdate) {
			if (current == null) {
				if (pending.Count == 0) {
					return;
				}
				current = pending.Dequeue();
				// A path destroyed while queued, or without a segment, is skipped.
				if (current == null || current.points.Count < 2) {
					current = null;
					continue;
				}
				List<Stop> list = new List<Stop>();
				for (int i = 0; i < current.points.Count; i++) {
					list.Add(new Stop(i, Canon(current.points[i])));
				}
				stops[current] = list;
				nextOther = 0;
				adjacency = null;
				work += list.Count;
			}
			else if (nextOther < joined.Count) {
				work += Join(current, joined[nextOther++]);
			}
			else {
				joined.Add(current);
				current = null;
			}
		}
	}


	public void DoForEachNode(Action<Vector2> action) {
		BuildAdjacency();
		foreach (Vector2 node in adjacency.Keys) {
			action(node);
		}
	}


	/// <summary>
	/// Calls action for each edge once; the second end is the copy nearest the first, so an edge
	/// over the map's seam is short.
	/// </summary>
	public void DoForEachEdge(Action<Vector2, Vector2, bool> action) {
		BuildAdjacency();
		foreach (Link edge in edges) {
			action(edge.a, Near(edge.b, edge.a), edge.gap);
		}
	}


	/// <summary>
	/// Route from the path point nearest from to the path point nearest to, as map points in order,
	/// each one wrapped next to the one before; at least two points. Null if there are no paths or
	/// the two points' paths are not connected.
	/// </summary>
	public List<Vector2> FindPath(Vector2 from, Vector2 to) {
		if (map == null) {
			return null;
		}
		BuildAdjacency();

		CityPartPath startPath, goalPath;
		float startParam, goalParam;
		Vector2 startPt, goalPt;
		if (!Snap(from, out startPath, out startParam, out startPt) || !Snap(to, out goalPath, out goalParam, out goalPt)) {
			return null;
		}
		Vector2 startKey = Canon(startPt);
		Vector2 goalKey = Canon(goalPt);
		if (startKey == goalKey) {
			return new List<Vector2> { startPt, Near(goalPt, startPt) };
		}

		// The snapped ends join the graph at the stops on either side of them.
		Dictionary<Vector2, List<Vector2>> extra = new Dictionary<Vector2, List<Vector2>>();
		Stop[] startSides = Sides(startPath, startParam);
		Stop[] goalSides = Sides(goalPath, goalParam);
		foreach (Stop s in startSides) {
			AddNeighbor(extra, startKey, s.key);
		}
		foreach (Stop s in goalSides) {
			AddNeighbor(extra, s.key, goalKey);
		}
		// Both ends between the same two stops: walk straight there.
		if (startPath == goalPath && startSides[0] == goalSides[0] && startSides[1] == goalSides[1]) {
			AddNeighbor(extra, startKey, goalKey);
		}

		AI.PathFinderDelegator finder = new AI.PathFinderDelegator(startKey, goalKey,
			(pf, p) => {
				List<Vector2> result = new List<Vector2>();
				List<Vector2> list;
				if (adjacency.TryGetValue(p, out list)) {
					result.AddRange(list);
				}
				if (extra.TryGetValue(p, out list)) {
					result.AddRange(list);
				}
				return result;
			},
			(pf, p0, p1) => map.Distance(p0, p1),
			(pf, p, goal) => map.Distance(p, goal));
		List<Vector2> route = finder.FindPath();
		if (route.Count < 2) {
			return null;
		}
		// Unwrap, so the walker never jumps across the seam between two points.
		for (int i = 1; i < route.Count; i++) {
			route[i] = Near(route[i], route[i - 1]);
		}
		return route;
	}


	// Private stuff ///////////////////////////

	/// <summary>
	/// Compares two paths: adds a node where their segments cross and gap edges where an end of
	/// either comes near the other. Returns the work done, in segment comparisons.
	/// </summary>
	int Join(CityPartPath a, CityPartPath b) {
		int work = 0;
		List<Vector2> pa = a.points;
		List<Vector2> pb = b.points;
		float width = map.MapRange().width;
		for (int i = 0; i < pa.Count - 1; i++) {
			Vector2 a0 = pa[i];
			Vector2 a1 = pa[i + 1];
			for (int j = 0; j < pb.Count - 1; j++) {
				work++;
				Vector2 b0 = pb[j];
				Vector2 b1 = pb[j + 1];
				// Try b's segment at the copy nearest a's segment, and one map width to either side.
				Vector2 midB = (b0 + b1) / 2;
				float shiftX = Near(midB, (a0 + a1) / 2).x - midB.x;
				int copies = map.WrapsInX() ? 1 : 0;
				for (int k = -copies; k <= copies; k++) {
					Vector2 shift = new Vector2(shiftX + k * width, 0);
					float t, u;
					if (SegmentsCross(a0, a1, b0 + shift, b1 + shift, out t, out u)) {
						AddCrossing(a, i + t, b, j + u, a0 + (a1 - a0) * t);
					}
				}
			}
		}
		work += JoinEnd(a, 0, b) + JoinEnd(a, pa.Count - 1, b);
		work += JoinEnd(b, 0, a) + JoinEnd(b, pb.Count - 1, a);
		return work;
	}


	/// <summary>
	/// Joins the point at pointIndex of path (one of its ends) to the nearest point of other, if
	/// that is within gapDistance: a gap edge, or the same node when they touch.
	/// </summary>
	int JoinEnd(CityPartPath path, int pointIndex, CityPartPath other) {
		float param, dist;
		Vector2 near;
		if (!NearestOnPath(other, path.points[pointIndex], gapDistance, out param, out near, out dist)) {
			return other.points.Count;
		}
		Stop end = StopNear(path, pointIndex);
		Stop target = StopNear(other, param);
		if (target == null) {
			target = Insert(other, param, dist < sameNodeDistance ? end.key : Canon(near));
		}
		if (!target.key.Equals(end.key) && !Linked(end.key, target.key)) {
			links.Add(new Link(end.key, target.key, dist >= sameNodeDistance));
			adjacency = null;
		}
		return other.points.Count;
	}


	/// <summary>
	/// Puts one node where path a (at paramA) crosses path b (at paramB), reusing a stop either
	/// path already has there.
	/// </summary>
	void AddCrossing(CityPartPath a, float paramA, CityPartPath b, float paramB, Vector2 point) {
		Stop sa = StopNear(a, paramA);
		Stop sb = StopNear(b, paramB);
		Vector2 key = sa != null ? sa.key : (sb != null ? sb.key : Canon(point));
		if (sa == null) {
			Insert(a, paramA, key);
		}
		if (sb == null) {
			Insert(b, paramB, key);
		}
		else if (!sb.key.Equals(key) && !Linked(key, sb.key)) {
			// Both paths already had a node here: join the two.
			links.Add(new Link(key, sb.key, false));
		}
		adjacency = null;
	}


	void AddNeighbor(Dictionary<Vector2, List<Vector2>> dict, Vector2 from, Vector2 to) {
		List<Vector2> list;
		if (!dict.TryGetValue(from, out list)) {
			list = new List<Vector2>();
			dict[from] = list;
		}
		list.Add(to);
	}


	/// <summary>
	/// Rebuilds the node and edge lists from the stops and links, if anything changed since.
	/// </summary>
	void BuildAdjacency() {
		if (adjacency != null) {
			return;
		}
		adjacency = new Dictionary<Vector2, List<Vector2>>();
		edges = new List<Link>();
		foreach (List<Stop> list in stops.Values) {
			for (int i = 0; i < list.Count; i++) {
				if (!adjacency.ContainsKey(list[i].key)) {
					adjacency[list[i].key] = new List<Vector2>();
				}
				if (i > 0 && !list[i].key.Equals(list[i - 1].key)) {
					Connect(list[i - 1].key, list[i].key, false);
				}
			}
		}
		foreach (Link link in links) {
			Connect(link.a, link.b, link.gap);
		}
	}


	/// <summary>
	/// Node key of a map point: x brought into the map's range on maps that wrap.
	/// </summary>
	Vector2 Canon(Vector2 p) {
		if (!map.WrapsInX()) {
			return p;
		}
		return new Vector2(map.Limit(p).x, p.y);
	}


	void Connect(Vector2 a, Vector2 b, bool gap) {
		AddNeighbor(adjacency, a, b);
		AddNeighbor(adjacency, b, a);
		edges.Add(new Link(a, b, gap));
	}


	Stop Insert(CityPartPath path, float param, Vector2 key) {
		List<Stop> list = stops[path];
		int i = 0;
		while (i < list.Count && list[i].param <= param) {
			i++;
		}
		Stop stop = new Stop(param, key);
		list.Insert(i, stop);
		adjacency = null;
		return stop;
	}


	bool Linked(Vector2 a, Vector2 b) {
		foreach (Link link in links) {
			if ((link.a.Equals(a) && link.b.Equals(b)) || (link.a.Equals(b) && link.b.Equals(a))) {
				return true;
			}
		}
		return false;
	}


	/// <summary>
	/// The copy of p nearest to closeTo on maps that wrap (only x changes); p itself otherwise.
	/// </summary>
	Vector2 Near(Vector2 p, Vector2 closeTo) {
		if (!map.WrapsInX()) {
			return p;
		}
		return new Vector2(map.WrapToClosest(p, closeTo).x, p.y);
	}


	/// <summary>
	/// Finds the point of path nearest p, within maxDist, as CityPartPath.CloserPointTo does, and
	/// also gives where along the path it lies.
	/// </summary>
	bool NearestOnPath(CityPartPath path, Vector2 p, float maxDist, out float param, out Vector2 point, out float dist) {
		bool found = false;
		param = 0;
		point = p;
		dist = maxDist;
		List<Vector2> pts = path.points;
		for (int n = 1; n < pts.Count; n++) {
			Vector2 a = pts[n - 1];
			Vector2 b = pts[n];
			Vector2 q = Near(p, a);
			Vector2 c = MathUtils.NearestPointOnLineSegment(a, b, q);
			float d = (c - q).magnitude;
			if (d < dist) {
				found = true;
				dist = d;
				point = c;
				float len2 = (b - a).sqrMagnitude;
				param = n - 1 + (len2 > 0 ? Mathf.Clamp01(Vector2.Dot(c - a, b - a) / len2) : 0);
			}
		}
		return found;
	}


	/// <summary>
	/// The point at param along path, in the path's own coordinates.
	/// </summary>
	Vector2 PointAt(CityPartPath path, float param) {
		List<Vector2> pts = path.points;
		int i = Mathf.Clamp((int)param, 0, pts.Count - 2);
		return pts[i] + (pts[i + 1] - pts[i]) * (param - i);
	}


	static bool SegmentsCross(Vector2 p0, Vector2 p1, Vector2 q0, Vector2 q1, out float t, out float u) {
		t = u = 0;
		Vector2 r = p1 - p0;
		Vector2 s = q1 - q0;
		float denom = r.x * s.y - r.y * s.x;
		// Parallel (or zero-length) segments never cross; ends near a path get gap edges instead.
		if (Mathf.Abs(denom) <= 1e-6f * r.magnitude * s.magnitude) {
			return false;
		}
		Vector2 qp = q0 - p0;
		t = (qp.x * s.y - qp.y * s.x) / denom;
		u = (qp.x * r.y - qp.y * r.x) / denom;
		return t >= 0 && t <= 1 && u >= 0 && u <= 1;
	}


	/// <summary>
	/// The stops just before and just after param along path (the same stop twice when param is on
	/// one).
	/// </summary>
	Stop[] Sides(CityPartPath path, float param) {
		List<Stop> list = stops[path];
		Stop before = list[0];
		Stop after = list[list.Count - 1];
		foreach (Stop s in list) {
			if (s.param <= param) {
				before = s;
			}
		}
		for (int i = list.Count - 1; i >= 0; i--) {
			if (list[i].param >= param) {
				after = list[i];
			}
		}
		return new Stop[] { before, after };
	}


	/// <summary>
	/// The nearest point of any path in the graph to mapPos, found with CityPartPath.CloserPointTo.
	/// </summary>
	bool Snap(Vector2 mapPos, out CityPartPath bestPath, out float param, out Vector2 bestPt) {
		bestPath = null;
		param = 0;
		bestPt = mapPos;
		float bestDist = float.PositiveInfinity;
		foreach (CityPartPath path in stops.Keys) {
			if (path.CloserPointTo(mapPos, map, ref bestPt, ref bestDist)) {
				bestPath = path;
			}
		}
		if (ReferenceEquals(bestPath, null)) {
			return false;
		}
		float dist;
		Vector2 onPath;
		NearestOnPath(bestPath, bestPt, float.PositiveInfinity, out param, out onPath, out dist);
		return true;
	}


	/// <summary>
	/// A stop of path within sameNodeDistance of the point at param, or null.
	/// </summary>
	Stop StopNear(CityPartPath path, float param) {
		Vector2 p = PointAt(path, param);
		foreach (Stop s in stops[path]) {
			if ((PointAt(path, s.param) - p).magnitude < sameNodeDistance) {
				return s;
			}
		}
		return null;
	}
}
