/*
 * Draws immediate-mode GUI buttons, toggles and segmented toggle strips. Whenever the mouse is
 * over one of them, it records that widget's screen rectangle, caption and tooltip in three shared
 * static fields. Each widget draws first and then overwrites that hover record, so within one GUI
 * pass the last hovered widget wins. Nothing but ClearMouseOver empties the record, so a hover
 * stays recorded until that is called. Other code reads the fields to place a tooltip, and
 * ConstrainToScreen can shift such a rectangle back inside the screen.
 */
using System;
using System.Linq;
using UnityEngine;

public static class GUIUtils
{
	/// <summary>
	/// Screen-space rectangle of the hovered widget, shifted by the caller's tooltip offset; a
	/// zero-size rectangle means there is nothing to show.
	/// </summary>
	public static Rect mouseOverRect;
	public static string mouseOverCaption;
	public static string mouseOverTooltip;

	public static Vector2 LocalToGlobal(Vector2 localPt)
	{
		return GUIUtility.GUIToScreenPoint(localPt);
	}

	/// <summary>
	/// Falls back to the skin's Label style; reading GUI.skin requires being inside OnGUI.
	/// </summary>
	public static Vector2 StringSize(this string s, GUIStyle style = null)
	{
		if(style == null)
			style = GUI.skin.GetStyle("Label");

		return style.CalcSize(new GUIContent(s));
	}

	/// <summary>
	/// Returns true only on the pass the button is clicked, but the hover record is updated on
	/// every pass the mouse is over it.
	/// </summary>
	public static bool Button(Rect r, string caption, string tooltip, Vector2 tooltipOffset = new Vector2())
	{
		bool b = GUI.Button(r, caption);

		// Both r and Event.current.mousePosition are in the current GUI group's local space, so
		// the hit test needs no conversion; only the stored rectangle is moved to screen space.
		if(r.Contains(Event.current.mousePosition))
		{
			// Record for tooltip. Remember that we're running in 2D GUI space, so this isn't exact.
			Vector2 ul = GUIUtility.GUIToScreenPoint(new Vector2(r.xMin, r.yMin));
			Vector2 lr = GUIUtility.GUIToScreenPoint(new Vector2(r.xMax, r.yMax));
			// Example: a rect (10, 10, 100, 20) inside a group at (50, 30) gives ul (60, 40) and
			// lr (160, 60), stored as (60 + offset.x, 40 + offset.y, 100, 20).
			mouseOverRect.Set(ul.x + tooltipOffset.x, ul.y + tooltipOffset.y, lr.x - ul.x, lr.y - ul.y);
			mouseOverCaption = caption;
			mouseOverTooltip = tooltip;
		}

		return b;
	}

	/// <summary>
	/// Splits frame into equal cells, one per caption; for example, width 300 with 3 captions gives
	/// cells at x 0, 100 and 200, each 100 wide. It returns the new index, the unchanged one, or
	/// -1. With zero captions the loop never runs and selectedIdx comes back as is.
	/// </summary>
	public static int ToggleStrip(Rect frame, string[] captions, string[] tooltips, int selectedIdx, Vector2 tooltipOffset = new Vector2())
	{
		bool mayDeselect = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);

		// Process the buttons across the row.
		int count = captions.Length;
		float width = frame.width / count;
		GUIStyle style = GUI.skin.GetStyle("StripToggleLeft");
		// Cell 0 keeps the Left style, cell 1 switches to Mid and later middle cells keep it, and
		// the last cell gets Right. A one-cell strip is drawn Right, and a two-cell strip Left
		// then Right.
		for(int i=0; i<count; i++)
		{
			Rect r = new Rect(frame.xMin + width*i, frame.yMin, width, frame.height);
			bool selected = (i == selectedIdx);

			// Last is a special case; it gets special formatting.
			if(i == count-1)
			{
				style = GUI.skin.GetStyle("StripToggleRight");
			}
			else if(i == 1)
			{
				style = GUI.skin.GetStyle("StripToggleMid");
			}

			// Note that toggle returns true *on the frame when it is toggled on*; otherwise false.
			// Thus, if it's not toggled on this frame, but was selected from before, right-shift
			// or left-shift will deselect it.
			if(GUI.Toggle(r, selected, captions[i], style))
			{
				// GUI.Toggle returns the toggle's new state, so an already selected cell keeps
				// returning true here. Clicking another cell later in the row overrides it, since
				// that cell is processed afterwards.
				selectedIdx = i;
			}
			else if(selected && mayDeselect)
			{
				// Reached when the selected cell was clicked off; the selection clears to -1 only
				// while a Shift key is held, otherwise the index stays.
				selectedIdx = -1;
			}

			if(r.Contains(Event.current.mousePosition))
			{
				// Record for tooltip. Remember that we're running in 2D GUI space, so this isn't exact.
				Vector2 ul = GUIUtility.GUIToScreenPoint(new Vector2(r.xMin, r.yMin));
				Vector2 lr = GUIUtility.GUIToScreenPoint(new Vector2(r.xMax, r.yMax));
				mouseOverRect.Set(ul.x + tooltipOffset.x, ul.y + tooltipOffset.y, lr.x - ul.x, lr.y - ul.y);
				mouseOverCaption = captions[i];
				// tooltips may be shorter than captions; missing entries become empty.
				mouseOverTooltip = (i < tooltips.Length) ? tooltips[i] : string.Empty;
			}
		}

