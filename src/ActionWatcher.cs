/*
 * Broadcasts actions to every ActionWatcher component on one persistent host object. The host is
 * found by name, or created with the logger and achievement watcher attached. Note passes each
 * action to every watcher in turn.
 */
using UnityEngine;
using Action;

public abstract class ActionWatcher : MonoBehaviour
{
	private static GameObject _host;
	private static ActionWatcher[] watchers;

	public static GameObject Host { get { return FindOrCreateHost(); } }

	void OnDestroy() {
		// Destroying the host clears the cache, so the next Note or Host call finds or rebuilds
		// it.
		if (_host == gameObject) _host = null;
		CleanUp();
	}

	public static void Note(Base action) {
		FindOrCreateHost();
		foreach (ActionWatcher watcher in watchers) {
			watcher.NoteAction(action);
		}
	}

	protected abstract void NoteAction(Base action);

	protected virtual void CleanUp() {
	}

	static GameObject FindOrCreateHost() {
		if (_host != null) return _host;
		_host = GameObject.Find("ActionWatcher Host");
		if (_host != null) {
			// The watcher array is captured only here and at creation, so components added later
			// are not notified.
			watchers = _host.GetComponents<ActionWatcher>();
			return _host;
		}
		_host = new GameObject();
		_host.name = "ActionWatcher Host";
		Object.DontDestroyOnLoad(_host);
		_host.AddComponent<ActionLogger>();
		_host.AddComponent<AchievementWatcher>();
		watchers = _host.GetComponents<ActionWatcher>();
		Debug.Log("Created host with " + watchers.Length + " watchers");
		return _host;
	}
}
