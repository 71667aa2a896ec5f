/*
 * When an object with UnitStats enters the trigger, applies the health, mana, maxima and score
 * changes and clamps health and mana to the new maxima. It then announces messageKey locally on
 * both itself and the collector and destroys itself.
 */
using UnityEngine;


[RequireComponent(typeof(Collider))]
public class Pickup : MonoBehaviour {

	public float healthChange;
	public float maxHealthChange;
	public float manaChange;
	public float maxManaChange;
	public float scoreChange;
	public string messageKey = "pickup";

	void OnTriggerEnter(Collider collider)
	{
		GameObject other = collider.gameObject;

		// modify stats 
		var stats = other.GetComponent<UnitStats> ();
		if (stats) 
		{
			// The maxima change first, so the clamps below use the new limits.
			stats.maxHitPoints += maxHealthChange;
			stats.hitPoints += healthChange;
			stats.maxMana += maxManaChange;
			stats.mana += manaChange;
			stats.score += scoreChange;
			if (stats.hitPoints > stats.maxHitPoints) stats.hitPoints = stats.maxHitPoints;
			if (stats.mana > stats.maxMana) stats.mana = stats.maxMana;

			this.Announce (messageKey, AnnouncementScope.LocalOnly, other);
			other.Announce (messageKey, AnnouncementScope.LocalOnly, this);

			// remove self
			Destroy (gameObject);
		}
	}
}
