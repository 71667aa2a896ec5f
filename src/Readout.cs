/*
 * Displays labelled values as rows in the immediate-mode GUI. Readout draws one row and is the
 * base for the other row types; ReadoutList draws its readouts in list order, stacking each below
 * the last by its Height. Each draw first raises the update event so handlers can refresh the
 * title or value, then draws, then raises mouseEnter or mouseExit when the pointer crosses the row
 * edge.
 */
using System;
using UnityEngine;

public class Readout
{
    public string title;
    public string value;
    public string contentPath;

    public bool caution;
    public string backgroundStyle;
    
    private bool mouseIsOver = false;
    
    private Rect lastScreenBounds;

    public Readout(string contentPath, string title = "Untitled", string value = "")
    {
        this.contentPath = contentPath;
        this.title = title;
        this.value = value;

        backgroundStyle = "Listbox Row";
    }
    
    public virtual float Height
    {
        get { return 40; }
    }
    
    public Rect BoundsOnScreen { get {
            return lastScreenBounds;
        }
    }

    public virtual void Draw(Rect bounds)
    {
        DoUpdate();

        // Kept in screen coordinates so that BoundsOnScreen can report where the row last
        // appeared.
        Vector2 screenPos = GUIUtility.GUIToScreenPoint(new Vector2(bounds.x, bounds.y));
        lastScreenBounds = new Rect(screenPos.x, screenPos.y, bounds.width, bounds.height);


        if (!string.IsNullOrEmpty(backgroundStyle))
            GUI.Box(bounds, string.Empty, GUI.skin.GetStyle(backgroundStyle));
        
        Rect titleBounds = bounds;
        titleBounds.yMin = titleBounds.yMax - 19;
        titleBounds.height = 19;
        GUI.Box(titleBounds, title, GUI.skin.GetStyle("label"));
        
        // The value box covers the row minus its bottom 16 pixels, so it overlaps the 19-pixel
        // title strip by 3.
        Rect valueBounds = bounds;
        valueBounds.height -= 16;
        GUI.Box(valueBounds, value, GUI.skin.GetStyle("Text"));

        // The button shows whenever caution is set, or while the pointer is over the row if an
        // info handler exists; clicking it raises infoButtonAction only when a handler is
        // attached.
        if (caution || 
            (infoButtonAction != null && bounds.Contains(Event.current.mousePosition)))
        {
            Rect infoBounds = new Rect(bounds.xMax - 36, bounds.yMin, 32, 32);
            if (GUI.Button(infoBounds, string.Empty,
                    GUI.skin.GetStyle(caution ? "Caution Button" : "Info Button"))
                && infoButtonAction != null)
            {
                infoButtonAction(this, EventArgs.Empty);
            }
        }
        
        CheckMouseOver(bounds);
    }
    
    protected void CheckMouseOver(Rect bounds)
    {
        bool isOver = bounds.Contains(Event.current.mousePosition);
        
        // The events fire only when the pointer changes between inside and outside, not on every
        // draw.
        if (isOver != mouseIsOver)
        {
            mouseIsOver = isOver;
            if (mouseIsOver)
            {
                if (mouseEnter != null) mouseEnter(this, EventArgs.Empty);
            }
            else
            {
                if (mouseExit != null) mouseExit(this, EventArgs.Empty);
            }
        }
    }

    virtual protected void DoUpdate()
    {
        if (update != null) update(this, EventArgs.Empty);
    }

    public event EventHandler update;
    public event EventHandler infoButtonAction;
    public event EventHandler mouseEnter;
    public event EventHandler mouseExit;
}

public class GroupTitleReadout : Readout
{
    public float height = 20;
    
    
    public GroupTitleReadout(string contentPath, string title, bool extraGap = false): base(contentPath, title, string.Empty)
    {
        // The title stays in the bottom 20 pixels, so the extra 10 leave a gap above it.
        height = extraGap ? 30 : 20;
    }
    
    public override float Height
    {
        get { return height; }
    }
    
    public override void Draw(Rect bounds)
    {
        DoUpdate();

        Rect titleBounds = bounds;
        titleBounds.y = bounds.yMax - 20;
        titleBounds.height = 20;
        GUI.Label(titleBounds, title, GUI.skin.GetStyle("label"));
    }
}

public class ReadoutList : PaletteContent
{
    public GUISkin skin;
    public string title;
    public System.Collections.Generic.List<Readout> readouts = new System.Collections.Generic.List<Readout>();

    public void Init(int tabIndex, string tabName, string path, GUISkin skin)
    {
        this.tabIndex = tabIndex;
        this.tabName = tabName;
        this.path = path;
        this.skin = skin;
    }

    public override void DoContent()
    {
        GUI.skin = skin;
        // Rows start at the top: an optional 32-pixel title comes first, then each readout at its
        // own Height. For example, a title, a Readout and a GroupTitleReadout take y 0 to 32, 32
        // to 72 and 72 to 92.
        Rect r = new Rect(0, 0, size.x, 32);

        if (!string.IsNullOrEmpty(title))
        {
        	GUI.Label(r, title, skin.GetStyle("TitleText"));
            r.y = r.yMax;
        }
        
        foreach (Readout readout in readouts)
        {
            r.height = readout.Height;
            
            readout.Draw(r);
            
            r.y = r.yMax;
        }
    }
}
