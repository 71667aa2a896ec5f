/*
 * Records a world-space attachment point on a part and the part attached there. Both parts are
 * held through weak references, so this record does not keep them alive.
 */
using System.Collections.Generic;
using UnityEngine;

public class AttachmentInfo {
	System.WeakReference _owner;
	System.WeakReference _target;
	public Vector3 position;

	// Only used by the builder right now.
	public GameObject ballIndicator;

	public AttachmentInfo(HabPart owner, Vector3 localPos) {
		_owner = new System.WeakReference(owner);
		// Goes through the localPosition setter, which needs _owner assigned first to convert to
		// world space.
		localPosition = localPos;
	}

	public override string ToString ()
	{
		return string.Format ("[AttachmentInfo: owner={0}, position={2}]", owner, target, position);
	}

	public HabPart owner {
		get { return _owner.Target as HabPart; }
	}

	public HabPart target {
		get { return _target==null ? null : _target.Target as HabPart; }
		set { _target = value==null ? null : new System.WeakReference(value); }
	}

	public Vector3 localPosition {
		// Both directions need the owner still alive; the position field itself stays in world
		// space.
		get { return owner.transform.InverseTransformPoint(position); }
		set { position = owner.transform.TransformPoint(value); }
	}

	public void ShiftDelta(Vector3 worldDelta, List<HabPart> alreadyShifted = null) {
		position += worldDelta;
		var t = target;
		if (t != null) {
			// Shifting carries the attached part along, but a part already in alreadyShifted is
			// not moved again.
			if (alreadyShifted == null || !alreadyShifted.Contains(t)) {
				t.ShiftDelta(worldDelta, alreadyShifted);
			}
		}
		// Only used by the builder right now.
		if (ballIndicator != null) ballIndicator.transform.position = position;
	}

	public void ShiftTo(Vector3 newWorldPos, List<HabPart> alreadyShifted = null) {
		ShiftDelta(newWorldPos - position, alreadyShifted);
	}

	public void ShiftToLocal(Vector3 newLocalPos, List<HabPart> alreadyShifted = null) {
		ShiftTo(owner.transform.TransformPoint(newLocalPos), alreadyShifted);
	}

}
