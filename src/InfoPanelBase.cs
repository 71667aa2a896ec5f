using UnityEngine;

public abstract class InfoPanelBase : MonoBehaviour
{
	public Rect bounds;
	public string title;

	// handles content below the title bar
	protected abstract void DrawContent();

	protected void Init(string title, Rect bounds)
	{
		this.title = title;
		this.bounds = bounds;
	}

	// center
	protected void Init(string title, Vector2 size)
	{
		Init(title, new Rect(Screen.width / 2 - size.x / 2, Screen.height / 2 - size.y / 2, size.x, size.y));
	}

	// point at a bearing on screen
	protected void Init(string title, Vector2 size, Rect pointAt)
	{
		Init(title, size); // center
	}

	// convenience
	protected HabDesigner GetDesigner()
	{
		return GameObject.Find("HabDesigner").GetComponent<HabDesigner>();
	}

	// convenience
	protected HabDesign GetDesign()
	{
		return GetDesigner().design;
	}

	// destroy old info panel, add a new one
	protected static GameObject GetFreshHolder()
	{
		GameObject go = GameObject.Find("InfoPanel");
		if (go != null) GameObject.Destroy(go);
		return new GameObject() { name = "InfoPanel" };
	}


	private void OnGUI()
	{
		GUI.skin = Skins.instance.palette;
		bounds = GUI.Window(0, bounds, DoWindow, string.Empty);
		// self-destruct on a mouse click
		if (Event.current.type == EventType.MouseDown)
			Destroy(gameObject);
	}

	private void DoWindow(int windowID)
	{
		// title bar
		Rect titleBar = new Rect(0, 0, bounds.width, 30); // matches back
		GUI.Label(titleBar, title, GUI.skin.GetStyle("Info Panel Title"));


		// delegate lower part
		DrawContent();
	}

}
