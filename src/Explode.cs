/*
 * Grows an explosion over lifetime seconds: radius and scale interpolate toward their maximum
 * while the attached DamageDealer's damage falls to zero. Each frame, anything newly inside the
 * current radius is pushed and, if it has CollisionDamage, hit. After lifetime ends, destruction
 * is scheduled destructionDelay seconds later.
 */
using UnityEngine;

using System.Collections.Generic;


public class Explode : MonoBehaviour {

	public float startDamage = 10;
	public float startRadius = 0.5f;
	public float maxRadius = 5;
	public float lifetime = 1;
	public bool damageSameTeam;
	public float pushForce = 100;
	public float destructionDelay = 1;
	float startTime;
	/// <summary>
	/// The length of the starting scale vector, used as one uniform scale; the scale grows by
	/// maxRadius/startRadius, so 0.5 to 5 is tenfold.
	/// </summary>
	float startScale;
	DamageDealer damageDealer;
	bool condemned;

	HashSet<GameObject> alreadyHit;

	// Use this for initialization
	void Start () {
		startTime = Time.time;
		startScale = transform.localScale.magnitude;

		damageDealer = gameObject.GetComponent<DamageDealer> ();
		alreadyHit = new HashSet<GameObject>();
	}
	
	// Update is called once per frame
	void Update ()
	{
		var elapsed = Time.time - startTime;
		// Mathf.Lerp clamps ratio to 1, so radius, scale and damage hold their final values after
		// lifetime.
		var ratio = (elapsed / lifetime);
		var curRadius = Mathf.Lerp (startRadius, maxRadius, ratio);
		var scale = Mathf.Lerp (startScale, startScale * maxRadius / startRadius, ratio);
		transform.localScale = new Vector3 (scale, scale, scale);
		if (damageDealer)
			damageDealer.damage = Mathf.Lerp (startDamage, 0, ratio);
		
		if (ratio > 1f && !condemned)
		{
			condemned = true;
			Invoke ("Destroy", destructionDelay);
		}
		else 
		{
			ApplyForceAndDamage (curRadius);
		}
	}

	void ApplyForceAndDamage(float radius)
	{
		// search for things we hit 
		var colliders = Physics.OverlapSphere (transform.position, radius);
		foreach (var col in colliders) 
		{
			var hitobj = col.gameObject;
			// Each object is affected at most once over the whole explosion, not once per frame.
			if (alreadyHit.Contains (hitobj))
				continue; // only hit things once

			alreadyHit.Add(hitobj);

			if ( col.GetComponent<Rigidbody>())
			{
				col.GetComponent<Rigidbody> ().AddExplosionForce (pushForce, transform.position, radius, 1.0f);
			}

			if (damageDealer)
			{
				CollisionDamage cd = col.gameObject.GetComponent<CollisionDamage> ();
				if (cd) 
				{
					cd.HandleHit (gameObject, 0);
				}
			}

		} // for each collider

	} // function

	void Destroy()
	{
		Destroy (gameObject);
	}
}