		return selectedIdx;
	}

	/// <summary>
	/// Same layout, selection and hover logic as the string overload, with caption and tooltip
	/// taken from each GUIContent.
	/// </summary>
	public static int ToggleStrip(Rect frame, GUIContent[] contents, int selectedIdx, Vector2 tooltipOffset = new Vector2())
	{
		bool mayDeselect = Input.GetKey (KeyCode.LeftShift) || Input.GetKey (KeyCode.RightShift);
		
		// Process the buttons across the row.
		int count = contents.Length;
		float width = frame.width / count;
		GUIStyle style = GUI.skin.GetStyle ("StripToggleLeft");
		for (int i = 0; i < count; i++) {
			Rect r = new Rect (frame.xMin + width * i, frame.yMin, width, frame.height);
			bool selected = (i == selectedIdx);
			
			// Last is a special case; it gets special formatting.
			if (i == count - 1) {
				style = GUI.skin.GetStyle ("StripToggleRight");
			} else if (i == 1) {
				style = GUI.skin.GetStyle ("StripToggleMid");
			}
			
			// Note that toggle returns true *on the frame when it is toggled on*; otherwise false.
			// Thus, if it's not toggled on this frame, but was selected from before, right-shift
			// or left-shift will deselect it.
			if (GUI.Toggle (r, selected, contents [i], style)) {
				selectedIdx = i;
			} else if (selected && mayDeselect) {
				selectedIdx = -1;
			}
			
			if (r.Contains (Event.current.mousePosition)) {
				// Record for tooltip. Remember that we're running in 2D GUI space, so this isn't exact.
				Vector2 ul = GUIUtility.GUIToScreenPoint (new Vector2 (r.xMin, r.yMin));
				Vector2 lr = GUIUtility.GUIToScreenPoint (new Vector2 (r.xMax, r.yMax));
				mouseOverRect.Set (ul.x + tooltipOffset.x, ul.y + tooltipOffset.y, lr.x - ul.x, lr.y - ul.y);
				mouseOverCaption = contents [i].text;
				mouseOverTooltip = (i < count) ? contents [i].tooltip : string.Empty;
			}
		}
		
		return selectedIdx;
	}

	/// <summary>
	/// Returns GUI.Toggle's new state, not whether it changed this pass.
	/// </summary>
	public static bool Toggle(Rect r, bool selected, GUIContent content, GUIStyle style = null, Vector2 tooltipOffset = new Vector2())
	{
		bool b = GUI.Toggle(r, selected, content, style);

		// A few tricks: if the caption is not blank, display it. If the tooltip is blank, remove
		// any previously-recorded info.
		if(r.Contains(Event.current.mousePosition))
		{
			Vector2 ul = GUIUtility.GUIToScreenPoint(new Vector2(r.xMin, r.yMin));
			Vector2 lr = GUIUtility.GUIToScreenPoint(new Vector2(r.xMax, r.yMax));
			mouseOverRect.Set(ul.x + tooltipOffset.x, ul.y + tooltipOffset.y, lr.x - ul.x, lr.y - ul.y);
			mouseOverCaption = content.text;
			// Icon-only content has no text, so the tooltip doubles as the caption.
			if(string.IsNullOrEmpty(content.text))
				mouseOverCaption = content.tooltip;
			mouseOverTooltip = content.tooltip;
			if(string.IsNullOrEmpty(mouseOverTooltip))
				mouseOverRect.Set(0f, 0f, 0f, 0f);
		}

		return b;
	}

	public static void ClearMouseOver()
	{
		mouseOverRect.Set(0f, 0f, 0f, 0f);
		mouseOverCaption = string.Empty;
		mouseOverTooltip = string.Empty;
	}

	/// <summary>
	/// Moves r without resizing it. The top and left checks run after the bottom and right ones, so
	/// a rect larger than the screen ends up aligned to the top-left. Example: screen width 800 and
	/// r at x 750 with width 100 gives xMax 850, adjust −50, x 700.
	/// </summary>
	public static void ConstrainToScreen(ref Rect r)
	{
		Vector2 adjust = new Vector2(0f, 0f);

		if(r.yMax > Screen.height)
		{
			adjust.y = Screen.height - r.yMax;
		}
		if(r.yMin < 0)
		{
			adjust.y = -r.yMin;
		}
		if(r.xMax > Screen.width)
		{
			adjust.x = Screen.width - r.xMax;
		}
		if(r.xMin < 0)
		{
			adjust.x = -r.xMin;
		}
		
		r.x += adjust.x;
		r.y += adjust.y;
	}

}
