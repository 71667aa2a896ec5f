/*
 * Lists the kinds of condition that can trigger an action.
 */
using UnityEngine;

public enum ActionTriggerType {
	None,
	Once,
	Always,
	InputKey,
	InputButton,
	InputAxis,
	Time,
	Message
}
