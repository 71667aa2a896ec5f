/*
 * Extension methods on any object that send and read scoped announcements. Announce stamps an
 * Announcement with time and frame and adds it to the queue for its scope. That is the global
 * queue, or the local or local-and-children queue of the sender's Announcer, which is added on
 * demand. Readers collect from their own object's two queues, from the local-and-children queue of
 * every ancestor with an Announcer, and from the global queue. Announcements returns only messages
 * the reader has not read yet, while RecentAnnouncements returns every match within a frame window
 * regardless of earlier reads.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


public static class AnnounceExtensions
{
	public static AnnouncementQueue FindQueue(this object me, AnnouncementScope scope)
	{
		// Scope X needs must go to the Announcer attached to that same object
		// Scope X+1 needs to go to EVERY parent until you run out /or/ someone says it's OK to stop now
		// Note that what we're making is the queue to receive, not to send
		if (scope == AnnouncementScope.Global)
			return AnnouncementQueue.globalQueue;
		else 
		{
			// Resolves the sender to a GameObject; a Component stands for the object it is
			// attached to.
			var go = me as GameObject;
			if (go == null)
			{
				var comp = me as Component;
				if (comp != null)
						go = comp.gameObject;
			}
			if (go == null)
			{
				Debug.LogWarning("FindQueue called with " + scope + " on " + me + ", which is not a GameObject or Component");
				// Any other object falls back to the global queue, whatever scope was asked for.
				return AnnouncementQueue.globalQueue;
			}

			// make sure this object has an announcer if it doesn't already
			var ann = go.GetComponent<Announcer>();

			if (ann == null) 
			{
				ann = go.AddComponent<Announcer>();
			}
			
			// Every non-global scope other than LocalAndChildren goes to the local queue.
			if (scope == AnnouncementScope.LocalAndChildren)
				return ann.localAndChildrenQueue;
			else
				return ann.localQueue;

		}
	}

	/// <summary>
	/// Send an announcement from an object (usually a component)
	/// </summary>
	/// <param name="me">Sending object</param>
	/// <param name="key">Message name/key</param>
	/// <param name="scope">Scope of announcement</param>
	/// <param name="data">Optional object data to send</param>
	public static void Announce(this object me, string key, AnnouncementScope scope, object data = null)
	{
		var ann = new Announcement();
		ann.key = key;
		ann.scope = scope;
		ann.sender = me;
		ann.time = Time.time;
		ann.frameCount = Time.frameCount;
		ann.data = data;

		var queue = me.FindQueue(scope);
		queue.Add(ann);


		// Limit memory use by purging old messages like this
		// Tried to incorporate these checks / purges in to the queue logic itself, but
		// always had bugs with weak references, even where we weren't stupidly using them
		// as keys, it'd always come back to bite anyway, so explicit is better for now
		if (queue == AnnouncementQueue.globalQueue)
			AnnouncementQueue.globalQueue.Purge (30);
	}

	/// <summary>
	/// Retrieve all the 'unchecked' announcements on this object.
	/// Basically for each scope 'box' you're in, it finds all new messages since the last time everything
	/// was checked.
	/// </summary>
	/// <returns>The announcements.</returns>
	/// <param name="me">Object to check announcements on</param>
	/// <param name="key">Message key to filter by</param>
	public static List<Announcement> Announcements(this object me, string key)
	{
		var found = new List<Announcement>();

		var go = me as GameObject;
		if (go == null)
		{
			var comp = me as Component;
			if (comp != null)
				go = comp.gameObject;
		}
		if (go != null)
		{
			var announcer = go.GetComponent<Announcer>();
			// Both queues on the reader's own object are read.
			if (announcer) // we're on the announcing object, this is local or children
			{
				announcer.localQueue.RetrieveNewMessages(me, key, found);
				announcer.localAndChildrenQueue.RetrieveNewMessages(me, key, found);
			}

			var trans = go.transform;
			var par = trans.parent;
			// Walks up to the root and reads only each ancestor's local-and-children queue, so a
			// parent's local-scope messages never reach its children.
			while (par)
			{
				go = par.gameObject;
				announcer = go.GetComponent<Announcer>();
				if (announcer)
				{
					announcer.localAndChildrenQueue.RetrieveNewMessages (me, key, found);
				}

				trans = go.transform;
				par = trans.parent;
			}
		}

		// Read cursors are kept per reader per queue, so each reader sees each message once per
		// key. A reader that is neither a GameObject nor a Component reads only the global queue.
		AnnouncementQueue.globalQueue.RetrieveNewMessages(me, key, found);
		return found;
	}

	/// <summary>
	/// Retrieve all messages within the last 'ageInFrames' so that synchronous calls can retrieve them as well as
	/// async ones.
	/// </summary>
	/// <returns>The recent announcements.</returns>
	/// <param name="me">Object to check announcements on</param>
	/// <param name="key">Message key to filter by</param>
	/// <param name="ageInFrames">Limit to this number of frames ago</param>
	public static List<Announcement> RecentAnnouncements(this object me, string key, int ageInFrames = 1)
	{
		// Nothing is marked as read here, so every call within the window returns the same
		// message; with age 1 that covers the current and previous frame.
		var found = new List<Announcement>();

		var go = me as GameObject;
		if (go == null)
		{
			var comp = me as Component;
			if (comp != null)
				go = comp.gameObject;
		}
		if (go != null)
		{
			var announcer = go.GetComponent<Announcer>();
			if (announcer) // we're on the announcing object, this is local or children
			{
				announcer.localQueue.RetrieveRecentMessages(me, key, ageInFrames, found);
				announcer.localAndChildrenQueue.RetrieveRecentMessages(me, key, ageInFrames, found);
			}

			var trans = go.transform;
			var par = trans.parent;
			while (par)
			{
				go = par.gameObject;
				announcer = go.GetComponent<Announcer>();
				if (announcer)
				{
					announcer.localAndChildrenQueue.RetrieveRecentMessages (me, key, ageInFrames, found);
				}

				trans = go.transform;
				par = trans.parent;
			}
		}

		AnnouncementQueue.globalQueue.RetrieveRecentMessages(me, key, ageInFrames, found);

		return found;
	}
}
