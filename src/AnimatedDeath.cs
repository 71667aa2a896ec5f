/*
 * Runs a death sequence when its trigger fires. It removes the Rigidbody, disables the collider,
 * takes the AnimationLock and cross-fades to the death state. It then plays an optional sound and
 * destroys the object after timeBeforeVanish seconds. The lock reason is rebuilt whenever
 * deathAnimation changes.
 */
using UnityEngine;

public class AnimatedDeath : MonoBehaviour {

	public ActionTrigger trigger;
	public AudioClip soundEffect;
	public string deathAnimation = "die";
	public float timeBeforeVanish = 5.0f;

	Animator anim;
	Animation legacyAnimation;
	AnimationLock animLock;
	/// <summary>
	/// The deathAnimation value the lock reason was last built from; a mismatch in Update rebuilds
	/// it.
	/// </summary>
	string preparedAnimState;
	string lockReason = "dying";

	// Use this for initialization
	void Start () {
		if (!anim)
			anim = GetComponent<Animator>();
		if (!legacyAnimation)
			legacyAnimation = GetComponent<Animation>();

		if (!anim && !legacyAnimation && !string.IsNullOrEmpty(deathAnimation))
			Debug.LogError(gameObject.name + ": No Animator or Animation found.");

		animLock = GetComponent<AnimationLock>();
		if (!animLock && !string.IsNullOrEmpty(deathAnimation))
			Debug.LogError(gameObject.name + ": No AnimationLock found.");
	}

	// Update is called once per frame
	void Update () {
		if (deathAnimation != preparedAnimState)
			PrepareAnimation();

		if (trigger.IsTriggered(gameObject))
		{
			this.Log("animated death triggered");

			Destroy(transform.GetComponent<Rigidbody>());
			transform.GetComponent<Collider>().enabled = false;

			if (!string.IsNullOrEmpty(deathAnimation))
			{
				// Whatever currently holds the lock is released first, so the death lock, which
				// never autoreleases, can be taken.
				animLock.Release(animLock.LockReason());
				animLock.Lock(lockReason, 0);
				PlayAnimation();
			}

			if (soundEffect != null)
				PlaySound();

			Invoke("Destroy", timeBeforeVanish);
			this.Log("invoking destroy in: " + timeBeforeVanish);
		}
	}

	void PrepareAnimation()
	{
		preparedAnimState = deathAnimation;
		lockReason = "dying" + deathAnimation;
	}

	void PlayAnimation()
	{
		if (anim != null)
			anim.CrossFade(deathAnimation, 0.3f);
		else if (legacyAnimation != null)
			legacyAnimation.CrossFade(deathAnimation, 0.3f);
	}

	void PlaySound()
	{
		if (soundEffect == null)
			return;

		// Without an AudioSource, the clip plays from a temporary source at the object's position.
		if (GetComponent<AudioSource>() == null)
			AudioSource.PlayClipAtPoint(soundEffect, transform.position);
		else
			GetComponent<AudioSource>().PlayOneShot(soundEffect);
	}

	void Destroy()
	{
		Destroy(gameObject);
	}
}
