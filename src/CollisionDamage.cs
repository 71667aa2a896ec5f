/*
 * Tracks hit points for a unit and subtracts damage whenever it collides with or triggers against
 * another object. The amount comes from the other object's DamageDealer or from a default. When a
 * UnitStats sits on the same object, it is the shared store for hit points: read at start and
 * before every hit, then written back after. A hit that leaves hit points at or below zero awards
 * experience to the other object's owner and sends the optional announcements.
 */
using UnityEngine;

public class CollisionDamage : MonoBehaviour
{
	public float defaultDamage = 0f;
	public float hitPoints = 1f;
	public bool damageSameTeam = false;
	public string announceOnHit;
	public string announceOnDie;
	public AnnouncementScope announcementScope = AnnouncementScope.Global;
	public bool verbose = false;

	private UnitStats unitStats = null;
	
	void Start () {
		unitStats = gameObject.GetComponent<UnitStats>();
		if (unitStats) {
			hitPoints = unitStats.maxHitPoints;
		}
	}
	
	void OnCollisionEnter(Collision collision) {
		GameObject otherObj = collision.gameObject;
		if (verbose) {
			this.Log("Collided with: "+otherObj);
		}
		HandleHit(otherObj);
	}

	void OnTriggerEnter(Collider collider) {
		GameObject otherObj = collider.gameObject;
		if (otherObj == this.gameObject) {
			return;
		}
		if (verbose) {
			this.Log("Triggered with: "+otherObj);
		}
		HandleHit(otherObj);
	}

	public void HandleHit(GameObject otherObj, float damage = 0f) {
		// Hit points are re-read first so that changes made elsewhere through UnitStats are
		// counted before damage is applied.
		if (unitStats) {
			hitPoints = unitStats.hitPoints;
		}

		// Ignore same team hits, if flag is set
		if (!damageSameTeam && gameObject.layer > 0 && otherObj.layer == gameObject.layer) {
			// Layer 0 never counts as a team, so objects on it damage each other even when
			// damageSameTeam is false.
			return;
		}
	
		// Default damage when we collide with something that doesn't
		// specify how much damage it does
		if (damage == 0f) {
			damage = defaultDamage;
		}
		
		// A damage dealer on the other object decides the damage
		DamageDealer otherDamageDealer = otherObj.GetComponent<DamageDealer>();
		// A DamageDealer always overrides the damage argument, even with zero. Example: with
		// defaultDamage 5 and no dealer, a call passing 0 deals 5; with a dealer whose damage is
		// 10, the hit deals 10 whatever was passed.
		if (otherDamageDealer != null) {
			damage = otherDamageDealer.damage;
		}
		
		// Ignore hits with 0 damage
		if (damage == 0f) {
			return;
		}
		
		hitPoints -= damage;
		if (unitStats) {
			unitStats.hitPoints = hitPoints;
		}
		if (verbose) {
			this.Log(string.Format("Took {0} points of damage from {1}; now HP={2}", damage, otherObj, hitPoints));
		}
		
		if (!string.IsNullOrEmpty(announceOnHit)) {
			AnnounceExtensions.Announce(this, announceOnHit, announcementScope, otherObj);
		}
		
		// Runs on every hit that ends at or below zero, so a unit already at zero that is hit
		// again calls Die again.
		if (hitPoints <= 0f) {
			Die(otherObj);
		}
	}

	void Die(GameObject otherObj) {
		if (verbose) {
			this.Log(" must die.");
		}
		AwardXP(otherObj);
		if (!string.IsNullOrEmpty(announceOnDie)) {
			AnnounceExtensions.Announce(this, announceOnDie, announcementScope, otherObj);
		}
	}

	/// <summary>
	/// Experience goes to the UnitStats named by a UnitStatsReference on the other object. A
	/// UnitStats on that object itself is used only when there is no reference. The award is a
	/// fixed 20.
	/// </summary>
	void AwardXP(GameObject otherObj) {
		UnitStats xpReceiver = null;

		UnitStatsReference xpReceiverReference = otherObj.GetComponent<UnitStatsReference>();
		if (xpReceiverReference) {
			xpReceiver = xpReceiverReference.unitStats;
		}
		if (!xpReceiverReference) {
			xpReceiver = otherObj.GetComponent<UnitStats>();
		}
		
		if (xpReceiver) {
			this.Log("Awarding XP to " + xpReceiver.gameObject.name);		
			xpReceiver.xp += 20f;		
		}
		else {
			this.Log("Couldn't find UnitStats");		
		}
	}
}
