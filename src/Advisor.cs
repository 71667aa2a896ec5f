/*
 * Shows gameplay tips in a palette. Callers report that a tip is needed or was demonstrated, and
 * its urgency rises or falls. A tip with positive urgency is shown unless the current one is still
 * within its reading time. Tips load once into a static dictionary shared by all instances, and
 * per-tip urgencies persist in tipinfo.grfon. Each change marks a pending save, which Update
 * writes after nine seconds or OnDisable writes at once.
 */
using System;
using System.Collections.Generic;
using GRFON;
using UnityEngine;

public class Advisor: PaletteContent
{
	public class Tip {
		public string key;
		public string richText;
		public int urgency;
		double lastDemoTime;
		double lastNeededTime;

		public void NoteShown() {
			urgency -= 50;
		}
		public void NoteNeeded(int needUrgency) {
			// Repeated reports within 2 seconds count once, so a caller reporting every frame adds
			// urgency at most once per 2 seconds.
			if (Timestamp() - lastNeededTime < 2) return;
			urgency += needUrgency;
			lastNeededTime = Timestamp();
		}
		public void NoteDemonstrated() {
			// Demonstrations within 5 seconds of the last counted one are ignored.
			if (Timestamp() - lastDemoTime < 5) return;
			urgency -= 50;
			lastDemoTime = Timestamp();
		}

		public static Tip Load(GrfonCollection data) {
			return new Tip() {
				key = data.GetString("tip", string.Empty),
				richText = data.GetString("text", string.Empty),
				urgency = data.GetInt("urgency", 0),
			};
		}
	}

	static Advisor _instance;
	Palette palette;
	static Dictionary<string, Tip> tips = new Dictionary<string, Tip>();
	Tip lastTipShown;
	double lastShowTime;
	string lastText;
	static DateTime refDate = new DateTime(2001, 1, 1);
	string dataFilePath;
	/// <summary>
	/// Holds the Time.time of the first unsaved change; 0 means no save is pending.
	/// </summary>
	float needSaveSince;
	bool autoClose;

	public Advisor instance { get { return _instance; } }

	void Awake() {
		_instance = this;
		// Load the tips if I don't have them yet.
		if (tips.Count == 0) {
			TextAsset f = Resources.Load<TextAsset>("tips");
			GrfonDeserializer deserializer = new GrfonDeserializer(new GrfonStringInput(f.text));
			GrfonCollection allTips = deserializer.Parse() as GrfonCollection;
			foreach (GrfonNode item in allTips) {
				if (item is GrfonCollection) {
					var tip = Tip.Load(item as GrfonCollection);
					// If a tip key repeats, the last entry wins.
					tips[tip.key] = tip;
				}
			}
		}
		lastText = "Keep up the great work!";
		var p = GetComponent<Palette>();
		p.Collapse();
		autoClose = true;
	}

	void Start() {
		dataFilePath = FileUtils.PathCombine(FileUtils.GameDataFolder(), "tipinfo.grfon");
		LoadUrgencies();
	}

	void Update() {
		if (needSaveSince!=0 && Time.time - needSaveSince > 9) SaveUrgencies();
	}

	void OnDisable() {
		if (needSaveSince != 0) SaveUrgencies();
	}

	public override void DoContent () {
		var r = new Rect(0, 0, size.x, size.y);
		GUI.Label(r, lastText);
	}

	public override void OpenedByUser ()
	{
		base.OpenedByUser ();
		autoClose = false;
	}

	public static void NeedToKnow(string tipKey, int urgency = 1) {
		if (!HaveTip(tipKey)) return;
		var t = tips[tipKey];
		t.NoteNeeded(urgency);
		if (_instance != null) {
			_instance.Consider(t);
		}
	}

	public static void Demonstrated(string tipKey) {
		if (!HaveTip(tipKey)) return;
		var t = tips[tipKey];
		if (_instance != null && t == _instance.lastTipShown) {
			// the "current" tip has been demonstrated!  Remove it.
			_instance.lastTipShown = null;
			_instance.lastText = "Keep up the good work!";
			// Collapses only when Show opened the palette, not when the user did.
			if (_instance.autoClose) _instance.GetComponent<Palette>().Collapse();
		}
		t.NoteDemonstrated();
		if (_instance != null && _instance.needSaveSince == 0) _instance.needSaveSince = Time.time;
	}

	void Consider(Tip tip) {
		// Is this one we won't mention?
		if (tip.urgency <= 0) return;
		// Does this one trump the last one we mentioned?
		if (lastTipShown != null) {
			double timeSince = Timestamp() - lastShowTime;
			// Reading time grows with text length and is clamped to 3-8 seconds: 600 characters
			// wait 4 seconds, and 300 characters still wait 3.
			float timeToWait = Mathf.Clamp(lastTipShown.richText.Length / 150f, 3, 8);
			if (timeSince < timeToWait) return;
		}
		Show(tip);
	}

	void Show(Tip tip) {
		lastTipShown = tip;
		lastShowTime = Timestamp();
		lastText = tip.richText;
		if (Application.platform == RuntimePlatform.WindowsPlayer) {
			lastText = lastText.Replace("[OptKey]", "Alt key");
		} else {
			lastText = lastText.Replace("[OptKey]", "Option key");
		}
		lastText = lastText.Replace("<b>", "<color=yellow>");
		lastText = lastText.Replace("</b>", "</color>");
		var p = GetComponent<Palette>();
		// If the palette was collapsed, it will collapse again when the tip is demonstrated; if
		// the user already had it open, it stays open.
		if (p.state == Palette.State.Collapsed) autoClose = true;
		p.Expand();
		// Each showing lowers urgency by 50, so the tip needs more reports of need before Consider
		// shows it again.
		tip.NoteShown();
		if (needSaveSince == 0) needSaveSince = Time.time;
	}

	static bool HaveTip(string tipKey) {
		if (!tips.ContainsKey(tipKey)) {
			Debug.LogWarning("Tip not found: " + tipKey);
			return false;
		}
		return true;
	}

	static double Timestamp() {
		DateTime now = DateTime.Now;
		// Counts seconds from a fixed reference using the wall clock, independent of Unity's Time.
		long ticks = now.Ticks-refDate.Ticks;
		return ticks * 1e-7;
	}

	void SaveUrgencies() {
		GrfonCollection dump = new GrfonCollection();
		foreach (Tip tip in tips.Values) {
			dump[tip.key] = tip.urgency;
		}
		FileUtils.WriteToFile(dump, dataFilePath, "Urgency of each advisor tip");
		needSaveSince = 0;
	}

	void LoadUrgencies() {
		var f = FileUtils.ReadStreamForPath(dataFilePath);
		// With no saved file, urgencies keep the values loaded from the tips resource.
		if (f == null) return;
		GrfonDeserializer deserializer = new GrfonDeserializer(new GrfonStringInput(f));
		GrfonCollection data = deserializer.Parse() as GrfonCollection;
		FileUtils.Dispose(f);	// closed, so SaveUrgencies can write the file again
		if (data == null) return;
		foreach (string key in data.Keys) {
			// Saved keys for tips that are not in the resource are skipped.
			if (!tips.ContainsKey(key)) continue;
			tips[key].urgency = data[key].ToInt();
		}
		// The loaded values match the file, so no save is pending.
		needSaveSince = 0;
	}

}
