/*
 * Floating, draggable, collapsible window that hosts the PaletteContent components on its
 * GameObject as tabs. Each OnGUI pass applies the collapse or expand animation through GUI.matrix.
 * It then draws the title, close box, frame and tab strip in DoFrame, and lets the selected tab
 * draw inside the content rectangle. Dragging moves the window and flips the docked side when its
 * center crosses a third of the screen. Releasing the drag saves position, size and side under
 * keys built from the title.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Palette : MonoBehaviour
{
	/// <summary>
	/// Collapsing and Expanding are 0.3 second transitions that OnGUI moves on to Collapsed and
	/// Expanded.
	/// </summary>
	public enum State { Expanded, Collapsing, Collapsed, Expanding };

	public GUISkin skin;
	public Vector2 position;
	public bool dockOnRight;	// otherwise dock on left
	public State state;

	public Vector2 size = new Vector2(250, 350);
	public string title = "Palette";

	private bool draggingFrame = false;

	private float collapseTime;
	private float openTime;
	private Vector2 dockPosition;

	private int currentTab;
	private Vector2 curMousePos;
	private Vector2 mouseToPositionDelta;

	List<PaletteContent> tabs;

	/// <summary>
	/// A negative bounds x is later taken from the right edge by Start, so x = -260 on a 1920-wide
	/// screen becomes 1660.
	/// </summary>
	public static Palette Create(string title, Rect bounds, GUISkin skin = null)
	{
		if (skin == null) {
			skin = Skins.instance.palette;
		}
		GameObject obj = new GameObject();
		obj.name = title + " Palette";
		Palette pal = obj.AddComponent<Palette>();
		pal.title = title;
		pal.position = bounds.position;
		pal.size = bounds.size;
		pal.skin = skin;
		return pal;
	}

	public PaletteContent content
	{
		get {
			// Scans components on each access and returns the first whose tabIndex equals
			// currentTab, or null if none matches.
			foreach (PaletteContent cont in gameObject.GetComponents<PaletteContent>()) {
				if (cont.tabIndex == currentTab) {
					return cont;
				}
			}
			return default(PaletteContent);
		}
	}

	private void Start()
	{
		if (skin == null) {
			skin = Skins.instance.palette;
		}
		if (position.x < 0) {
			position.x += Screen.width;
		}
		// Saved values from an earlier session override the position given here.
		AdjustPosition();
		if (state == State.Collapsed || state == State.Collapsing) {
			Collapse();
			state = State.Collapsed;
			// Pushing collapseTime far into the past makes the first animation fraction exceed 1,
			// so the palette appears already collapsed.
			collapseTime = Time.time - 999;	// so we don't get an animation at startup
		}

		// Build a list of tabs
		tabs = new List<PaletteContent>();
		foreach (PaletteContent tab in gameObject.GetComponents<PaletteContent>()) {
			// The list is padded with nulls up to each tabIndex, so gaps show as "null" tabs. With
			// duplicate indices, the last component found wins.
			while (tabs.Count <= tab.tabIndex) {
				tabs.Add(null);
			}
			tabs[tab.tabIndex] = tab;
		}
	}

	private void OnGUI()
	{
		GUI.skin = skin;

		curMousePos = Event.current.mousePosition;

		// Save the matrix, before we transform it
		Matrix4x4 savedMatrix = GUI.matrix;
		
		// Handle collapse/expand animation
		if (state == State.Collapsing || state == State.Collapsed) {
			// For example, 0.15 s into a collapse gives frac 0.5, which is a 45 degree turn
			// halfway to the dock position.
			float frac = (Time.time - collapseTime) / 0.3f;	// 0.3 seconds
			if (frac > 1) {
				frac = 1;
				state = State.Collapsed;
			}
			ApplyCollapse(frac);
		} else if (state == State.Expanding) {
			float frac = (Time.time - openTime) / 0.3f;	// 0.3 seconds
			if (frac > 1) {
				frac = 1;
				state = State.Expanded;
			}
			ApplyCollapse(1 - frac);
		}

		Rect r = new Rect(position.x, position.y, size.x, size.y);
		GUI.BeginGroup(r);

		Rect contentRect = DoFrame();

		// A collapsed palette shows only its rotated title and frame.
		if (state != State.Collapsed) {
			DoContent(contentRect);
		}

		GUI.EndGroup();

		// Block input from everything besides the palette, if we're over the palette
		if (Event.current.type == EventType.MouseDown) {
			if (r.Contains(Event.current.mousePosition)) {
				Event.current.Use();
			}
		}

		// Restore the original matrix
		GUI.matrix = savedMatrix;
	}

	private void AdjustPosition()
	{
		// After loading, only the right and bottom edges are clamped to the screen. A negative x
		// or y is left as is.
		position = SavedPositions.LoadPosition("pal." + title, position);
		dockOnRight = SavedPositions.LoadBool("pal." + title + ".dockOnRight", dockOnRight);
		if (position.x + size.x > Screen.width) {
			position.x = Screen.width - size.x;		// keep entire window on screen
		}
		if (position.y + size.y > Screen.height) {
			position.y = Screen.height - size.y;
		}
	}

	private void SavePosition()
	{
		SavedPositions.SavePosition("pal." + title, position);
		SavedPositions.SaveSize("pal." + title, size);
		SavedPositions.SaveBool("pal." + title + ".dockOnRight", dockOnRight);
		SavedPositions.SaveToDisk();
	}

	/// <summary>
	/// Builds a matrix that moves the pivot near the title corner to the origin, rotates by 90
	/// degrees times f (negative when docked right), and moves it to a point lerped toward
	/// dockPosition. With f = 0 the translation equals the pivot, so the result is identity.
	/// </summary>
	private void ApplyCollapse(float f)
	{
		Vector3 pivot, translation;
		Quaternion rotation;

		if (dockOnRight) {
			Vector2 initialCenter = position + new Vector2(size.x - 10, 10);
			Vector2 targetCenter = dockPosition + new Vector2(-12, 10);
			pivot = new Vector3(initialCenter.x, initialCenter.y, 0);
			rotation = Quaternion.Euler(0, 0, -90 * f);
			Vector2 lerpCenter = initialCenter + ((targetCenter - initialCenter) * f);
			translation = new Vector3(lerpCenter.x, lerpCenter.y, 0);
		} else {
			pivot = new Vector3(position.x + 10, position.y + 10, 0);
			rotation = Quaternion.Euler(0, 0, 90 * f);
			Vector2 lerpCenter = position + ((dockPosition - position) * f);
			translation = new Vector3(lerpCenter.x + 10, lerpCenter.y + 10, 0);
		}

		var mDisplace = Matrix4x4.TRS(translation, Quaternion.identity, Vector3.one);
		var mRotate = Matrix4x4.TRS(Vector3.zero, rotation, Vector3.one);
		var mReplace = Matrix4x4.TRS(-pivot, Quaternion.identity, Vector3.one);

		// The rightmost matrix applies first: un-pivot, then rotate, then displace.
		GUI.matrix = mDisplace * mRotate * mReplace;
	}

	private Rect DoFrame()
	{
		// Title style
		GUIStyle titleStyle = GUI.skin.GetStyle("Palette Title" + (dockOnRight ? "-R" : ""));
		// The title tab gets 32px of extra width and 6px of extra height beyond its text.
		Vector2 titleSize = titleStyle.CalcSize(new GUIContent(title)) + new Vector2(32, 6);
		Rect titleRect = new Rect(0, 0, titleSize.x, titleSize.y);
		if (dockOnRight) {
			titleRect.x = size.x - titleRect.width;
		}
		GUI.Label(titleRect, title, titleStyle);

		// Close button
		if (state == State.Expanded) {
			Rect closeButtonRect = new Rect(8, titleSize.y / 2 - 8, 16, 16);
			if (dockOnRight) {
				closeButtonRect.x = size.x - 8 - closeButtonRect.width;
			}

			if (GUI.Button(closeButtonRect, "", GUI.skin.GetStyle("Closebox" + (dockOnRight ? "-R" : "")))) {
				Collapse();
			}
		}

		// Frame
		bool haveTabStrip = tabs.Count > 1;
		Rect frameRect = new Rect(0, titleSize.y, size.x, size.y - titleSize.y);
		// When there is more than one tab, the box stops 32px short so the tab strip fits
		// underneath at frameRect.yMax - 32.
		GUI.BeginGroup(new Rect(frameRect.x, frameRect.y, frameRect.width, frameRect.height - (haveTabStrip ? 32 : 0)));
		GUI.Box(new Rect(0, 0, frameRect.width, frameRect.height), "", GUI.skin.GetStyle("Box" + (dockOnRight ? "-R" : "")));
		GUI.EndGroup();

		// Get the content area
		Rect contentRect = new Rect(10, frameRect.y + 10, size.x - 20, frameRect.height - 20);

		// Handle drag of window around screen
		if (Event.current.type == EventType.MouseDown) {
			// While collapsed, clicking the title expands the palette and calls OpenedByUser on
			// every tab. While open, a press on the title or on the frame margin outside the
			// content starts a drag and records the mouse-to-corner offset.
			Vector2 pt = Event.current.mousePosition;
			if (state == State.Collapsed) {
				if (titleRect.Contains(pt)) {
					Expand();
					Event.current.Use();
					foreach (PaletteContent tab in tabs) {
						if (tab != null) tab.OpenedByUser();
					}
				}
			} else {
				if (titleRect.Contains(pt) || (frameRect.Contains(pt) && !contentRect.Contains(pt))) {
					draggingFrame = true;
					mouseToPositionDelta = position - curMousePos;
				}
			}
		} else if (Event.current.type == EventType.MouseUp || !Input.GetMouseButton(0)) {
			if (draggingFrame) {
				draggingFrame = false;
				SavePosition();
			}
		} else if (draggingFrame && Event.current.type == EventType.MouseDrag) {
			position = curMousePos + mouseToPositionDelta;
			// Only x is clamped. On a 1920-wide screen with size.x 250, the palette docks left
			// when x drops below 515 (center under 640) and docks right when x exceeds 1155
			// (center over 1280).
			position.x = Mathf.Clamp(position.x, 0, Screen.width - size.x);
			if (dockOnRight) {
				if (position.x + size.x / 2 < Screen.width / 3) {
					dockOnRight = false;
				}
			} else {
				if (position.x + size.x / 2 > (Screen.width * 2 / 3)) {
					dockOnRight = true;
				}
			}
		}

		// Tabs
		if (haveTabStrip) {
			DrawTabs(new Rect(0, frameRect.yMax - 32, frameRect.width, 32));
		}
		
		return contentRect;
	}

	private void DrawTabs(Rect tabsRect)
	{
		// Draw tabs
		float tabWidth = tabsRect.width / tabs.Count;
		for (int i = 0; i < tabs.Count; i++) {
			string tabStyle = "Tab";
			if (i == 0) {
				tabStyle = tabStyle + "Left";
			} else if (i == tabs.Count - 1) {
				tabStyle = tabStyle + "Right";
			}
			if (dockOnRight && tabStyle != "Tab") {
				tabStyle = tabStyle + "-R";
			}
			Rect r = new Rect(tabWidth * i, tabsRect.y, tabWidth, tabsRect.height);
			bool sel = i == currentTab;
			string title = tabs[i] == null ? "null" : tabs[i].tabName;
			// The selected tab's toggle returns true on every pass, so SwitchToTab returns early
			// when the index is unchanged.
			if (GUI.Toggle(r, sel, title, this.skin.FindStyle(tabStyle))) {
				SwitchToTab(i);
			}
		}
	}

	private void DoContent(Rect contentRect)
	{
		PaletteContent content = this.content;
		if (content == null) {
			GUI.Label(contentRect, "No content found!");
			return;
		}

		GUI.BeginGroup(contentRect);
		// Size is set before DoContent so the tab lays out against the current content area.
		content.size = new Vector2(contentRect.width, contentRect.height);
		content.DoContent();
		GUI.EndGroup();
	}

	private void SwitchToTab(int tabNum)
	{
		if (tabNum == currentTab) {
			return;
		}

		// The old tab gets LostFocus before currentTab changes, and the new tab gets GotFocus
		// after.
		if (currentTab >= 0 && tabs[currentTab] != null) {
			tabs[currentTab].LostFocus();
		}
		currentTab = tabNum;
		if (tabs[currentTab] != null) {
			tabs[currentTab].GotFocus();
		}
	}

	public void Collapse()
	{
		// A repeated call does not restart a collapse already under way, but dockPosition is
		// always recomputed against the current screen edge.
		if (state != State.Collapsed && state != State.Collapsing) {
			state = State.Collapsing;
			collapseTime = Time.time;
		}

		if (dockOnRight) {
			dockPosition = new Vector3(Screen.width, position.y);
		} else {
			dockPosition = new Vector3(0, position.y);
		}
	}

	public void Expand()
	{
		if (state == State.Expanded || state == State.Expanding) {
			return;
		}
		state = State.Expanding;
		openTime = Time.time;
	}
}
