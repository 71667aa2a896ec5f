using UnityEngine;
using UnityEngine.Events;

/* Trigger events, or call a method, when the player has completed a particular project,
 * or doesn't have it.  This is meant mostly for basic puzzles/moments of interaction inside
 * the CityScene, but is likely to have a variety of other uses.
 */
public class HaveProjectTrigger : MonoBehaviour {

	public string projectShortName;
	public enum CheckTime { CheckOnAwake, CheckOnStart };	// Awake is before other scripts might have hidden it; Start is after they could, be careful
	public CheckTime whenToCheck = CheckTime.CheckOnStart;
	public UnityEvent onHaveProject;		// Lets us tie this to methods in ModelFX (including SetActive), audio, etc, w/o scripting
	public UnityEvent onDontHaveProject;
	public BoolEvent onCheck;		// or just tie the outcome to one method with a true/false parameter

	void Awake() {
		if (whenToCheck == CheckTime.CheckOnAwake) {
			CheckNow(); 
		}
	}

	void Start() {
		if (whenToCheck == CheckTime.CheckOnStart) {
			CheckNow(); 
		}
	}

	[ContextMenu("Check Now")]
	public void CheckNow() {
		if (GlobalGameState.HasProject(projectShortName)) {
			if (onHaveProject != null) {
				onHaveProject.Invoke();
			}
			if (onCheck != null) {
				onCheck.Invoke(true);
			}
		} else {
			if (onDontHaveProject != null) {
				onDontHaveProject.Invoke();
			}
			if (onCheck != null) {
				onCheck.Invoke(false);
			}
		}
	}

	[ContextMenu("Test Have Project")]
	public void TestHaveProject() {
		if (onHaveProject != null) {
			onHaveProject.Invoke();
		}
		if (onCheck != null) {
			onCheck.Invoke(true);
		}
	}

	[ContextMenu("Test Don't Have Project")]
	public void TestDontHaveProject() {
		if (onDontHaveProject != null) {
			onDontHaveProject.Invoke();
		}
		if (onCheck != null) {
			onCheck.Invoke(false);
		}
	}
}
