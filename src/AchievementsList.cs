using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class AchievementsList : MonoBehaviour
{
	[Tooltip("AchivementEntry prefab, to be cloned for each row of the achievements list.")]
	public GameObject entryPrefab;
	[Tooltip("Check to show achieved items; uncheck to show available items.")]
	public bool achieved;
	public Color titleColor;
	public Text footerText;

	float rowHeight;
	int rows;
	float contentHeight;

	void Start() {
		rowHeight = entryPrefab.GetComponent<RectTransform>().rect.size.y;
		// Start with the achievements list from the watcher.
		var list = from x in AchievementWatcher.achievements where x.achieved == achieved && (achieved || x.Available()) select x;
		// Count it
		rows = list.Count();
		contentHeight = rowHeight * rows;
		// Set our height to be this great.  (Scroll frame will adjust out width to match.)
		Vector2 size = GetComponent<RectTransform>().sizeDelta;
		GetComponent<RectTransform>().sizeDelta = new Vector2(size.x, contentHeight);
		// Sort by some useful criteria.  "achieved" ones will be in achievement order.
		if (achieved) list = list.OrderBy(x => x.date);
		// Instantiate our prefabs while building the XP total.
		int pos = 0;
		int totalXP = 0;
		foreach (var item in list) {
			AddEntry(pos++, item);
			totalXP += item.xp;
		}
		// Set our description
		string endText;
		if (achieved) {
			if (rows == 0) {
				endText = "We haven't accomplished anything significant yet.  Let's get busy!";
			} else if (rows == 1) {
				endText = "Mission Accomplished!   ...But now let's <i>really</i> get busy.\nTotal XP earned: {0}";
			} else {
				endText = "Look at all the great things we've accomplished already!\nTotal XP earned: {0}";
			}
		} else {
			if (rows == 0) {
				endText = "Hmm, there are no obvious opportunities available.  Maybe we need to do some Projects!";
			} else if (rows == 1) {
				endText = "We have only one opportunity open now.  Let's do some more Projects!\nTotal XP opportunity: {0}";
			} else {
				endText = "Let's do some of these things to earn experience we can use to complete exciting new Projects:\nTotal XP opportunity: {0}";
			}
		}
		footerText.text = String.Format(endText, totalXP);
	}

	void AddEntry(int row, Achievement ach) {
		GameObject entry = GameObject.Instantiate<GameObject>(entryPrefab, Vector3.zero, Quaternion.identity);
		entry.transform.SetParent(transform, false);	// keep the prefab's own scale under a scaled canvas
		entry.name = "Achievement " + ach.key;
		entry.transform.localPosition = new Vector3(0, -rowHeight * row, 0);
		var title = entry.transform.Find("TitleText").GetComponent<Text>();
		var text = entry.transform.Find("DescriptionText").GetComponent<Text>();
		var dated = entry.transform.Find("XPDateText").GetComponent<Text>();
		title.text = ach.title;
		text.text = ach.description;
		title.color = titleColor;
		dated.color = titleColor;
		if (ach.achieved) {
			dated.text = String.Format("✔{0} XP {1} ", ach.xp, ach.date.ToString("g"));
		} else {
			dated.text = String.Format("{0} XP", ach.xp);
		}
	}

}
