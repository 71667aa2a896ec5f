using UnityEngine;

/// <summary>
/// Match transform.
/// 
/// Matchs this GameObject's position, rotation, and scale to the same of a given
/// transform on LateUpdate() exactly.
/// </summary>
public class MatchTransform : MonoBehaviour
{
    // Match this transform
    public Transform transformToMatch;
 
    // Public Matching flags.
    public bool matchPosition = true;
    public bool matchRotation = true;
    public bool matchScale = true;

	void LateUpdate() {
	
		if (transformToMatch == null) {
			
			Debug.LogError ("MatchTransform: transformToMatch is null on " + gameObject.name);
			return;
			
		}
		
		if (matchPosition) transform.position = transformToMatch.position;
		if (matchRotation) transform.rotation = transformToMatch.rotation;
		if (matchScale) transform.localScale = transformToMatch.localScale;

	}

}
