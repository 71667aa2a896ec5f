/*
 * Provides a grid-agnostic A* search. AbstractPathFinder owns the frontier, the visited set and
 * path reconstruction, while subclasses supply neighbors and may replace the step cost, heuristic,
 * goal test and visited key. FindPath resets the reused collections, then repeats DoOneSearchStep,
 * which pops the cheapest node and hands each neighbor to Consider. Consider either records the
 * goal as the solution or scores and enqueues the neighbor. The solution's parent chain is walked
 * back to give the path. PathFinderDelegator fills the hooks from delegates, so callers can search
 * without subclassing.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace AI {
	/// <summary>
	/// Search-tree node; following parent links from any node leads back to the start node, whose
	/// parent is null.
	/// </summary>
	class PathNode {
		public Vector2 mapPos;
		public PathNode parent;
		public float costSoFar;
		public float estTotalCost;
		/// <summary>
		/// Number of moves from the start: 0 for the root, otherwise the parent's count plus one,
		/// so a node three moves out has steps 3.
		/// </summary>
		public int steps;

		public PathNode(Vector2 mapPos, PathNode parent = null, float cost = 0, float estTotal = 0) {
			this.mapPos = mapPos;
			this.parent = parent;
			this.costSoFar = cost;
			this.estTotalCost = estTotal;

			if (this.parent == null) {
				this.steps = 0;
			}
			else {
				this.steps = this.parent.steps + 1;
			}
		}
	}

public abstract class AbstractPathFinder
{
	protected Vector2 startPos, goalPos;
	/// <summary>
	/// Open list kept sorted ascending by estTotalCost through EnqueueNode, so index 0 is the next
	/// node to expand.
	/// </summary>
	private List<PathNode> frontierList;
	/// <summary>
	/// Keys from VisitationKey for every position already enqueued; a position is marked when it is
	/// queued, not when it is expanded.
	/// </summary>
	private HashSet<Vector2> visited;
	private PathNode solution;

	public abstract List<Vector2> Neighbors(Vector2 mapPos);

	public AbstractPathFinder(Vector2 startPos, Vector2 endPos)
	{
		this.startPos = startPos;
		goalPos = endPos;

		// use preallocated lists to save time when running pathfinding repeatedly
		this.frontierList = new List<PathNode>();
		this.visited = new HashSet<Vector2>();
	}

	/**
	 * Find a path from startPos to endPos on a Cartesian grid.
	 *
	 * The maxSteps parameter limits the number of steps from
	 * startPos to return, effectively limiting how far a character
	 * can possibly travel
	 */
	public List<Vector2> FindPath(int maxSteps = -1) {
		// Both collections are reused across calls, so clearing them here keeps a previous search
		// from leaking into this one.
		this.visited.Clear ();
		this.frontierList.Clear ();

		// We don't want to do a lot of work if start and end are the same
		// Find will return an empty path in that case

		this.solution = null;

		// When start equals goal nothing is searched and solution stays null, so the returned path
		// is empty; an exhausted frontier also yields an empty list.
		if (startPos != goalPos) {
			frontierList.Add (new PathNode (startPos));

			// Do search steps until one of:
			//   - no more neighbors to consider and frontier is empty (failure)
			//   - goal has been found (success)
			while (!DoOneSearchStep(maxSteps) && frontierList.Count > 0);
		}

		// Start building the solution path

		var retval = new List<Vector2>();
		// Walks from the goal node back to the root, inserting at the front, so the list runs
		// start to goal and includes both ends; for example, start (0,0) and goal (2,0) on a
		// four-neighbor grid with unit steps gives [(0,0), (1,0), (2,0)].
		for (var node = solution; node != null; node = node.parent) {
			retval.Insert(0, node.mapPos);
		}
		
		return retval;
	}

	/**
	 * A single step in the path finding algorithm. This step is shared by all path-finders
	 * and is responsible for querying neighbors, finding the goal, and choosing the order
	 * of the frontier-list.
	 */
	private bool DoOneSearchStep(int maxSteps) {
		if (frontierList.Count == 0)
			return false;

		// Get the first PathNode from our priority queue, which is kept ordered
		// by the estimated total cost of the path to that node.
		var node = frontierList [0];
		frontierList.RemoveAt (0);

		var neighbors = Neighbors(node.mapPos);

		// The node has already been removed, so a null neighbor list simply drops it; FindPath's
		// loop continues while other frontier nodes remain.
		if (neighbors == null)
			return false;

		// Traverse the neighbors in order so the search is consistent
		foreach (Vector2 neighbor in neighbors) {
			// Neighbors are handled in the order the subclass returns them, and the first one that
			// satisfies the goal ends the search at once, even before cheaper frontier nodes are
			// expanded.
			if (Consider(neighbor, node, maxSteps))
				return true;  // search came back with a solution
		}

		return false;
	}

	/**
   * A single step in the path finding algorithm that considers a
   * specific neighbor, returns true if this step resulted in a solution
   */
	private bool Consider(Vector2 mapPos, PathNode parent, int maxSteps) {
		// Check if this explored node is the goal, then we can build the solution path from it.
		if (SatisfiesGoal(mapPos)) {
			// The goal is tested before the visited and step-limit checks, so it is accepted even
			// from a parent already at the limit: with maxSteps 2 and a parent at steps 2, the
			// solution node has steps 3.
			solution = new PathNode(mapPos, parent);
			return true;
		}

		// Because positions are marked when first enqueued, a later, cheaper route to the same key
		// is ignored rather than used to update the queued node.
		if (visited.Contains (VisitationKey(mapPos)))
			return false;

		// are we at our step limit?
		if (maxSteps > 0 && parent.steps >= maxSteps)
			return false;
				
		// With the delegator's default unit step cost, costThusFar equals the step count; a node
		// two moves out that is three cells from the goal in a straight line gets estTotal 2 + 3 =
		// 5.
		float costThusFar = parent.costSoFar + StepCost(parent.mapPos, mapPos);
		float estToGoal = EstimateRemainingCost (mapPos, goalPos);

		// A* search: use the cost so far plus the estimated
		// cost to goal as the priority.
		float estTotal = costThusFar + estToGoal;

		EnqueueNode(new PathNode(mapPos, parent, costThusFar, estTotal));
		visited.Add(VisitationKey(mapPos));

		return false;
	}

	/**
	 * This method uses insertion sort O(n) to maintain an order based on the
	 * estimated cost of the paths in the priority queue (frontierList). Ensures that the next node removed from the queue - frontierList[0] is the lowest cost path.
	 */
	private void EnqueueNode(PathNode node) {
		int i;

		// Stops at the first entry whose cost is greater than or equal, so a new node goes ahead
		// of queued nodes with the same estimate; inserting cost 5 into [3, 5, 7] gives [3, 5
		// (new), 5, 7].
		for (i = 0; i < frontierList.Count; ++i)
			if (frontierList [i].estTotalCost >= node.estTotalCost)
				break;

		frontierList.Insert (i, node);
	}

	/**
	 * Depending on how they were initialized, each path finder can have a different
	 * state that defines the 'goal'. This method checks if the resulting path has reached
	 * that state
	 */
	protected virtual bool SatisfiesGoal(Vector2 mapPos) {
		return mapPos == goalPos;
	}

	/**
	 * Each pathfinder can use a different comparison method to decide if
	 * a node was visited already
	 */
	protected virtual Vector2 VisitationKey(Vector2 mapPos) { 
		// Subclasses can map several positions to one key so that they count as visited together.
		return mapPos;
	}

	/**
	 * Calculate the cost of a step between two points.
	 */
	public virtual float StepCost(Vector2 fromPos, Vector2 toPos)
	{
		return Vector2.Distance(fromPos, toPos);
	}

	/**
	 * Calculate a heuristic for the distance of a node to the goal
	 */
	public virtual float EstimateRemainingCost(Vector2 fromPos, Vector2 goalPos)
	{
		return Vector2.Distance(fromPos, goalPos);
	}
}


