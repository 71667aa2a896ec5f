/*
 * Plays an animation and an optional sound when its trigger fires, guarded by an AnimationLock so
 * that one action runs at a time. Update rebuilds the lock reason and the clip length whenever
 * animationState changes. It then either releases a held lock or takes a new one and calls
 * DoAction, which subclasses override to add effects.
 */
using UnityEngine;

public class SimpleAction : MonoBehaviour
{
	public string animationState = "Attack";
	public ActionTrigger trigger;
	public bool canHold;
	public AudioClip soundEffect;
	private Animator anim;
	private Animation legacyAnimation;
	private AnimationLock animLock;
	private string lockReason;
	private float animationLength;
	private string preparedAnimState;


	void Start()
	{
		if (!this.anim)
			this.anim = GetComponent<Animator>();
		if (!this.legacyAnimation)
			this.legacyAnimation = GetComponent<Animation>();
		if (!this.anim && !this.legacyAnimation)
			Debug.LogError(this.gameObject.name + ": No Animator or Animation found.");
		this.animLock = GetComponent<AnimationLock>();
		if (!this.animLock)
			Debug.LogError(this.gameObject.name + ": No AnimationLock found.");
	}

	public virtual void Update()
	{
		if (this.animationState != this.preparedAnimState)
			this.PrepareAnimation();

		// A holdable action keeps its lock while the trigger is held and gives it up on the first
		// frame it is not.
		if (this.canHold && this.animLock.IsLockedFor(this.lockReason) && !this.trigger.IsHeld(this.gameObject))
			this.animLock.Release(this.lockReason);

		if (!this.animLock.IsLocked() && this.trigger.IsTriggered(this.gameObject))
		{
			// Holdable actions pass a zero timeout and rely on the release above. Others pass the
			// clip length, taken from the legacy clip, or 1 second when an Animator is used.
			float timeout = this.canHold ? 0.0f : this.animationLength;
			// If the lock is refused, the action does not run this frame.
			if (!this.animLock.Lock(this.lockReason, timeout))
				return;
			this.DoAction();
		}
	}


	void PrepareAnimation()
	{
		this.preparedAnimState = this.animationState;
		this.lockReason = "Action:" + this.animationState;
		if (this.legacyAnimation != null)
		{
			if (this.legacyAnimation[this.animationState] == null)
				Debug.LogWarning("Animation state \"" + this.animationState + "\" not found.");
			else
				this.animationLength = this.legacyAnimation[this.animationState].clip.length;
		}
		else
			this.animationLength = 1.0f;
	}


	public virtual void DoAction()
	{
		PlayAnimation();
		if (this.soundEffect != null)
			PlaySound();
	}

	void PlayAnimation()
	{
		if (this.anim != null)
			this.anim.CrossFade(this.animationState, 0.3f);
		else if (this.legacyAnimation != null)
			this.legacyAnimation.CrossFade(this.animationState, 0.3f);
	}

	void PlaySound()
	{
		if (this.soundEffect == null)
			return;
		if (GetComponent<AudioSource>() == null)
			AudioSource.PlayClipAtPoint(this.soundEffect, this.transform.position);
		else
			GetComponent<AudioSource>().PlayOneShot(this.soundEffect);
	}

}
