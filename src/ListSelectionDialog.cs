/*
 * Builds one UI row per item from LoadRowData by cloning a prototype, stacking the clones down the
 * content rect and letting LoadRowIntoUI fill each one. The selection is read from the rows'
 * Toggles, and the action button is shown only while one is on. Subclasses override the two
 * virtual loaders; the defaults list twelve integers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// Dialog that shows a list of rows built from a prototype, one of which can be selected
public class ListSelectionDialog : MonoBehaviour {
	public GameObject rowPrototype;
	public RectTransform content;
	public GameObject actionButton;

	List<GameObject> rowObjects = new List<GameObject>();

	/// <summary>
	/// Rows from an earlier call are destroyed first, so calling this again rebuilds the list from
	/// scratch.
	/// </summary>
	public void Reload() {
		ClearRows();
		IEnumerable rowData = LoadRowData();
		RectTransform prototypeRect = rowPrototype.GetComponent<RectTransform>();
		float rowHeight = prototypeRect.rect.height;
		int count = 0;
		foreach (object item in rowData) {
			GameObject row = Object.Instantiate<GameObject>(rowPrototype);
			// Needed because the prototype is deactivated at the end of the first Reload, so later
			// clones would start inactive.
			row.SetActive(true);
			row.transform.SetParent(content);
			row.name = "row " + count;
			RectTransform rowRect = row.GetComponent<RectTransform>();
			// Each row sits one prototype height below the last: with height 30, rows 0, 1 and 2
			// sit at y 0, -30 and -60.
			rowRect.anchoredPosition = new Vector2(0f, rowHeight * -count);
			rowRect.sizeDelta = prototypeRect.sizeDelta;
			// The whole collection and an index are passed, so an override must index into the
			// same type its LoadRowData returns.
			LoadRowIntoUI(rowData, count, row);
			rowObjects.Add(row);
			count++;
		}
		// With a row height of 30 and 4 rows, the content becomes 120 high.
		content.sizeDelta = new Vector2(content.sizeDelta.x, rowHeight * count);
		rowPrototype.SetActive(false);
		UpdateActionButton();
	}

	public void UpdateActionButton() {
		if (actionButton == null) {
			return;
		}
		actionButton.SetActive(SelectedRow() >= 0);
	}

	protected virtual IEnumerable LoadRowData() {
		return new List<int>() { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 };
	}

	protected virtual void LoadRowIntoUI(IEnumerable rowData, int index, GameObject rowUI) {
		List<int> values = rowData as List<int>;
		rowUI.name = "row " + values[index];
		Text label = rowUI.GetComponentInChildren<Text>();
		label.text = rowUI.name;
	}

	/// <summary>
	/// Returns the index of the first row whose Toggle is on, or -1 when none is on or there are no
	/// rows.
	/// </summary>
	protected int SelectedRow() {
		for (int i = 0; i < rowObjects.Count; i++) {
			Toggle toggle = rowObjects[i].GetComponentInChildren<Toggle>();
			if (toggle.isOn) {
				return i;
			}
		}
		return -1;
	}

	protected GameObject SelectedRowObject() {
		int selected = SelectedRow();
		if (selected < 0) {
			return null;
		}
		return rowObjects[selected];
	}

	void ClearRows() {
		foreach (GameObject row in rowObjects) {
			Object.Destroy(row);
		}
		rowObjects.Clear();
	}
}
