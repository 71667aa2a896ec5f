/*
 * Coordinates a tree of MapState children so that at most one is being shown. Zooming out ends the
 * active state and begins the MapState on its parent transform. When a state begins, it reports
 * back here; any other active state is then ended, and listeners receive the new description and
 * whether a parent remains to zoom out to.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapManager : MonoBehaviour
{
	public StringEvent OnChangedState;
	public BoolEvent OnCanZoomOut;
	
	private List<MapState> mapStates;
	
	void Start()
	{
		mapStates = new List<MapState>(GetComponentsInChildren<MapState>());
	}
	
	void Update()
	{
	}
	
	public void ZoomOut()
	{
		MapState from = ActiveState();
		if (from == null)
			return;
		
		// A state's parent transform defines the zoom-out target; at the top of the tree there is
		// none and nothing happens.
		MapState to = from.transform.parent.GetComponent<MapState>();
		if (to == null)
			return;
		
		from.End();
		to.Begin();
	}
	
	public void NoteBegan(MapState state)
	{
		MapState from = ActiveState(state);	// the new state is already transitioning on
		if (from != null && from != state)
			from.End();
		
		OnChangedState.Invoke(state.description);
		// This uses the same parent test as ZoomOut, so the flag says whether a ZoomOut call would
		// do anything.
		OnCanZoomOut.Invoke(state.transform.parent.GetComponent<MapState>() != null);
	}
	
	private MapState ActiveState(MapState except = null)
	{
		if (mapStates == null)		// may've been called before Start()?!?!
			return null;
		
		// Both On and TransitioningOn count as active, and the first match in child order wins.
		foreach (var state in mapStates)
			if (state != except && (state.state == MapState.State.On || state.state == MapState.State.TransitioningOn))
				return state;
		
		return null;
	}
}
