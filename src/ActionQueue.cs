/*
 * Plays a sequence of timed actions on this GameObject, built from the inspector specs when the
 * component starts. Actions and their durations live in two parallel lists. While idle, Update
 * polls the trigger and starts from the first action. While playing, it feeds the current action
 * its fraction of elapsed time, then finishes it and starts the next. Without repeat, the queue
 * goes idle after the last action and can be triggered again.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class ActionQueue : MonoBehaviour {
	List<QActionBase> actions = new List<QActionBase>();
	/// <summary>
	/// times[i] is the duration of actions[i]; AddAction and ClearActions keep both lists the same
	/// length.
	/// </summary>
	List<float> times = new List<float>();
	/// <summary>
	/// Any value outside 0 to actions.Count - 1 means idle, including -1 and the past-the-end value
	/// left after a non-repeating run.
	/// </summary>
	int curStep = -1;
	public ActionTrigger trigger;

	public bool repeat;
	public QActionSpec[] actionSpecs;

	float timeInStep;
	// Use this for initialization
	void Start () {
		ConvertSpecsToActions();
	}
	
	// Update is called once per frame
	void Update () {
		if(curStep < 0 || curStep >= actions.Count) {
			if(trigger.IsTriggered(gameObject)) {
				Play();
			}
			return;
		}
		QActionBase curAction = actions[curStep];
		timeInStep += Time.deltaTime;
		// For a 2 second step, after 1.5 seconds the fraction is 0.75.
		float timePercent = timeInStep / times[curStep];
		if(timePercent > 1.0f)
			timePercent = 1.0f;
		curAction.Continue(this, timePercent);

		if(timePercent >= 1.0f) {
			curAction.Finish(this);
			curStep++;
			// Time overshooting the step's duration is dropped, not carried into the next action.
			timeInStep = 0;

			if(curStep < actions.Count) {
				actions[curStep].Start(this);
			}
			else if(repeat) {
				curStep = 0;
				actions[curStep].Start(this);
			}
		}
	}

	public void ClearActions() {
		actions.Clear();
		times.Clear();
	}

	public void AddAction(QActionBase action, float time) {
		actions.Add(action);
		times.Add(time);
	}

	public void ConvertSpecsToActions() {
		ClearActions();

		foreach(QActionSpec spec in actionSpecs) {
			switch(spec.type) {
			case QActionType.MoveTo:
				AddAction(new QActionMoveTo(spec.target), spec.duration);
				break;
			case QActionType.MoveRelative:
				AddAction(new QActionMoveRelative(spec.target), spec.duration);
				break;
			case QActionType.RotateTo:
				// spec.target is read as Euler angles in degrees here.
				AddAction(new QActionRotateTo(Quaternion.Euler(spec.target)), spec.duration);
				break;
			case QActionType.RotateRelative:
				AddAction(new QActionRotateRelative(Quaternion.Euler(spec.target)), spec.duration);
				break;
			case QActionType.Destroy:
				AddAction(new QActionDestroy(), spec.duration);
				break;
			case QActionType.Wait:
				AddAction(new QActionWait(), spec.duration);
				break;
			default:
				// Actions converted before the unsupported spec stay in the lists.
				throw new ArgumentException("Unsupported spec type: "+spec.type);
			}

		}
	}
	

	void Play() {
		if(actions.Count > 0) {
			curStep = 0;
			timeInStep = 0;
			
			actions[0].Start(this);
		}
	}
}
