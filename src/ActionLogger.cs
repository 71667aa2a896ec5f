/*
 * Writes each noted action to the console, in the editor only.
 */
using UnityEngine;

public class ActionLogger : ActionWatcher
{

	protected override void NoteAction(Action.Base action) {
		if (Application.isEditor) Debug.Log("Action: " + action);
	}
}
