/*
 * Holds one named lock at a time, and a lock may expire after a set time. Lock succeeds if the
 * lock is free, already held under the same reason, or expired. Release clears it only for the
 * current holder.
 */
using UnityEngine;

public class AnimationLock : MonoBehaviour {

	string curLockReason;
	float lockStartTime;
	bool autorelease;
	float lockReleaseTime;

	public bool Lock(string reason, float autoreleaseAfter = 0)
	{
		if (!AvailableFor(reason))
			return false;

		curLockReason = reason;
		lockStartTime = Time.time;
		// Zero means hold until released; for example, 2 at Time.time 10 lets other reasons take
		// over after 12.
		if (autoreleaseAfter == 0)
		{
			autorelease = false;
		}
		else
		{
			autorelease = true;
			lockReleaseTime = lockStartTime + autoreleaseAfter;
		}
		return true;
	}

	public bool AvailableFor(string reason)
	{
		if (curLockReason == reason || string.IsNullOrEmpty(curLockReason))
			return true;

		if (autorelease && Time.time > lockReleaseTime)
			return true;

		return false;
	}

	public bool Release(string reason)
	{
		if (curLockReason == reason)
		{
			curLockReason = string.Empty;
			return true;
		}
		return false;
	}

	public bool IsLocked()
	{
		if (string.IsNullOrEmpty(curLockReason))
			return false;

		if (autorelease && Time.time > lockReleaseTime)
			return false;

		return true;
	}

	public bool IsLockedFor(string reason)
	{
		if (curLockReason != reason)
			return false;

		if (autorelease && Time.time > lockReleaseTime)
			return false;

		return true;
	}

	public string LockReason()
	{
		if (IsLocked())
			return curLockReason;

		return string.Empty;
	}
}