// N.B. - hook up method as delegate's targets here
public class PathFinderDelegator : AbstractPathFinder
{
	NeighborsDelegate neighborsDelegate;
	StepCostDelegate stepCostDelegate;
	EstRemainingCostDelegate estRemainingCostDelegate;

	public PathFinderDelegator (Vector2 startPos, Vector2 endPos, NeighborsDelegate neighbors, StepCostDelegate stepCost = null, EstRemainingCostDelegate estRemainingCost = null)
		:base(startPos, endPos)
	{
		this.neighborsDelegate = neighbors;
		this.stepCostDelegate = stepCost;
		this.estRemainingCostDelegate = estRemainingCost;
	}

	/**
	 * Calculate the cost of a step between two points. Defaults to 1
	 * when no step cost delegate is given
	 */
	public override float StepCost(Vector2 fromPos, Vector2 toPos)
	{
		// A null step cost delegate makes every move cost 1, unlike the base class, which uses
		// Euclidean distance.
		if (stepCostDelegate != null)
			return stepCostDelegate(this, fromPos, toPos);
		return 1.0f;
	}

	/**
	 * Calculate a heuristic for the distance of a node to the goal
	 */
	public override float EstimateRemainingCost(Vector2 fromPos, Vector2 goalPos) {
		if (estRemainingCostDelegate != null)
			return estRemainingCostDelegate(this, fromPos, goalPos);
		// Without a delegate the heuristic falls back to straight-line distance, as in the base
		// class.
		return Vector2.Distance(fromPos, goalPos);
	}

	public override List<Vector2> Neighbors(Vector2 mapPos) {
		// The neighbors delegate is called as given; if it returns null, that expansion ends with
		// no children.
		return neighborsDelegate (this, mapPos);
	}
}
}
