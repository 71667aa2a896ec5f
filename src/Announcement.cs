/*
 * Carries an announcement's key, scope, sender, timing and data payload.
 */
using UnityEngine;

public class Announcement
{
	public string key;
	public AnnouncementScope scope;
	public object sender;
	public float time;
	public int frameCount;
	public object data;
}
