/*
 * Fires one of two inspector-assigned events, depending on whether the global game mode is
 * standard or sandbox. The check runs in Awake or Start, as chosen by whenToCheck. Context-menu
 * entries can run the check or fire either event directly for testing.
 */
using UnityEngine;
using UnityEngine.Events;

// A script to trigger different behavior for standard vs. sandbox games.

public class GameModeTrigger : MonoBehaviour {
	public enum CheckTime {
		CheckOnAwake,
		CheckOnStart
	}

	public UnityEvent onStandardGame;
	public UnityEvent onSandboxGame;

	public CheckTime whenToCheck = CheckTime.CheckOnStart;

	// Use this for initialization
	void Awake() {
		if (whenToCheck == CheckTime.CheckOnAwake) {
			CheckNow();
		}
	}

	void Start () {
		if (whenToCheck == CheckTime.CheckOnStart) {
			CheckNow();
		}
	}
	
	[ContextMenu("Check Now")]
	public void CheckNow() {
		switch (GlobalGameState.gameMode) {
		case GlobalGameState.GameMode.Standard:
			ExecuteIfNotNull(onStandardGame);
			break;
		case GlobalGameState.GameMode.Sandbox:
			ExecuteIfNotNull(onSandboxGame);
			break;
		}
	}

	/// <summary>
	/// Events left unassigned are skipped rather than invoked.
	/// </summary>
	void ExecuteIfNotNull(UnityEvent evt) {
		if (evt != null) {
			evt.Invoke();
		}
	}

	[ContextMenu("Test as Standard")]
	public void TestAsStandard() {
		ExecuteIfNotNull(onStandardGame);
	}

	[ContextMenu("Test as Sandbox")]
	public void TestAsSandbox() {
		ExecuteIfNotNull(onSandboxGame);
	}

}
