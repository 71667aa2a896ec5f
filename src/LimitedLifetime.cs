/*
 * Counts lifeTime seconds down by frame time and destroys the GameObject once the remainder drops
 * below zero.
 */
using UnityEngine;

public class LimitedLifetime : MonoBehaviour {

	public float lifeTime = 5.0f;
	float lifeTimeLeft;

	// Use this for initialization
	void Start () {

		lifeTimeLeft = lifeTime;

	}

	// Update is called once per frame
	void Update () {

		lifeTimeLeft -= Time.deltaTime;
		if (lifeTimeLeft < 0)
			Destroy (gameObject);
	}
}
