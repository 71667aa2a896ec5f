/*
 * Holds a unit's name, health, mana, experience, level and score.
 */
using UnityEngine;

public class UnitStats : MonoBehaviour
{
	void Start ()
	{
	}
	
	void Update ()
	{
		// Exceeding maxXP resets xp to zero, discarding excess, raises level and announces
		// lvUpAnnouncement locally.
		if(xp > maxXP)
		{
			xp = 0;
			level++;
			AnnounceExtensions.Announce(this, lvUpAnnouncement, AnnouncementScope.LocalOnly, null);
		}
	}
	
	public string unitname = "Wizard";
	public float maxHitPoints = 20;
	public float hitPoints = 20;
	public float maxMana = 20;
	public float mana = 20;
	public float maxXP = 1000;
	public float xp;
	public float level = 1;
	public float score;
	public string lvUpAnnouncement;
}
