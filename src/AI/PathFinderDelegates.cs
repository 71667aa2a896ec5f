/*
 * Callback signatures that let a path finder's neighbor lookup, remaining-cost estimate and
 * per-step cost be swapped between uses.
 */
using System.Collections.Generic;

namespace AI
{
	public delegate List<UnityEngine.Vector2> NeighborsDelegate(AbstractPathFinder pf, UnityEngine.Vector2 mapPos);
	public delegate float EstRemainingCostDelegate(AbstractPathFinder pf, UnityEngine.Vector2 fromPos, UnityEngine.Vector2 goalPos);
	public delegate float StepCostDelegate(AbstractPathFinder pf, UnityEngine.Vector2 fromPos, UnityEngine.Vector2 toPos);
}
