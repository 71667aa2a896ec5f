/*
 * Keeps one relay, created on first access if none exists, and forwards each unlocked achievement
 * to every listener of achievementUnlocked.
 */
using UnityEngine;

public class GlobalEventRelay : MonoBehaviour
{
	private static GlobalEventRelay _instance;
	public static GlobalEventRelay instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject go = new GameObject();
				go.name = "GlobalEventRelay";
				_instance = go.AddComponent<GlobalEventRelay>();
			}
			
			return _instance;
		}
	}
	
	public AchievementEvent achievementUnlocked = new AchievementEvent();
	
	void Awake()
	{
		_instance = this;
	}
	
	void OnDestroy()
	{
		// Clears the static reference only if this object still holds it, so a newer relay keeps
		// its place.
		if (_instance == this)
		{
			_instance = null;
		}
	}
	
	public void TriggerAchivementUnlocked(Achievement ach)
	{
		if (achievementUnlocked != null)
		{
			achievementUnlocked.Invoke(ach);
		}
	}
}
