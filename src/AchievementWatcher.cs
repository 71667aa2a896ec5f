/*
 * Loads achievement definitions from the "achievements" resource, merges in this game's unlock
 * dates from a data file, and checks every action the watcher receives against each achievement.
 * LoadAchievements builds the static list and key map lazily. Every public entry point calls it
 * first, and it rebuilds both whenever GameFiles.current changes. When an achievement reports
 * itself achieved, the unlock is announced, its XP is added to unspent XP, and the dates file and
 * global state are saved at once.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using GRFON;
using UnityEngine;

public class AchievementWatcher : ActionWatcher
{
	private static List<Achievement> _achievements;
	/// <summary>
	/// Holds the same objects as _achievements, indexed by key; if a key repeats, the last loaded
	/// entry wins.
	/// </summary>
	private static Dictionary<string, Achievement> keyAchievementMap;
	private static string achievementsGame;		// the game whose dates were loaded
	private static AchievementWatcher _instance;

	public static AchievementWatcher instance {
		get { 
			if (_instance == null) {
				// Reading Host creates the host object, with this watcher attached, if none exists
				// yet.
				_instance = Host.GetComponent<AchievementWatcher>();
			}
			return _instance;
		}
	}

	public static List<Achievement> achievements { 
		get { 
			LoadAchievements();
			return _achievements;
		}
	}

	protected override void NoteAction(Action.Base action) {
		LoadAchievements();
		foreach (Achievement a in _achievements) {
			// Every achievement is offered every action, so one action can unlock several, and
			// each unlock saves separately.
			if (a.Achieve(action)) {
				GlobalEventRelay.instance.TriggerAchivementUnlocked(a);
				GlobalGameState.unspentXP += a.xp;
				SaveDates();
				GlobalGameState.Save();
				UseLogger.Log("Achievement", "ach_key", a.key);
			}
		}
	}

	protected override void CleanUp() {
		if (_instance == this) _instance = null;
	}

	void Update() {
	}

	// Null for an unknown key
	public static Achievement GetByKey(string key) {
		LoadAchievements();
		Achievement ach;
		keyAchievementMap.TryGetValue(key, out ach);
		return ach;
	}

	public static bool IsAchieved(string key) {
		Achievement ach = GetByKey(key);
		return ach != null && ach.achieved;
	}

	private static void LoadAchievements() {
		// Each game keeps its own dates, so switching games loads them again
		if (_achievements != null && achievementsGame == GameFiles.current) return;
		// This is set before LoadDates runs because LoadDates reads the achievements property, and
		// this value makes that re-entrant call return early instead of reloading.
		achievementsGame = GameFiles.current;

		_achievements = new List<Achievement>();
		keyAchievementMap = new Dictionary<string, Achievement>();
		TextAsset f = Resources.Load<TextAsset>("achievements");
		GrfonDeserializer deserializer = new GrfonDeserializer(new GrfonStringInput(f.text));
		GrfonCollection allAch = deserializer.Parse() as GrfonCollection;
		foreach (GrfonNode item in allAch) {
			if (item is GrfonCollection) {
				var ach = LoadOne(item as GrfonCollection);
				if (ach != null) { 
					_achievements.Add(ach);
					keyAchievementMap[ach.key] = ach;
				}
			}
		}
		LoadDates();
	}

	private static Achievement LoadOne(GrfonCollection item)
	{
		return Achievement.Load(item);
	}

	static string DatesFile() {
		return FileUtils.PathCombine(FileUtils.GameDataFolder(), "Achievements.grfon");
	}

	static void LoadDates() {
		var file = FileUtils.ReadStreamForPath(DatesFile());
		GrfonDeserializer deserializer = new GrfonDeserializer(new GrfonStringInput(file));
		if (file != null) FileUtils.Dispose(file);	// an open read stream would block SaveDates
		GrfonCollection data = deserializer.Parse() as GrfonCollection;
		// A missing or unparsable dates file gives an empty collection, so all achievements stay
		// unachieved as loaded.
		if (data == null) data = new GrfonCollection();
		foreach (var ach in achievements) {
			string val = data.GetString(ach.key, string.Empty);
			if (string.IsNullOrEmpty(val)) continue;
			DateTime date;
			// Dates use the sortable "s" pattern that SaveDates writes, read back as local time.
			if (DateTime.TryParseExact(val, "s", CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out date)) {
				ach.achieved = true;
				ach.date = date;
			} else {
				Debug.LogWarning("Unable to parse date: " + val + " (for " + ach + ")");
			}
		}
	}

	static void SaveDates() {
		var data = new GrfonCollection();
		foreach (var ach in achievements) {
			// Only achieved entries are written, so the file maps each key to its unlock time.
			if (!ach.achieved) continue;
			data[ach.key] = ach.date.ToString("s");
		}
		FileUtils.WriteToFile(data, DatesFile());
	}

}
