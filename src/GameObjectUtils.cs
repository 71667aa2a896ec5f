/*
 * Extension methods for walking and editing a scene object's transform hierarchy: relayering a
 * subtree, finding the first object on a layer, testing ancestry, and replacing one coordinate of
 * a world or local position. Each position setter reads the whole vector, changes one component
 * and writes it back, because Transform.position is returned by value and its fields can't be
 * assigned in place.
 */
using UnityEngine;

public static class GameObjectUtils {
	// Sets the layer on this object and all its children that are on the passed layer to change.
	public static void SetLayerRecursively(this GameObject gameObject, int newLayer, int layerToChange = 0)
	{
		if(gameObject.layer == layerToChange)
			gameObject.layer = newLayer;
		
		Transform transform = gameObject.transform;
		for(int i=0; i<transform.childCount; i++)
			SetLayerRecursively(transform.GetChild(i).gameObject, newLayer, layerToChange);
	}

	// Returns the first child in this object's heirarchy to have a certain layer.
	public static Transform FirstChildInLayer(this Transform transform, int layer)
	{
		if(transform.gameObject.layer == layer)
			return transform;
		
		for(int i=0; i<transform.childCount; i++)
		{
			Transform child = transform.GetChild(i);
			if(child.gameObject.layer == layer)
				return child;
			if(child.GetChildCount() > 0)
			{
				child = child.FirstChildInLayer(layer);
				if(child != null)
					return child;
			}
		}
		
		return null;
	}

	// Does this object contain some other as a child?
	public static bool Contains(this GameObject gameObject, GameObject potentialChild)
	{
		Transform searching = gameObject.transform;
		for(Transform t = potentialChild.transform.parent; t != null; t=t.parent)
		{
			if(t == searching)
				return true;
		}
		return false;
	}

	// Set one member of a vector.
	public static void SetX(this Transform transform, float x)
	{
		Vector3 position = transform.position;
		position.x = x;
		transform.position = position;
	}
	public static void SetY(this Transform transform, float y)
	{
		Vector3 position = transform.position;
		position.y = y;
		transform.position = position;
	}
	public static void SetZ(this Transform transform, float z)
	{
		Vector3 position = transform.position;
		position.z = z;
		transform.position = position;
	}

	// Set member of local position
	public static void SetLocalX(this Transform transform, float x)
	{
		var pos = transform.localPosition;
		pos.x = x;
		transform.localPosition = pos;
	}
	public static void SetLocalY(this Transform transform, float y)
	{
		var pos = transform.localPosition;
		pos.y = y;
		transform.localPosition = pos;
	}
	public static void SetLocalZ(this Transform transform, float z)
	{
		var pos = transform.localPosition;
		pos.z = z;
		transform.localPosition = pos;
	}


}
