/*
 * Adds a melee hit window to the triggered action. DoAction starts the animation and schedules
 * timers that open and close a window. While it is open, each frame casts a ray along the weapon
 * line and damages what it crosses. alreadyHit is cleared when each window opens, so an object is
 * hit at most once per swing.
 */
using System.Collections.Generic;
using UnityEngine;

public class AttackAction : SimpleAction
{
	public Transform weaponTransform;
	public Vector3 rayStart = new Vector3(0.0f, 0.0f, 0.0f);
	public Vector3 rayEnd = new Vector3(0.0f, 0.0f, 1.0f);
	public float hitStartTime = 0.2f;
	public float hitEndTime = 0.7f;
	public int directDamage = 2;
	public bool hitsEnabled;
	public string announcement;
	public AnnouncementScope announcementScope = AnnouncementScope.LocalAndChildren;
	private HashSet<GameObject> alreadyHit;


	public override void DoAction()
	{
		this.Log("AttackAction DoAction");
		base.DoAction();
		// Both delays count from this call, so with the defaults hits are live from 0.2 to 0.7
		// seconds after the action starts.
		this.Invoke("EnableHits", this.hitStartTime);
		this.Invoke("DisableHits", this.hitEndTime);
	}


	public override void Update()
	{
		base.Update();
		if (!this.hitsEnabled)
			return;
		Transform t = this.weaponTransform ? this.weaponTransform : transform;
		Vector3 p1 = t.TransformPoint(this.rayStart);
		// The direction and the length come from one difference vector, so the cast covers exactly
		// the segment from rayStart to rayEnd in the weapon's local space.
		Vector3 diff = t.TransformPoint(this.rayEnd) - p1;
		var hits = Physics.RaycastAll(p1, diff, diff.magnitude);
		foreach (var hit in hits)
		{
			GameObject go = hit.transform.gameObject;
			if (!this.alreadyHit.Contains(go))
			{
				this.Log("hit " + go.name);
				this.alreadyHit.Add(go);
				this.HandleHit(go);
			}
		}
	}

	void EnableHits()
	{
		this.hitsEnabled = true;
		if (this.alreadyHit != null)
			this.alreadyHit.Clear();
		else
			this.alreadyHit = new HashSet<GameObject>();
	}

	void DisableHits()
	{
		this.hitsEnabled = false;
	}

	void HandleHit(GameObject target)
	{
		CollisionDamage cd = target.GetComponent<CollisionDamage>();
		if (cd)
			cd.HandleHit(this.gameObject, this.directDamage);
		if (!string.IsNullOrEmpty(this.announcement))
			target.Announce(this.announcement, this.announcementScope, this.gameObject);
	}


	void OnDrawGizmos()
	{
		if (!this.enabled)
			return;
		Gizmos.color = (this.hitsEnabled) ? Color.red : Color.yellow;
		Transform t = this.weaponTransform ? this.weaponTransform : transform;
		Gizmos.DrawLine(t.TransformPoint(this.rayStart), t.TransformPoint(this.rayEnd));
	}

}
