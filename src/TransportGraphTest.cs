/*
 * Test scene for route finding. It builds a cylindrical map 200 units around, gathers every
 * CityPartPath in the scene, feeds them to a TransportGraph, and draws the paths, graph edges and
 * nodes as Vectrosity lines. Graph coordinates are centered on the screen, so every drawn point is
 * shifted by origin. Update redraws the red trip route whenever tripStart or tripEnd changes.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Vectrosity;
#pragma warning disable 618

public class TransportGraphTest : MonoBehaviour {
	Vector2 origin;
	public Vector2 tripStart = new Vector2(-150, 60);
	public Vector2 tripEnd = new Vector2(-120, -50);
	
	private TransportGraph tg;
	Vector2 lastStart;
	Vector2 lastEnd;
	private VectorLine tripLine;
	
	// Use this for initialization
	void Start () {
		origin = new Vector2(Screen.width/2, Screen.height/2);

		float circumference = 200;
		// The radius is the circumference over pi, about 63.66 for 200.
		float radius = circumference/Mathf.PI;
		DimensionMap map = new CylindricalMap(radius, circumference);
		
		Rect r = map.MapRange();
		Debug.Log("Map range: "+r);
		DrawRect(r, Color.green);
		
		List<CityPartPath> paths = new List<CityPartPath>();

		CityPartPath[] foundpaths = FindObjectsOfType<CityPartPath>();

		foreach (CityPartPath p in foundpaths) {
			paths.Add(p);
			DrawPath(p.points, Color.gray);
		}
	
		tg = new TransportGraph();
		tg.SetPaths(paths, map);
		
		// Just run a number of times to converge
		// In real scenarios, execute on different frames
		for (int i=0; i<1000; ++i) {
			tg.Update();
		}

		int edgeCount = 0;
		int nodeCount = 0;

		// Gap edges are drawn blue and other edges cyan. Each node is a 6 by 6 orange square
		// centred on it.
		tg.DoForEachEdge(
			delegate (Vector2 p0, Vector2 p1, bool isGap) { 
				List<Vector2> points = new List<Vector2>{p0, p1};
				DrawPath(points, isGap? Color.blue : Color.cyan);
				edgeCount++;
			}
		);
		
		tg.DoForEachNode(
			delegate (Vector2 n) { 
				DrawRect(new Rect(n.x-3, n.y-3, 6, 6), new Color(1, 0.5f, 0));
				nodeCount++;
			}
		);
		
		Debug.Log("Finished processing with "+nodeCount+" nodes and "+edgeCount+" edges");
	}
	
	void Update() {
		// lastStart and lastEnd start at zero, so the route is drawn on the first frame unless
		// both ends are zero. When no path is found, a zero-length line is left at tripStart.
		if (tripStart != lastStart || tripEnd != lastEnd)
		{
			if (tripLine == null) {
				tripLine = new VectorLine("Trip", new List<Vector2>(), 3);
				tripLine.color = Color.red;
				tripLine.lineType = LineType.Continuous;
			}
			List<Vector2> path = tg.FindPath(tripStart, tripEnd);
			if (path == null) {
				tripLine.points2 = new List<Vector2>{tripStart, tripStart};	
			} else {
				for (int i=0; i<path.Count; i++) {
					path[i] += origin;
				}
				tripLine.points2 = path;
			}
			tripLine.Draw();
			
			lastStart = tripStart;
			lastEnd = tripEnd;
		}
	}
	
	void DrawRect(Rect r, Color color) {
		VectorLine line = new VectorLine("Rect "+r, new List<Vector2>(8), 1);
		line.color = color;
		line.MakeRect(new Rect(r.min+origin, r.size));
		line.Draw();
	}
	
	void DrawPath(List<Vector2> points, Color color) {
		VectorLine line = new VectorLine("Path from "+points[0]+" to "+points[points.Count-1], points.Select((p) => p+origin).ToList(), 1);
		line.color = color;
		line.Draw();
	}
}
