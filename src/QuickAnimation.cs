/*
 * Plays an animation state and an optional sound whenever one of the configured triggers fires,
 * using either an Animator or a legacy Animation. When no entry fires and no entry's key is held,
 * the Animator gets a NoQuickInput trigger and the legacy animation is queued back to idle.
 */
using UnityEngine;

[System.Serializable]
public class QuickAnimEntry
{
	public ActionTrigger trigger;
	public string stateName;
	public AudioClip sound;
}


public class QuickAnimation : MonoBehaviour
{
	public string idleState = "idle";
	public QuickAnimEntry[] entries;
	private Animator animator;
	private Animation legacyAnimation;
	private string curStateName = string.Empty;


	void Start()
	{
		this.animator = GetComponent<Animator>();
		this.legacyAnimation = GetComponent<Animation>();
	}

	void Update()
	{
		// A held input key counts as activity even on frames where it does not trigger, so the
		// return to idle waits until the key is released.
		bool nothingHappened = true;
		foreach (var entry in this.entries)
		{
			if (entry.trigger.IsTriggered(gameObject))
			{
				this.PlayAnimation(entry.stateName);
				this.PlaySound(entry.sound);
				nothingHappened = false;
			}
			else if (entry.trigger.type == ActionTriggerType.InputKey && Input.GetKey(entry.trigger.keyCode))
				nothingHappened = false;
		}
		if (nothingHappened)
			this.PrepareAnimationEnd();
		else if (this.animator != null)
			this.animator.ResetTrigger("NoQuickInput");
	}

	void PlaySound(AudioClip sound)
	{
		if (sound == null)
			return;
		if (GetComponent<AudioSource>() == null)
			AudioSource.PlayClipAtPoint(sound, this.transform.position);
		else
			GetComponent<AudioSource>().PlayOneShot(sound);
	}

	void PlayAnimation(string name)
	{
		if (this.animator != null)
			this.animator.CrossFade(name, 0.3f);
		else if (this.legacyAnimation != null)
		{
			// Only a change of state starts a new legacy cross-fade; repeated triggers of the
			// current state leave it running.
			if (this.curStateName != name)
				this.legacyAnimation.CrossFade(name, 0.3f);
		}
		this.curStateName = name;
	}

	void PrepareAnimationEnd()
	{
		if (this.animator != null)
			this.animator.SetTrigger("NoQuickInput");
		if (this.legacyAnimation != null && this.curStateName != string.Empty)
		{
			// A looping clip never completes, so idle plays now; otherwise idle waits for the
			// current clip to finish.
			if (this.legacyAnimation[this.curStateName].wrapMode == WrapMode.Loop)
				this.legacyAnimation.CrossFadeQueued(this.idleState, 0.3f, QueueMode.PlayNow);
			else
				this.legacyAnimation.CrossFadeQueued(this.idleState, 0.3f, QueueMode.CompleteOthers);
			this.curStateName = string.Empty;
		}
	}

}
