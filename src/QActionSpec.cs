/*
 * One queued action as set up in the Inspector: its kind, its target (a position, or Euler angles
 * for rotations) and how long it takes. ActionQueue turns each into a QActionBase.
 */
using System;
using UnityEngine;

[Serializable]
public class QActionSpec {
	public QActionType type;
	public Vector3 target;
	public float duration = 1f;
}
