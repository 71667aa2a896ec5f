/*
 * Holds an object's two announcement queues, local and local-and-children, and every frame purges
 * entries older than purgeTimeInFrames from both.
 */
using UnityEngine;

public class Announcer : MonoBehaviour {
	AnnouncementQueue localQ_ = new AnnouncementQueue();
	AnnouncementQueue localAndChildrenQ_ = new AnnouncementQueue ();
	/// <summary>
	/// Messages older than this many frames are dropped, so readers that poll less often than this
	/// miss them.
	/// </summary>
	public int purgeTimeInFrames = 5;

	public AnnouncementQueue localQueue {
		get {
			return localQ_;
		}
	}

	public AnnouncementQueue localAndChildrenQueue {
		get {
			return localAndChildrenQ_;
		}
	}
	
	void Update ()
	{
		// Purge messages older than 5 frames (this is long because async messaging on unity can be delayed)
		// This purge will also limit memory use to 5 frames of messages
		// If you have lots of state transition messages you may want to reduce the buffer period
		localQ_.Purge (purgeTimeInFrames);
		localAndChildrenQ_.Purge (purgeTimeInFrames);

	}
}
