/*
 * Shows one reusable pop-up list and reports the result through callbacks. Show creates the single
 * menu object on first use, then sizes it to its items through Configure, sets the starting index,
 * wraps the given callbacks in new events and activates the object. Each GUI event, OnGUI draws
 * the box and a one-column grid. A changed pick or Enter leads to Commit, while Escape or a press
 * outside the bounds leads to Cancel. Both end in Hide, which deactivates the object and clears
 * the listeners, so every Show must pass its callbacks again.
 */
using UnityEngine;
using UnityEngine.Events;

public class GUIMenu : MonoBehaviour
{
	public GUISkin skin;
	int selectedItemIndex = 0;
	public IntEvent OnSelection;
	public UnityEvent OnCancel;
	Rect bounds;
	GUIContent[] listContent;
	GUIStyle listStyle;
	GUIStyle boxStyle;

	void OnGUI()
	{
		if (listContent == null)
			return;

		GUI.skin = skin;
		GUI.depth = -100;
		GUI.Box (bounds, string.Empty, boxStyle);
		int newSelection = GUI.SelectionGrid (bounds, selectedItemIndex, listContent, 1, listStyle);
		if (newSelection != selectedItemIndex) {
			selectedItemIndex = newSelection;
			Commit ();
		} else if (Event.current.type == EventType.MouseDown) {
			if (!bounds.Contains (Event.current.mousePosition))
				Cancel ();
		} else if (GUI.changed) {
			Cancel ();
		} else if (Event.current.type == EventType.KeyDown) {
			int count = listContent.Length;
			switch (Event.current.keyCode) {
			case KeyCode.UpArrow:
			case KeyCode.LeftArrow:
				// Adding count before subtracting keeps the result non-negative: with 3 items,
				// index 0 wraps to 2. The wrap needs at least one item.
				selectedItemIndex = (selectedItemIndex + count - 1) % count;
				Event.current.Use ();
				break;
			case KeyCode.DownArrow:
			case KeyCode.RightArrow:
				selectedItemIndex = (selectedItemIndex + 1) % count;
				Event.current.Use ();
				break;
			case KeyCode.Escape:
				Cancel ();
				break;
			case KeyCode.KeypadEnter:
			case KeyCode.Return:
				Commit ();
				break;
			}
		}

	}
	
	void OnDestroy ()
	{
		if (_instance == this)
			_instance = null;
	}
	
	public void Hide ()
	{
		gameObject.SetActive (false);
		ClearEvents ();
	}
	
	public void Cancel ()
	{
		if (OnCancel != null)
			OnCancel.Invoke ();
		Hide ();
		// Using the event stops other GUI code from also handling the input that closed the menu,
		// so Cancel and Commit expect to run during a GUI event.
		Event.current.Use ();
	}
	
	public void Commit ()
	{
		if (OnSelection != null)
			OnSelection.Invoke (selectedItemIndex);
		Hide ();
		Event.current.Use ();
	}

	void Configure (Vector2 point, string[] items)
	{
		if (skin == null)
			skin = Skins.instance.readout;

		boxStyle = skin.GetStyle ("MenuBox");
		listStyle = skin.GetStyle ("MenuList");

		Vector2 size = Vector2.zero;
		listContent = new GUIContent[items.Length];
		for (int i = 0; i < items.Length; i++) {
			listContent [i] = new GUIContent (items [i]);
			Vector2 itemSize = listStyle.CalcSize (listContent [i]);
			size.y += itemSize.y;
			// The width is the widest item plus 24 pixels, and the height is the sum of the item
			// heights. For example, items 30 and 50 wide and 18 high give a 74 by 36 rect.
			size.x = Mathf.Max (size.x, itemSize.x + 24);
		}

		bounds = new Rect (point.x, point.y, size.x, size.y);
		GUIUtils.ConstrainToScreen (ref bounds);
	}

	void ClearEvents ()
	{
		if (OnCancel != null) {
			OnCancel.RemoveAllListeners ();
			OnCancel = null;
		}
		if (OnSelection != null) {
			OnSelection.RemoveAllListeners ();
			OnSelection = null;
		}
	}

	static GUIMenu _instance;

	public static void Show (Vector2 point, string[] items, int curSelection, UnityAction<int> selectionEvent,
	                         UnityAction cancelEvent = null)
	{
		if (_instance == null) {
			var go = new GameObject ();
			go.name = "GUIMenu";
			_instance = go.AddComponent<GUIMenu> ();
		}

		_instance.Configure (point, items);
		_instance.selectedItemIndex = curSelection;
		// A null callback leaves the event null, since the last Hide cleared it, so no earlier
		// listener fires.
		if (cancelEvent != null) {
			_instance.OnCancel = new UnityEvent ();
			_instance.OnCancel.AddListener (cancelEvent);
		}
		if (selectionEvent != null) {
			_instance.OnSelection = new IntEvent ();
			_instance.OnSelection.AddListener (selectionEvent);
		}
		_instance.gameObject.SetActive (true);
	}
}
