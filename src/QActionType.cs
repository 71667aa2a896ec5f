/*
 * Names the action kinds: absolute or relative moves and rotations, destroying, and waiting.
 */
using UnityEngine;

public enum QActionType {
	MoveTo,
	MoveRelative,
	RotateTo,
	RotateRelative,
	Destroy,
	Wait
}
