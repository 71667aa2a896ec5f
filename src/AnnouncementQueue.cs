/*
 * Keeps announcements under consecutive integer indices and remembers, per receiver and key, the
 * last index each receiver has read, so repeated reads return only new messages. Add appends at
 * lastIndex+1. Purge drops the oldest entries from firstIndex upward by frame age.
 * RetrieveRecentMessages scans backward from the newest entry. One lazily created global queue is
 * shared by every sender that uses global scope.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnnouncementQueue {

	// Store announcements in a dictionary
	Dictionary<int, Announcement> data = new Dictionary<int, Announcement>();
	// Memory of index we got to using key per receiving object
	public Dictionary<int, ReceiverIndexMap> objHashToIndexMap = new Dictionary<int, ReceiverIndexMap>();
	// The index of objects we still have around
	int firstIndex = 0;
	/// <summary>
	/// Starts one below firstIndex, so an empty queue has firstIndex greater than lastIndex and
	/// every loop over it does nothing.
	/// </summary>
	int lastIndex = -1;

	/// <summary>
	/// Add a new annoucement
	/// </summary>
	public int Add(Announcement ann)
	{
		lastIndex++;
		data[lastIndex] = ann;
		return lastIndex;
	}

	/// <summary>
	/// Retrieve all annoucements with an index greater than sinceIndex.
	/// Returns the highest index retrieved.
	/// </summary>
	/// <returns>The highest index.</returns>
	/// <param name="key">Key.</param>
	/// <param name="sinceIndex">Since index.</param>
	/// <param name="result">Result.</param>
	public int Retrieve(string key, int sinceIndex, List<Announcement> result)
	{
		// Purged indices are absent from data, so TryGetValue skips them.
		for (int i = sinceIndex; i <= lastIndex; ++i)
		{
			Announcement ann;
			if (data.TryGetValue(i, out ann)) 
			{
				if (ann.key == key)
				{
					result.Add(ann);
				}

			}
		}

		// Returns lastIndex even when nothing matched, so the caller's cursor moves past every
		// scanned entry.
		return lastIndex;
	}

	/// <summary>
	/// Retrieves new messages, and keeps track of the receiver so it remembers when it last looked
	/// Results are filled into the resulting list, and the variable is updated
	/// </summary>
	/// <returns>The new messages.</returns>
	/// <param name="recipient">Recipient.</param>
	/// <param name="key">Key.</param>
	/// <param name="result">Result.</param>
	public void RetrieveNewMessages(object recipient, string key, List<Announcement> result) 
	{
		// Cursors are keyed by the recipient's hash code. A first read starts from -1, so it
		// returns everything from index 0 onward.
		int hash = recipient.GetHashCode();
		ReceiverIndexMap map;

		if (!objHashToIndexMap.TryGetValue(hash, out map))
		{
			map = new ReceiverIndexMap();
			objHashToIndexMap [hash] = map;
		}

		int sinceIndex = map.GetIndexForKey (key);
		int lastReceived = Retrieve (key, sinceIndex + 1, result);
		map.SetIndexForKey (key, lastReceived);
	}

	public void RetrieveRecentMessages(object recipient, string key, int ageInFrames, List<Announcement> result)
	{
		// For example, at frame 100 with age 1, entries from frames 99 and 100 match.
		int triggerFrameMin = Time.frameCount - ageInFrames;

		// Reverse iteration so we can break when too old
		for (int i = lastIndex; i >= firstIndex; --i)
		{
			Announcement ann = data[i];
			// Entries are stored in announce order, so once one is too old, every earlier one is
			// too.
			if(ann.frameCount < triggerFrameMin)
				break;

			if (ann.key == key)
			{
				result.Add(ann);
			}
		}
	}

	public void Purge(int ageInFrames)
	{
		int cutoffFrame = Time.frameCount - ageInFrames;

		while (firstIndex <= lastIndex)
		{
			Announcement ann = data[firstIndex];
			// With age 5 at frame 100, entries from frames before 95 are removed, oldest first.
			if (ann.frameCount >= cutoffFrame)
				break;

			data.Remove (firstIndex);
			++firstIndex;
		}
	}

	static AnnouncementQueue globalQueue_;
	public static AnnouncementQueue globalQueue
	{
		get 
		{ 
			if (globalQueue_ == null)
				globalQueue_ = new AnnouncementQueue ();

			return globalQueue_; 
		}
	}
}

/// <summary>
/// We use a proxy index map class to avoid comparison bugs with C# for exact equality on weak references
/// This provides a standard object reference for the receiver.
/// </summary>
public class ReceiverIndexMap
{
	Dictionary<string, int> dict = new Dictionary<string, int>();

	public void SetIndexForKey(string key, int index)
	{
		dict [key] = index;
	}

	public int GetIndexForKey(string key)
	{
		int index;
		if (!dict.TryGetValue (key, out index)) 
			index = -1;

		return index;
	}
}
