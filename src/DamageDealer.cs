/*
 * The damage its object deals on contact. CollisionDamage reads it from the other object in a
 * hit, and Explode lowers it as the blast spreads.
 */
using UnityEngine;

public class DamageDealer : MonoBehaviour {
	public float damage = 1f;
}
