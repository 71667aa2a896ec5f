using UnityEngine;

/// <summary>
/// Match FOV to a camera.
/// 
/// Forces FOV to be the same as a given Camera's FOV on LateUpdate().
/// 
/// Note: The GUI camera needs to be set to match the main camera's FOV if using NGUI
/// for single touch control support. Also, disable rotation of the GUI camera.
/// </summary>
public class MatchFOV : MonoBehaviour
{
    // Camera to match FOV with.
    public Camera cameraToMatch;
 
	void LateUpdate() {
	
		if (cameraToMatch == null) {
			
			Debug.LogError ("MatchFOV: cameraToMatch is null");
			return;
			
		}

		this.GetComponent<Camera>().fieldOfView = cameraToMatch.fieldOfView;

	}

}
