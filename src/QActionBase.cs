/*
 * A queued action that ActionQueue plays over its duration: Start takes the queue's pose,
 * Continue moves toward the target as t goes from 0 to 1, and Finish ends exactly on it.
 */
using UnityEngine;

public abstract class QActionBase {
	public virtual void Start(ActionQueue queue) {
	}

	public virtual void Continue(ActionQueue queue, float t) {
	}

	public virtual void Finish(ActionQueue queue) {
		Continue(queue, 1f);
	}
}

public class QActionMoveTo : QActionBase {
	protected Vector3 target;
	protected Vector3 from;

	public QActionMoveTo(Vector3 target) {
		this.target = target;
	}

	protected virtual Vector3 Destination() {
		return target;
	}

	public override void Start(ActionQueue queue) {
		from = queue.transform.position;
	}

	public override void Continue(ActionQueue queue, float t) {
		queue.transform.position = Vector3.Lerp(from, Destination(), t);
	}

	// Set outright: the lerp at t = 1 can miss the target by a rounding step.
	public override void Finish(ActionQueue queue) {
		queue.transform.position = Destination();
	}
}

public class QActionMoveRelative : QActionMoveTo {
	public QActionMoveRelative(Vector3 offset) : base(offset) {
	}

	protected override Vector3 Destination() {
		return from + target;
	}
}

public class QActionRotateTo : QActionBase {
	protected Quaternion target;
	protected Quaternion from;

	public QActionRotateTo(Quaternion target) {
		this.target = target;
	}

	protected virtual Quaternion Destination() {
		return target;
	}

	public override void Start(ActionQueue queue) {
		from = queue.transform.rotation;
	}

	public override void Continue(ActionQueue queue, float t) {
		queue.transform.rotation = Quaternion.Slerp(from, Destination(), t);
	}

	public override void Finish(ActionQueue queue) {
		queue.transform.rotation = Destination();
	}
}

public class QActionRotateRelative : QActionRotateTo {
	public QActionRotateRelative(Quaternion turn) : base(turn) {
	}

	protected override Quaternion Destination() {
		return from * target;
	}
}

public class QActionDestroy : QActionBase {
	public override void Finish(ActionQueue queue) {
		Object.Destroy(queue.gameObject);
	}
}

public class QActionWait : QActionBase {
}
